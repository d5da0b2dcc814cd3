using UnityEngine;

public class SixteenthNoteChip : SingleWideChip {

	// Use this for initialization
	void OnEnable () {
        // Value 16, one slot wide.
        val = 16;
        width = 1;
        chipType = ChipTypes.D;
	}
}
