/*
 * Loads a version string from a "version" TextAsset in Resources and caches it in a static field.
 * Start loads it eagerly, and the Version getter loads it lazily if read first.
 */
using UnityEngine;
using Utils;

public class AutoVersion : MonoBehaviour 
{
	private static string version = "Unknown";
	
	public static string Version
	{
		get 
		{
			// "Unknown" doubles as the not-loaded marker, so if the file is missing every read
			// retries the load and logs the error again.
			if (version == "Unknown")
				findVersion ();
			GlobalUtils.DebugLog("AutoVersion.version: " + version);
			return version;
		}
	}
	
	public static string getVersion()
	{
		return Version;
	}
	
	// Use this for initialization
	void Start () 
	{
		findVersion ();
	}
	
	private static void findVersion()
	{
        TextAsset v = (TextAsset) Resources.Load("version", typeof(TextAsset));

        if (v != null)
			version = v.text;
		else
			GlobalUtils.DebugLogError("version file not found");
	}
}
