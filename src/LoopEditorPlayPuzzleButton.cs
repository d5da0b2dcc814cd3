/*
 * A click hook that tells LoopEditorManager to play the puzzle.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopEditorPlayPuzzleButton : MonoBehaviour
{
    public void OnClick()
    {
        MonoBehaviorSingleton<LoopEditorManager>.singleton.PlayPuzzle();
    }
}
