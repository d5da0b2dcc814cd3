/*
 * Mirrors GameManager's expo mode in a toggle: enabling reads the setting into the toggle, and a
 * changed value writes it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpoModeToggle : MonoBehaviour
{
    public Toggle toggle;

    void Reset()
    {
        if (toggle == null)
        {
            toggle = GetComponent<Toggle>();
        }
    }

    void OnEnable()
    {
        toggle.isOn = MonoBehaviorSingleton<GameManager>.singleton.GetExpoMode();
    }

    public void ToggleExpoMode(bool toggleVal)
    {
        MonoBehaviorSingleton<GameManager>.singleton.SetExpoMode(toggleVal);
    }
}
