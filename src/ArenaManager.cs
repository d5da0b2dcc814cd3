/*
 * Central controller for arena effects: stage and spot lights, lasers, flares and smoke. Awake
 * switches the light components on or off by quality level and invokes startState. It also
 * subscribes to StudioManager's events when that exists. Starting or stopping a song then toggles
 * lasers, fog and light sweeps, and soloing a band member points the spotlights at it. Flares stop
 * themselves after flareDuration through a coroutine. ArenaLight reads stageLightBounds and
 * stageLightSpeed from this singleton in its own Awake.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class ArenaManager : MonoBehaviorSingleton<ArenaManager>
{
    public UnityEvent startState;

    [Header("Stage Lights")]
    public ArenaLight[] stageLights;
    public BoxCollider stageLightBounds;

    [Header("Spot Lights")]
    public ArenaLight[] spotLights;

    [Header("Pyro")]
    public ParticleSystem[] stageFlares;
    /// <summary>
    /// Seconds the flares play before WaitAndStopFlares stops them; with the default 0 they stop
    /// almost at once.
    /// </summary>
    public float flareDuration = 0;

    [Header("Lasers")]
    public LaserManager laserManager;

    [Header("Smoke")]
    public ParticleSystem[] stageSmoke;
    public float smokeDuration = 0;

    [Space]
    [Header("Quality")]
    public int lightMinimumQuality = 0;
    public int flaresMinimumQuality = 0;
    public int smokeMinimumQuality = 0;
    public int laserMinimumQuality = 0;

    public float stageLightSpeed = 1;

    void Awake()
    {
        // Example: quality level 1 with a minimum of 2 turns off every Light component. Cones and
        // sweeps are still controlled separately.
        int quality = QualitySettings.GetQualityLevel();
        
        if (quality < lightMinimumQuality)
        {
            ToggleStageLightComponents(false);
            ToggleSpotLightComponents(false);
        }

        else
        {
            ToggleStageLightComponents(true);
            ToggleSpotLightComponents(true);
        }

        // Invoked after the quality setup, so the configured start-state handlers see the lights
        // already enabled or disabled.
        startState.Invoke();

        if (StudioManager.SingletonExists())
        {
            StudioManager.singleton.OnPlaySong += StudioManager_singleton_OnPlaySong;
            StudioManager.singleton.OnSoloBandMember += StudioManager_singleton_OnSoloBandMember;
        }
    }

    private void StudioManager_singleton_OnSoloBandMember(GameObject robot)
    {
        // A null robot means the solo has ended, so the spot cones are hidden.
        if (robot == null)
        {
            ToggleSpotLights(false);
        }

        else
        {
            SpotlightObject(robot);
        }
    }

    private void StudioManager_singleton_OnPlaySong(bool play)
    {
        ToggleLasers(play);
        ToggleStageFog(play);
        
        // Lasers and fog follow `play` directly; only the stage sweeps need the play and stop
        // split.
        if (play)
        {
            PlayLights(stageLightSpeed);
        }
        
        else
        {
            ToggleSpotLights(false);
            StopLights();
        }
    }
    
    private void ToggleStageLightComponents(bool enable)
    {       
        for (int i=0; i<stageLights.Length; i++)
        {
            stageLights[i].ToggleLight(enable);
        }
    }
    
    private void ToggleSpotLightComponents(bool enable)
    {
        for (int i=0; i<spotLights.Length; i++)
        {
            spotLights[i].ToggleLight(enable);
        }
    }
    
    /// <summary>
    /// Changes only the cones and kills each light's sweep; the Light components themselves stay as
    /// Awake set them by quality.
    /// </summary>
    public void ToggleStageLights(bool enable)
    {
        for (int i=0; i<stageLights.Length; i++)
        {
            stageLights[i].ToggleCone(enable);
        }
    }

    public void ToggleSpotLights(bool enable)
    {
        for (int i=0; i<spotLights.Length; i++)
        {
            spotLights[i].ToggleCone(enable);
            // Each toggle returns the spotlights to their initial aim.
            spotLights[i].ResetRotation();
        }
    }

    public void ToggleLasers(bool _enable)
    {
        if (_enable)
        {
            laserManager.FireLasers();
        }

        else
        {
            laserManager.StopLasers();
        }
    }

    public void PlayLightsForDuration(float time, float speed)
    {
        PlayLights(speed);
        // A later StopLights call from elsewhere still leaves this coroutine to stop the lights
        // again when it fires.
        StartCoroutine(WaitAndStopLights(time));
    }

    IEnumerator WaitAndStopLights(float time)
    {
        yield return new WaitForSeconds(time);
        StopLights();
    }

    public void SpotlightObject(GameObject obj)
    {
        // The cones are shown and rotations reset before each spot turns toward obj.
        ToggleSpotLights(true);
        
        for (int i=0; i<spotLights.Length; i++)
        {
            spotLights[i].LookAt(obj);
        }
    }

    public void StopLights()
    {
        for (int i=0; i<stageLights.Length; i++)
        {
            stageLights[i].Stop();
        }
    }

    public void PlayLights(float speed)
    {
        for (int i=0; i<stageLights.Length; i++)
        {
            stageLights[i].Play(speed);
        }
    }

    public void FireFlares()
    {
        for (int i=0;i<stageFlares.Length; i++)
        {
            // Passing true also plays child particle systems.
            stageFlares[i].Play(true);
        }

        StartCoroutine(WaitAndStopFlares(flareDuration));
    }

    IEnumerator WaitAndStopFlares(float time)
    {
        yield return new WaitForSeconds(time);
        StopFlares();
    }

    public void StopFlares()
    {
        for (int i=0;i<stageFlares.Length; i++)
        {
            stageFlares[i].Stop(true);
        }
    }
    
    public void ToggleStageFog(bool _enable)
    {       
        for (int i=0; i<stageSmoke.Length; i++)
        {
            if (_enable)
            {
                stageSmoke[i].Play();
            }

            else
            {
                stageSmoke[i].Stop();
            }
        }
    }
}
