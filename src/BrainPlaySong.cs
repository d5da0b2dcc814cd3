/*
 * Toggles song playback from a button. Each click flips a playing flag, swaps the label between
 * play and stop, and forwards the click to the attached BrainNavNode. In create mode, a brain
 * whose completion is 0 or less hides the button at start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BrainPlaySong : MonoBehaviorSingleton<BrainPlaySong>
{
    public Text label;
    public BrainNavNode node;
    bool playing;

    // Use this for initialization
    void Start()
    {
        if (node == null)
        {
            node = GetComponent<BrainNavNode>();
        }
        if (label == null)
        {
            label = GetComponentInChildren<Text>();
        }

        if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create && MonoBehaviorSingleton<BrainManager>.singleton.data.GetCompletionPercent() <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void Clicked()
    {
        InputScript.ignoreNextInput = true;
        // The label shows what the next click will do: after the first click playing is true and
        // the text reads stop song.
        playing = !playing;
        if (!playing)
        {
            label.text = "play song";
        }
        else
        {
            label.text = "stop song";
        }
        if (node == null)
        {
            node = GetComponent<BrainNavNode>();
        }
        node.Clicked(null);
    }
}
