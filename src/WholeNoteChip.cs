using UnityEngine;

public class WholeNoteChip : MultiWideChip {

	// Use this for initialization
	void OnEnable () {
        // Value 8, eight slots wide.
        val = width = 8;
        chipType = ChipTypes.W;
	}
}
