// Stands in for Steamworks.NET's SteamManager script: Steam is not here, so it reports not initialized
// unless a test sets it up with SetInitializedForTest; while initialized it runs the callbacks each frame.
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get; private set; }

	public static void SetInitializedForTest(bool initialized, string personaName = "")
	{
		Initialized = initialized;
		SteamFriends.personaName = personaName;
		SteamUserStats.Achievements.Clear();
		SteamUGC.Items.Clear();
		SteamAPI.ClearPending();
	}

	void Update()
	{
		if (Initialized) SteamAPI.RunCallbacks();
	}
}
