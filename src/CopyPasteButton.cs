/*
 * Sets one button's state for copy and paste: copy enabled, copy disabled, copied (disabled), or
 * paste enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyPasteButton : MonoBehaviour
{
    public Button button;
    public Text label;
    public string copyText = "Copy";
    public string copiedText = "Copied";
    public string pasteText = "Paste";

    public void CanCopy()
    {
        button.interactable = true;
        label.text = copyText;
    }

    public void CantCopy()
    {
        button.interactable = false;
        label.text = copyText;
    }

    /// <summary>
    /// Disabled after copying, like CantCopy, but labelled with copiedText.
    /// </summary>
    public void Copied()
    {
        button.interactable = false;
        label.text = copiedText;
    }

    public void CanPaste()
    {
        button.interactable = true;
        label.text = pasteText;
    }
}
