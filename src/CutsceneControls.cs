/*
 * Auto-hiding cutscene overlay: mouse movement or a touch shows the buttons, cursor and raycaster,
 * after which the panel fades out over two seconds and everything is hidden again. The buttons can
 * pause by setting the time scale to zero and pausing audio, skip the cutscene, or return to the
 * menu; both exits unpause first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CutsceneControls : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public GraphicRaycaster raycaster;
    public GameObject[] buttons;
    public Text pauseButtonText;

    float startTime;
    float inputTime;
    float timeoutLength = 2f;
    Vector3 lastMousePos;

    void Awake()
    {
        //Init
        startTime = Time.time;
        lastMousePos = Input.mousePosition;
        TurnEverythingOff();
    }

    void TurnEverythingOff()
    {
        raycaster.enabled = false;
        Cursor.visible = false;
        canvasGroup.alpha = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
    }
    void TurnEverythingOn()
    {
        raycaster.enabled = true;
        Cursor.visible = true;
        canvasGroup.alpha = 1;
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(true);
        }
    }

    void Update()
    {
        if (Input.mousePosition != lastMousePos || Input.touchCount > 0)
        {
            // Any input during the first second after Awake is ignored.
            if (Time.time - startTime > 1)
            {
                inputTime = Time.time;
                TurnEverythingOn();
            }
        }

        if (Time.time - inputTime > timeoutLength)
        {
            TurnEverythingOff();
        }
        else
        {
            // Alpha falls linearly with the time since the last input, so one second after input
            // with the 2 s timeout gives 0.5.
            canvasGroup.alpha = 1f - (Time.time - inputTime) / timeoutLength;
        }

        lastMousePos = Input.mousePosition;
    }

    public void BackToMenu()
    {
        StopAllCoroutines();
        UnPause();
        Cursor.visible = true;
        MonoBehaviorSingleton<GameManager>.singleton.LoadMenu();
    }

    public void TogglePaused()
    {
        // The button's label also serves as the pause state, so it must read exactly "pause" or
        // "unpause".
        if (pauseButtonText.text == "pause")
        {
            pauseButtonText.text = "unpause";
            Time.timeScale = 0;
            MonoBehaviorSingleton<UnitySynthTest>.singleton.PauseAudio(true);
        }
        else
        {
            UnPause();
            pauseButtonText.text = "pause";
        }
    }

    void UnPause()
    {
        // Restores the time scale and audio only when the game is paused, and does nothing
        // otherwise.
        if (pauseButtonText.text == "unpause")
        {
            Time.timeScale = 1;
            MonoBehaviorSingleton<UnitySynthTest>.singleton.PauseAudio(false);
        }
    }

    public void SkipCutscene()
    {
        StopAllCoroutines();
        UnPause();
        Cursor.visible = true;
        MonoBehaviorSingleton<CutsceneManager>.singleton.EndCutscene();
    }
}
