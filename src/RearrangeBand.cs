/*
 * Switches the studio between its normal view and a band-rearranging view. It does this by
 * flipping the active state of the UI parents and cameras on the StudioManager and
 * RearrangeBandUIParent singletons. Outside create mode it hides its own cameras and deactivates
 * itself in Start.
 */
using UnityEngine;

public class RearrangeBand : MonoBehaviorSingleton<RearrangeBand>
{
    public GameObject RearrangeBandCamerasParent;

    private void Awake()
    {
        //in create mode, disable the rearrange band UI once the studio UI has loaded
        if (MonoBehaviorSingleton<GameManager>.SingletonExists() &&
            MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create)
        {
            // DisableUI hides the rearrange UI once the creative UI reports it has loaded; it only
            // subscribes when a GameManager exists and the mode is create.
            MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent += DisableUI;
        }
        
    }
    private void Start()
    {
        RearrangeBandCamerasParent.SetActive(false);

        // Start reads the GameManager singleton without the existence check that Awake makes.
        if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    private void DisableUI()
    {
        // Unsubscribing first makes the handler run only once per subscription.
        MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent -= DisableUI;
        MonoBehaviorSingleton<RearrangeBandUIParent>.singleton.gameObject.SetActive(false);
    }

    

    public void ToggleRearrangeMode()
    {
        //toggle UI so you can't adjust the knobs
        MonoBehaviorSingleton<RearrangeBandUIParent>.singleton.creativeModeUIParent.SetActive(!MonoBehaviorSingleton<RearrangeBandUIParent>.singleton.creativeModeUIParent.activeInHierarchy);
        // Each toggle inverts the current active state, so calling this twice returns every object
        // to where it started.
        MonoBehaviorSingleton<StudioManager>.singleton.ShowUI(!MonoBehaviorSingleton<StudioManager>.singleton.UIParent.activeInHierarchy);
        //toggle cameras
        MonoBehaviorSingleton<StudioManager>.singleton.StudioCamera.SetActive(!MonoBehaviorSingleton<StudioManager>.singleton.StudioCamera.activeInHierarchy);
        MonoBehaviorSingleton<RearrangeBandUIParent>.singleton.gameObject.SetActive(!MonoBehaviorSingleton<RearrangeBandUIParent>.singleton.gameObject.activeInHierarchy);
        RearrangeBandCamerasParent.SetActive(!RearrangeBandCamerasParent.activeInHierarchy);

		//if the switch instrument panel is open, close it
		if (MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen)
		{
			MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.CloseWindow();
		}

        //set bool
        MonoBehaviorSingleton<StudioManager>.singleton.rearrangeMode = RearrangeBandCamerasParent.activeInHierarchy;
        MonoBehaviorSingleton<StudioManager>.singleton.StartCheckRobotBounds();
    }
}
