/*
 * Click handler that asks the puzzle manager to reload the puzzle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestartPuzzleButton : MonoBehaviour {

    public void OnClick() {
        PuzzleManager.singleton.ReloadPuzzle();
    }

}
