/*
 * Opens the game's video feed in Everyplay when called.
 */
using UnityEngine;

public class EveryplayWatchVideos : MonoBehaviour {

	public void OpenEveryplayVideos() {
		Everyplay.ShowWithPath (@"/feed/game");
	}
}
