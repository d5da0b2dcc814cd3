/*
 * On enable, switches the screen to the last entry of Screen.resolutions with the fullscreen mode
 * set in the inspector, and logs the sizes before and after.
 */
using UnityEngine;
using Utils;

public class AutoSetResolution : MonoBehaviour 
{
	public bool fullscreen = true;
	
	void OnEnable() 
	{
		GlobalUtils.DebugLog("Screen.width x Screen.height: " + Screen.width + " x " + Screen.height);
		GlobalUtils.DebugLog("Screen.currentResolution: " + Screen.currentResolution.width + " x " + Screen.currentResolution.height);
		// The last entry is treated as the highest resolution, as the log line states.
		Resolution res = Screen.resolutions [Screen.resolutions.Length - 1];
		
		GlobalUtils.DebugLog("Screen.resolutions highest: " + res.width + " x " + res.height);
		
		// SetResolution is called only when the size or mode differs, so an already-matching
		// screen is left alone.
		if (Screen.fullScreen != fullscreen || Screen.width != res.width || Screen.height != res.height) {
						Screen.SetResolution (res.width, res.height, fullscreen);
				}
		GlobalUtils.DebugLog("Screen.width x Screen.height: " + Screen.width + " x " + Screen.height);
    }
}
