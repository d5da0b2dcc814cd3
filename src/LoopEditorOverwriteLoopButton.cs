/*
 * A click hook that tells LoopEditorManager to overwrite the loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopEditorOverwriteLoopButton : MonoBehaviour
{
    public void OnClickOverwriteLoop()
    {
        MonoBehaviorSingleton<LoopEditorManager>.singleton.OverwriteLoop();
    }
}
