/*
 * Fades a black image in or out with coroutines. Only one fade runs at a time, because starting
 * either fade stops the one in progress. FadeIn starts opaque, lowers alpha toward 0 and then
 * hides the panel. FadeOut starts transparent, raises alpha and leaves the panel shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FadePanel : MonoBehaviorSingleton<FadePanel>
{
    public Image panel;

    Coroutine fadeCoroutine;

    void OnEnable()
    {
        Off();
        base.OnEnable();
    }

    public void Off()
    {
        panel.color = new Color(0, 0, 0, 0);
        panel.gameObject.SetActive(false);
    }

    public void On()
    {
        panel.color = new Color(0, 0, 0, 1);
        panel.gameObject.SetActive(true);
    }

    public void FadeOut(float time)
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(FadeOutOverTime(time));
    }

    public void FadeIn(float time)
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(FadeInOverTime(time));
    }

    IEnumerator FadeInOverTime(float length)
    {
        On();
        float tempLength = length;
        while (tempLength > 0)
        {
            tempLength -= Time.deltaTime;
            // tempLength / length is the time still left, as a fraction: a length of 2 after 0.5
            // seconds gives 0.75. A length of 0 skips the loop and hides the panel at once.
            panel.color = new Color(0, 0, 0, Easing.Linear.easeIn(tempLength / length));
            yield return null;
        }
        panel.gameObject.SetActive(false);
    }

    IEnumerator FadeOutOverTime(float length)
    {
        Off();
        panel.gameObject.SetActive(true);        
        float tempLength = length;
        while (tempLength > 0)
        {
            tempLength -= Time.deltaTime;
            panel.color = new Color(0, 0, 0, Easing.Linear.easeOut(1 - (tempLength / length)));
            yield return null;
        }
    }
}
