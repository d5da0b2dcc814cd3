// Stands in for the Steamworks.NET interfaces the game calls (SteamFriends, SteamUserStats, SteamUGC). Each
// throws as Steamworks.NET does while Steam is not initialized; once a test initializes it they keep what is
// set (achievements, workshop items) and queue their results for the callbacks.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamFriends
	{
		internal static string personaName = "";

		public static string GetPersonaName()
		{
			SteamAPI.TestIfAvailable();
			return personaName;
		}

		/// <summary>
		/// Only checks that Steam is initialized and opens nothing, here and in
		/// ActivateGameOverlayToWebPage, unlike Steamworks.NET, where the Steam overlay shows the
		/// dialog or page.
		/// </summary>
		public static void ActivateGameOverlay(string dialog)
		{
			SteamAPI.TestIfAvailable();
		}

		public static void ActivateGameOverlayToWebPage(string url)
		{
			SteamAPI.TestIfAvailable();
		}
	}

	public static class SteamUserStats
	{
		// Achievements set so far, in order; StoreStats keeps them.
		public static readonly List<string> Achievements = new List<string>();

		public static bool SetAchievement(string name)
		{
			SteamAPI.TestIfAvailable();
			if (!Achievements.Contains(name)) Achievements.Add(name);
			return true;
		}

		public static bool StoreStats()
		{
			SteamAPI.TestIfAvailable();
			return true;
		}
	}

	public static class SteamUGC
	{
		public class WorkshopItem
		{
			public string Title, ChangeNote;
			public EItemUpdateStatus Status;
			public int Submissions;
		}

		public static readonly Dictionary<ulong, WorkshopItem> Items = new Dictionary<ulong, WorkshopItem>();
		static ulong nextId = 1000;

		public static SteamAPICall_t CreateItem(AppId_t app, EWorkshopFileType type)
		{
			SteamAPI.TestIfAvailable();
			ulong id = nextId++;
			Items[id] = new WorkshopItem();
			SteamAPI.Post(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(id) });
			return new SteamAPICall_t(id);
		}

		public static UGCUpdateHandle_t StartItemUpdate(AppId_t app, PublishedFileId_t file)
		{
			SteamAPI.TestIfAvailable();
			WorkshopItem item;
			if (!Items.TryGetValue(file.m_PublishedFileId, out item)) return UGCUpdateHandle_t.Invalid;
			item.Status = EItemUpdateStatus.k_EItemUpdateStatusPreparingConfig;
			return new UGCUpdateHandle_t(file.m_PublishedFileId);
		}

		static WorkshopItem Item(UGCUpdateHandle_t handle)
		{
			SteamAPI.TestIfAvailable();
			WorkshopItem item;
			Items.TryGetValue(handle.m_UGCUpdateHandle, out item);
			return item;
		}

		public static bool SetItemTitle(UGCUpdateHandle_t h, string title) { var i = Item(h); if (i != null) i.Title = title; return i != null; }
		// Description, visibility, content and preview are only uploaded by Steam; here they just need a valid handle.
		public static bool SetItemDescription(UGCUpdateHandle_t h, string text) { return Item(h) != null; }
		public static bool SetItemVisibility(UGCUpdateHandle_t h, ERemoteStoragePublishedFileVisibility v) { return Item(h) != null; }
		public static bool SetItemContent(UGCUpdateHandle_t h, string folder) { return Item(h) != null; }
		public static bool SetItemPreview(UGCUpdateHandle_t h, string file) { return Item(h) != null; }

		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t h, string changeNote)
		{
			var item = Item(h);
			var result = new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFail };
			if (item != null) {
				item.ChangeNote = changeNote;
				item.Submissions++;
				item.Status = EItemUpdateStatus.k_EItemUpdateStatusInvalid;
				result.m_eResult = EResult.k_EResultOK;
			}
			SteamAPI.Post(result);
			return new SteamAPICall_t(h.m_UGCUpdateHandle);
		}

		public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t h, out ulong bytesProcessed, out ulong bytesTotal)
		{
			var item = Item(h);
			// Both byte counts are always zero in this stub, unlike Steam, which reports an
			// update's upload progress in them.
			bytesProcessed = bytesTotal = 0;
			return item == null ? EItemUpdateStatus.k_EItemUpdateStatusInvalid : item.Status;
		}
	}
}
