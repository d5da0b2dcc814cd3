/*
 * Publishes a Steam Workshop item in two steps that share state through fields. CreateItem asks
 * Steam for a new community item, and on success the OnItemCreated callback stores its id in
 * currentPublishedFileID. UploadItem then opens an update on that id, sets the title, description,
 * public visibility, content folder and preview, and submits it, keeping the handle in
 * updateHandle. UpdateProgressBar polls that handle to drive a slider and a status text. Both
 * callbacks send the user to the item page when the workshop agreement is still unaccepted, and
 * UploadItem needs a successful creation first.
 */
using UnityEngine;
using Steamworks;
using UnityEngine.Events;
using UnityEngine.UI;

public class SteamWorkshop : MonoBehaviour
{
    /// <summary>
    /// The app id is read once in OnEnable, so a change only takes effect after the component is
    /// re-enabled.
    /// </summary>
    public uint steamAppID = 480;
    private AppId_t appId_t;

    private PublishedFileId_t currentPublishedFileID;
    protected Callback<CreateItemResult_t> createItemCallback;
    protected Callback<SubmitItemUpdateResult_t> submitItemCallback;

    protected UGCUpdateHandle_t updateHandle;

    public Text createStatusText;
    public Slider uploadProgressBar;
    public Text uploadStatusText;

    void OnEnable()
    {
        appId_t = new AppId_t( steamAppID );

        // The callback handles are kept in fields so they stay referenced while the component
        // lives. Steam routes the async results of CreateItem and SubmitItemUpdate to these two
        // handlers.
        createItemCallback = Callback<CreateItemResult_t>.Create( OnItemCreated );
        submitItemCallback = Callback<SubmitItemUpdateResult_t>.Create( OnItemSubmitted );
    }

    public void CreateItem()
    {
        // Nothing is requested while Steam is not initialized; UploadItem uses the same guard.
        if ( !SteamManager.Initialized )
        {
            return;
        }

        SteamUGC.CreateItem( appId_t, EWorkshopFileType.k_EWorkshopFileTypeCommunity );
    }

    void OnItemCreated( CreateItemResult_t callback )
    {
        if ( createStatusText != null )
        {
            // Only three failure results get a message; any other code, including success, leaves
            // the text unchanged.
            switch ( callback.m_eResult )
            {
                case EResult.k_EResultInsufficientPrivilege:
                    createStatusText.text = "Error: You are currently banned in the community.";
                    break;
                case EResult.k_EResultTimeout:
                    createStatusText.text = " The operation took longer than expected, please retry.";
                    break;
                case EResult.k_EResultNotLoggedOn:
                    createStatusText.text = "Error: You are not currently logged into Steam.";
                    break;
                    
            }
        }
        else
        {
            Debug.LogWarning( "create status text not set" );
        }

        // you need to take users to this page so they can accept the agreement
        if ( callback.m_bUserNeedsToAcceptWorkshopLegalAgreement )
        {
            SteamFriends.ActivateGameOverlayToWebPage( "steam://url/CommunityFilePage/" + callback.m_nPublishedFileId );
        }

        // result ok
        if ( callback.m_eResult == EResult.k_EResultOK )
        {
            // UploadItem later updates this id; it keeps its default value until a creation
            // succeeds.
            currentPublishedFileID = callback.m_nPublishedFileId;
            Debug.Log( "Item created. ID: " + currentPublishedFileID );
        }
    }

    public void UploadItem( string title, string description, string contentFolderPath, string previewImageFilePath, string changeNote )
    {
        if( !SteamManager.Initialized )
        {
            return;
        }

        // The handle is stored so UpdateProgressBar can poll this same update.
        updateHandle = SteamUGC.StartItemUpdate( appId_t, currentPublishedFileID);
        SteamUGC.SetItemTitle( updateHandle, title );
        SteamUGC.SetItemDescription( updateHandle, description );
        SteamUGC.SetItemVisibility( updateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic );
        SteamUGC.SetItemContent( updateHandle, contentFolderPath );
        SteamUGC.SetItemPreview( updateHandle, previewImageFilePath );
        SteamUGC.SubmitItemUpdate( updateHandle, changeNote );
    }

    void UpdateProgressBar()
    {
        if( updateHandle == UGCUpdateHandle_t.Invalid )
        {
            Debug.LogWarning( "no update handle, UploadItem probably hasn't been called" );
            return;
        }
        ulong bytesProcessed, bytesTotal;
        var steamStatus = SteamUGC.GetItemUpdateProgress( updateHandle, out bytesProcessed, out bytesTotal );
        // Progress is a fraction from 0 to 1 that fits a slider's default range; e.g. 512 of 2048
        // bytes gives 0.25.
        float percentCompleted = ( float )bytesProcessed / ( float) bytesTotal;
        
        if( uploadProgressBar != null )
        {
            uploadProgressBar.value = percentCompleted;
        }
        else
        {
            Debug.LogWarning( "upload progress bar not set" );
        }

        if( uploadStatusText != null )
        {
            // Any status not listed leaves the last text in place.
            switch( steamStatus )
            {
                case EItemUpdateStatus.k_EItemUpdateStatusCommittingChanges:
                    uploadStatusText.text = "Committing changes...";
                    break;
                case EItemUpdateStatus.k_EItemUpdateStatusInvalid:
                    uploadStatusText.text = "Item invalid.";
                    break;
                case EItemUpdateStatus.k_EItemUpdateStatusUploadingPreviewFile:
                    uploadStatusText.text = "Uploading preview image...";
                    break;
                case EItemUpdateStatus.k_EItemUpdateStatusUploadingContent:
                    uploadStatusText.text = "Uploading content...";
                    break;
                case EItemUpdateStatus.k_EItemUpdateStatusPreparingConfig:
                    uploadStatusText.text = "Preparing configuration...";
                    break;
                case EItemUpdateStatus.k_EItemUpdateStatusPreparingContent:
                    uploadStatusText.text = "Preparing content...";
                    break;
            }
        }
        else
        {
            Debug.LogWarning( "upload status text not set" );
        }
    }

    void OnItemSubmitted( SubmitItemUpdateResult_t callback )
    {
        if ( callback.m_bUserNeedsToAcceptWorkshopLegalAgreement )
        {
            // Uses the stored id, not a value from the submit result.
            SteamFriends.ActivateGameOverlayToWebPage( "steam://url/CommunityFilePage/" + currentPublishedFileID );
        }
    }
}
