/*
 * Wraps the shared connection from CastleSetup to report login and assignment state, pick a
 * per-song rubric version, and load saved game data from a remote data store.
 * SetSongRubickVersionAndGetAssignmentID chooses a staging or production rubric ID by site. It
 * then either continues the existing MetricManager or registers the assignment callback and starts
 * metrics fresh. HandleDataStoreList finds the newest package for the connection's course section
 * and requests its data. HandleDataStoreData stores that data in dataStoreString and hands it to
 * LoadFromDataStoreString on a later UI update. The two delegates are hooks that other code fills
 * in; this class only invokes them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using Valve.Newtonsoft.Json;
using Castle;
using cmSableAPI_v2;
using Utils;

public class SableHelper : MonoBehaviorSingleton<SableHelper> {
    public string sessionEmail{ get; set; }

    /// <summary>
    /// Raw save text from the last non-empty data-store reply, assigned just before
    /// LoadFromDataStoreString runs so its handlers can read it.
    /// </summary>
    public string dataStoreString { get; set; }

    public delegate void delegateWithNoParams();
    /// <summary>
    /// Invoked from OnApplicationQuit for a logged-in session; it is null until a handler is
    /// attached, which the call site checks.
    /// </summary>
    public delegateWithNoParams ClearGameData;
    public delegateWithNoParams LoadFromDataStoreString;
    
    public MetricManager metricManager;

    /// <summary>
    /// Rubric version IDs for song indices 0 to 3; the staging set is used whenever CastleSetup
    /// does not report the production site.
    /// </summary>
    public string song1StagingRubricVersionID;
    public string song2StagingRubricVersionID;
    public string song3StagingRubricVersionID;
    public string song4StagingRubricVersionID;

    public string song1ProductionRubricVersionID;
    public string song2ProductionRubricVersionID;
    public string song3ProductionRubricVersionID;
    public string song4ProductionRubricVersionID;

    /// <summary>
    /// Reports true only when the connection exists and its AuthenticationStatus is AUTH_SUCCESS;
    /// any exception during the lookup yields false instead of propagating.
    /// </summary>
    public bool LoggedInToSable(){
        try{
            cmWebConnectionInterface castleConnection = CastleSetup.get().castleConnection;
            if(castleConnection == null){
                GlobalUtils.DebugLog("null connection on login check");
                return false;
            }
            GlobalUtils.DebugLog(castleConnection.AuthenticationStatus.ToString());
            GlobalUtils.DebugLog("AssignmentID: " + castleConnection.AssignmentID);
            return castleConnection.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS;
        } catch(Exception e){
            GlobalUtils.DebugLogWarning("Couldn't find castleConnection");
            return false;
        }

    }

    public bool HasAssignmentID(){
        try{
            cmWebConnectionInterface castleConnection = CastleSetup.get().castleConnection;
            if(castleConnection == null){
                GlobalUtils.DebugLog("null connection on assignmentID check");
                return false;
            }
            GlobalUtils.DebugLog(castleConnection.AuthenticationStatus.ToString());
            GlobalUtils.DebugLog("AssignmentID: " + castleConnection.AssignmentID);
            // The literal "None" counts the same as an empty ID, so both report no assignment.
            return !string.IsNullOrEmpty(castleConnection.AssignmentID) && castleConnection.AssignmentID != "None";
        } catch(Exception e){
            GlobalUtils.DebugLogWarning("No assignmentID");
            return false;
        }
    }

    public void RequestNewAssignmentID(){
        GlobalUtils.DebugLog("Request new assignmentID");
        cmWebConnectionInterface castleConnection = CastleSetup.get().castleConnection;
        // Removing before adding keeps exactly one subscription, so repeated requests don't make
        // AssignmentRequestCallback fire once per earlier call.
        castleConnection.onAssignmentRequestReply -= AssignmentRequestCallback;
        castleConnection.onAssignmentRequestReply += AssignmentRequestCallback;

        // The manager is created only on the first call; StartFresh then resets whichever instance
        // already exists.
        CreateMetricManager();
        metricManager.StartFresh();
    }

    /// <summary>
    /// Maps a song index to a rubric ID on the shared connection. For example, index 2 on
    /// production sets song3ProductionRubricVersionID, and any index outside 0 to 3 falls back to
    /// song 1.
    /// </summary>
    public void SetSongRubickVersionAndGetAssignmentID(int index){
        cmWebConnection_SableAPI_v2 castleConnection = (cmWebConnection_SableAPI_v2)CastleSetup.get().castleConnection;
        string previousRubricID = castleConnection.RubricVersionID;
        GlobalUtils.DebugLog("previous rubricID " + previousRubricID);
        if (CastleSetup.get().site == CastleSetup.cogentSite.PRODUCTION){
            switch (index){
                case 0:
                    castleConnection.RubricVersionID = song1ProductionRubricVersionID;
                    break;
                case 1:
                    castleConnection.RubricVersionID = song2ProductionRubricVersionID;
                    break;
                case 2:
                    castleConnection.RubricVersionID = song3ProductionRubricVersionID;
                    break;
                case 3:
                    castleConnection.RubricVersionID = song4ProductionRubricVersionID;
                    break;
                default:
                    castleConnection.RubricVersionID = song1ProductionRubricVersionID;
                    break;
            }
        } else{
            switch (index){
                case 0:
                    castleConnection.RubricVersionID = song1StagingRubricVersionID;
                    break;
                case 1:
                    castleConnection.RubricVersionID = song2StagingRubricVersionID;
                    break;
                case 2:
                    castleConnection.RubricVersionID = song3StagingRubricVersionID;
                    break;
                case 3:
                    castleConnection.RubricVersionID = song4StagingRubricVersionID;
                    break;
                default:
                    castleConnection.RubricVersionID = song1StagingRubricVersionID;
                    break;
            }
        }

        GlobalUtils.DebugLog("set rubric ID to " + castleConnection.RubricVersionID);

        // Progress resumes only when the rubric ID is unchanged and an assignment exists. Moving
        // from index 0 to 1 with different IDs requests a new assignment and restarts the metrics.
        if (previousRubricID == castleConnection.RubricVersionID && HasAssignmentID()){
            metricManager.Continue();
        } else{
            RequestNewAssignmentID();
        }
    }

    /// <summary>
    /// Built from the connection and the persistent data path on the first call; later calls keep
    /// that first instance.
    /// </summary>
    public void CreateMetricManager(){
        if(metricManager == null){
            metricManager = new MetricManager((cmWebConnection_SableAPI_v2)CastleSetup.get().castleConnection, Application.persistentDataPath);
        }
    }

    /// <summary>
    /// Only logs, and it reads the ID from the connection rather than from the assignmentID
    /// argument.
    /// </summary>
    public void AssignmentRequestCallback(cmWebConnectionInterface sender, bool success, string assignmentID){
        cmWebConnectionInterface castleConnection = CastleSetup.get().castleConnection;
        GlobalUtils.DebugLog("new AssignmentID: " + castleConnection.AssignmentID);
    }

    public void SaveToDataStoreReplyCallback(cmPacket sender, StoreDatePacketReply reply){
        GlobalUtils.DebugLog("Save to DataStore reply: ");
        GlobalUtils.DebugLog(reply.success + " " + reply.message);
    }

    //use this to find things in DataStore
    public void HandleDataStoreList(cmPacket sender, ListStoreDataPacketReply reply) {
        // Scans every package but keeps only those whose courseID equals the connection's
        // CourseSectionID, then loads the one with the latest updatedDate.
        GlobalUtils.DebugLog("Get DataStoreList reply: ");
        GlobalUtils.DebugLog(reply.success + " " + reply.message);
        if(reply.packages != null) {
            GlobalUtils.DebugLog(reply.packages.Length + " packages");
        }

        cmWebConnection_SableAPI_v2 cwc = (cmWebConnection_SableAPI_v2)CastleSetup.get().castleConnection;

        string targetAssignID = string.Empty;
        DateTime newestDate = DateTime.MinValue;

        if(reply.packages != null && reply.packages.Length > 0) {
        
            for(int i = 0; i < reply.packages.Length; i++) {
                // Every package's date is parsed, including packages from other courses, so each
                // one needs a parseable updatedDate.
                DateTime dt = DateTime.Parse(reply.packages[i].updatedDate);

                // A package wins only if it is strictly newer. With matching packages dated 10:00
                // and 09:00, the 10:00 one is chosen; on a tie, the earlier entry in the array
                // stays.
                if(reply.packages[i].courseID == CastleSetup.get().castleConnection.CourseSectionID && newestDate.CompareTo(dt) < 0) {
                    GlobalUtils.DebugLog(reply.packages[i].assignID + " " + reply.packages[i].updatedDate);
                    targetAssignID = reply.packages[i].assignID;

                    newestDate = dt;
                }
            }

            GlobalUtils.DebugLog("newest dataStore: " + targetAssignID + " " + newestDate.ToString());
            
            cwc.loadFromDataStore(targetAssignID, HandleDataStoreData);

        } else {
            // With no packages at all, the menu is told that loading finished on the next UI
            // update, and dataStoreString is left untouched.
            cuiWindowManager_Unity.get().OnUpdateOnce += () => MonoBehaviorSingleton<NewSableUIMenu>.singleton.DataStoreLoaded(true);
        }
    }

    public void HandleDataStoreData(cmPacket sender, RetrieveDatePacketReply reply) {
        GlobalUtils.DebugLog("Load from DataStore reply: ");
        GlobalUtils.DebugLog(reply.success + " " + reply.message);
        GlobalUtils.DebugLog(reply.data);

        // Null or empty data is treated as no save.
        if(reply.data != null && reply.data != string.Empty) {
            // Deferred through OnUpdateOnce, so the menu and the loader run on a later
            // window-manager update rather than inside this reply handler.
            cuiWindowManager_Unity.get().OnUpdateOnce += () => {
                MonoBehaviorSingleton<NewSableUIMenu>.singleton.DataStoreLoaded(true);
                //get all save data from Sable here
                if (!MonoBehaviorSingleton<SableHelper>.SingletonExists() || !MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable()) {
                    return;
                }

                dataStoreString = reply.data;

                if (LoadFromDataStoreString != null) {
                    LoadFromDataStoreString.Invoke();
                }
            };
        } else {
            // With no saved data, the posters are unlocked in addition to the load being reported
            // as done.
            cuiWindowManager_Unity.get().OnUpdateOnce += () => {
                MonoBehaviorSingleton<NewSableUIMenu>.singleton.DataStoreLoaded(true);
                MonoBehaviorSingleton<NewStoryMenu>.singleton.UnlockPosters();
            };
        }
    }

    /// <summary>
    /// Game data is cleared on quit only for a logged-in session; a logged-out run keeps it.
    /// </summary>
    void OnApplicationQuit(){
        if(LoggedInToSable()){
            GlobalUtils.DebugLog("LOGGED INTO SABLE, CLEAR ALL DATA");
            if (ClearGameData != null){
                ClearGameData();
            }
        } else{
            GlobalUtils.DebugLog("NOT LOGGED INTO SABLE");
        }
    }

}
