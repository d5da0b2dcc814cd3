/*
 * Mirrors the static HiResScreenShots flags into two toggles on enable and writes toggle changes
 * back; the hide-UI toggle is usable only while screenshots are active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotToggles : MonoBehaviour {
    public Toggle screenshotsActive;
    public Toggle hideUI;

    void OnEnable() {
        screenshotsActive.isOn = HiResScreenShots.active;
        hideUI.isOn = HiResScreenShots.hideUI;
        hideUI.interactable = screenshotsActive.isOn;
    }

    public void ToggleScreenshotsActive(bool toggleVal) {
        HiResScreenShots.active = toggleVal;
        hideUI.interactable = screenshotsActive.isOn;
    }

    public void ToggleHideUI(bool toggleVal) {
        HiResScreenShots.hideUI = toggleVal;
    }
}
