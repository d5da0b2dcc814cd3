/*
 * Play/stop toggle that keeps its label matched to a local flag and passes the new state to the
 * studio.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudioPlaySongButton : MonoBehaviour {

	public Text label;

	bool playing;

	void Start() {
		if(StudioManager.singleton.isPlaying) {
			playing = true;
			label.text = "stop song";
		}
	}

    public void OnClick() {
		playing = !playing;
		if(!playing) {
			label.text = "play song";
		} else {
			label.text = "stop song";
		}

		StudioManager.singleton.PlaySong(playing);
    }

}
