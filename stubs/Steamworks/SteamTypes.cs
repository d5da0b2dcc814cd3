// Stands in for Steamworks.NET's value types, enums and callback structs that the game names.
namespace Steamworks
{
	/// <summary>
	/// Steamworks.NET's EResult has many more codes; these keep its numbers.
	/// </summary>
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultTimeout = 16, k_EResultNotLoggedOn = 21, k_EResultInsufficientPrivilege = 24 }
	public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }
	public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0 }
	public enum EItemUpdateStatus {
		k_EItemUpdateStatusInvalid, k_EItemUpdateStatusPreparingConfig, k_EItemUpdateStatusPreparingContent,
		k_EItemUpdateStatusUploadingContent, k_EItemUpdateStatusUploadingPreviewFile, k_EItemUpdateStatusCommittingChanges
	}

	/// <summary>
	/// The explicit number conversions Steamworks.NET gives these id structs are absent, so they
	/// are built with the constructors.
	/// </summary>
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
		public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
		public override string ToString() { return m_PublishedFileId.ToString(); }
	}

	public struct UGCUpdateHandle_t
	{
		public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);
		public ulong m_UGCUpdateHandle;
		public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
		public static bool operator ==(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return a.m_UGCUpdateHandle == b.m_UGCUpdateHandle; }
		public static bool operator !=(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return !(a == b); }
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
	}

	public struct CreateItemResult_t
	{
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}

	public struct SubmitItemUpdateResult_t
	{
		public EResult m_eResult;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}
}
