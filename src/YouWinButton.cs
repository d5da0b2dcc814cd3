/*
 * Routes the win button by game mode. Campaign and song command-line tests go to the studio or
 * brain, create mode reloads the loop editor brain, and loop command-line tests quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class YouWinButton : MonoBehaviour {

	public bool winUI;

	public void OnClickLoadBrain() {

		if(GameManager.singleton.currentGameMode == GameModes.campaign || GameManager.singleton.currentGameMode == GameModes.songCommandLineTest) {
			if(StudioManager.playOnLoad && winUI) {
				GameManager.singleton.LoadStudio();
			} else if(BrainManager.playOnLoad && winUI) {
				PuzzleManager.singleton.LoadBrain();
			} else {
				UnitySynthTest.singleton.RemoveCurrentClipFromCache(GameManager.singleton.currentBrainIndex);
				PuzzleManager.singleton.LoadBrain();
			}
		} else if(GameManager.singleton.currentGameMode == GameModes.create) {
			LoopEditorManager.singleton.LoadBrain(false);
		} else if(GameManager.singleton.currentGameMode == GameModes.loopCommandLineTest) {
			Application.Quit();
		}
	}

}
