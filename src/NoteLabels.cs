/*
 * On start, writes scale names from the current sequenced MIDI file's key and scale into eight
 * text labels, skipping null slots.
 */
using UnityEngine;
using CSharpSynthHelpers;
using UnityEngine.UI;

public class NoteLabels : MonoBehaviour {

	public Text[] labels;

	void Start () {
		string[] s = ScaleHelper.GenerateScaleStrings (MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.Key, MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.Scale);

		// Both labels and the generated strings need at least eight entries.
		for (int i = 0; i < 8; i++) {
			if (labels [i] != null) {
				labels [i].text = s [i];
			}
		}
	}
}
