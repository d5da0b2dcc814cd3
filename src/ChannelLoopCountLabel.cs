/*
 * Shows how many unique loops a studio channel's brain holds. It is filled in once, when the
 * studio raises CreativeUILoadedEvent, and hidden in create mode or when the channel's robot is
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChannelLoopCountLabel : MonoBehaviour
{
    public int channel;
    public Text label;

    void Awake()
    {
        if (MonoBehaviorSingleton<StudioManager>.SingletonExists()) { MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent += UpdateLabel; }      
    }

    void Start()
    {
        if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create || !MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    public void UpdateLabel()
    {
        // Unsubscribes first, so the label updates only once per subscription.
        MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent -= UpdateLabel;
        if (label == null)
        {
            label = GetComponent<Text>();
        }

        var count = MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[channel].GetNumberOfUniqueLoops();
        string text = " loops";
        // The singular is used only for exactly one: 1 gives "1 loop" and 0 gives "0 loops".
        if (count == 1)
            text = " loop";
        label.text = count + text;
    }
}
