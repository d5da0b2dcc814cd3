/*
 * A click hook that tells LoopEditorManager to save as a new loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopEditorSaveAsNewButton : MonoBehaviour
{
    public void OnClickSaveAsNewLoop()
    {
        MonoBehaviorSingleton<LoopEditorManager>.singleton.SaveAsNewLoop();
    }
}
