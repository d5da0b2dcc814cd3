using System.Collections.Generic;
using Steamworks;

/// <summary>
/// The platform's achievements and user name, through Steam when it is running.
/// </summary>
public static class AchievementManager
{
	// Ids completed this session, in order.
	public static readonly List<string> completed = new List<string>();

	public static void CompleteAchievement(string id)
	{
		if (!completed.Contains(id))
		{
			completed.Add(id);
			GlobalUtils.DebugLog("Achievement completed: " + id);
		}
		if (SteamManager.Initialized)
		{
			SteamUserStats.SetAchievement(id);
			SteamUserStats.StoreStats();
		}
	}

	public static void OpenAchievements()
	{
		if (SteamManager.Initialized)
		{
			SteamFriends.ActivateGameOverlay("Achievements");
		}
	}

	/// <summary>
	/// The player's Steam name, or an empty string without Steam.
	/// </summary>
	public static string GetUserName()
	{
		return SteamManager.Initialized ? SteamFriends.GetPersonaName() : string.Empty;
	}
}
