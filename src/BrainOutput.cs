/*
 * Switches between the play and stop icons: stopped shows play and playing shows stop. Enabling
 * resets it to the stopped look.
 */
using UnityEngine;

public class BrainOutput : MonoBehaviorSingleton<BrainOutput>
{
    public GameObject playIconGO;
    public GameObject stopIconGO;

    void OnEnable()
    {
        base.OnEnable();

        SetStopped(true);
    }

    public void SetStopped(bool stopped)
    {
        if (stopped)
        {
            stopIconGO.SetActive(false);
            playIconGO.SetActive(true);
        }
        else
        {
            stopIconGO.SetActive(true);
            playIconGO.SetActive(false);
        }
    }
}
