/*
 * Shows a completion percentage. In a brain scene it is the current brain's; in the studio it is
 * one channel's brain, and the label is placed under that channel's robot. Start hides it in
 * create mode or for a locked or inactive studio robot. UpdateLabel hides it when neither manager
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChannelCompletionLabel : MonoBehaviour
{
    public int channel;
    public Text label;
    public RectTransform labelRectTranform;
    public RectTransform canvasRectTransform;
    public static float yOffset = 60f;
    /// <summary>
    /// Shared by every instance; -1 means unset, so the first label positioned fixes the row height
    /// for all of them.
    /// </summary>
    public static float yVal = -1;

    void Start()
    {
        if ((MonoBehaviorSingleton<GameManager>.SingletonExists() && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) || (MonoBehaviorSingleton<StudioManager>.SingletonExists() && (!MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].unlocked || !MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].gameObject.activeInHierarchy)))
        {
            gameObject.SetActive(false);
        }
    }

    public void UpdateLabel(bool inStudio = false)
    {
        if (label == null)
        {
            label = GetComponent<Text>();
        }

        if (labelRectTranform == null)
        {
            labelRectTranform = GetComponent<RectTransform>();
        }

        if (MonoBehaviorSingleton<BrainManager>.SingletonExists())
        {
            label.text = MonoBehaviorSingleton<BrainManager>.singleton.data.GetCompletionPercent() + "% complete";
        }
        else if (MonoBehaviorSingleton<StudioManager>.SingletonExists())
        {
            label.text = MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[channel].GetCompletionPercent() + "% complete";
            PositionUnderRobot();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void PositionUnderRobot()
    {
        Bounds bounds = MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].boxCollider.bounds;
        Vector3 robotBottom = new Vector3(bounds.center.x, bounds.center.y - bounds.extents.y, bounds.center.z);
        Vector3 newPosition = InputScript.mainCamera.WorldToViewportPoint(robotBottom);
        // Only the first call computes the height: viewport y 0.3 on a 1000-unit-high canvas gives
        // 300 - 60 = 240.
        if (yVal == -1)
        {
            yVal = newPosition.y * canvasRectTransform.rect.height - yOffset;
        }
        // The x position follows each robot: viewport x 0.5 on a 1920-wide canvas gives 960.
        labelRectTranform.anchoredPosition = new Vector2(newPosition.x * canvasRectTransform.rect.width, yVal);
    }   
}
