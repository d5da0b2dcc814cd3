/*
 * Publishes, lists, downloads and deletes shared songs in a Firebase database through
 * SimpleFirebaseUnity. Each song's metadata is kept under songs and its encoded song data under
 * songData, with the same key. Every request is asynchronous, and answers arrive in the handlers
 * wired in Awake, so names and paging state are kept in fields between a request and its handler.
 * Publishing writes metadata first and then data, and the menu hears of success only after the
 * data write. SongDataWithRobots bundles a song with its custom robots for upload and download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using SimpleFirebaseUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Random = UnityEngine.Random;
using ProtoBuf;

public class FirebaseHelper : MonoBehaviorSingleton<FirebaseHelper>
{
    private SimpleFirebaseUnity.Firebase firebase;
    private SimpleFirebaseUnity.Firebase songsFirebase;
    private SimpleFirebaseUnity.Firebase songDataFirebase;
    /// <summary>
    /// Paging cursors used by the next and previous queries; this class only reads them.
    /// </summary>
    public string lastKey;
    public string firstKey;
    public int pageNumber = 0;
    private bool showingFeatured = false;
    /// <summary>
    /// Set when a song list request goes out and cleared only by a non-empty success, so Next and
    /// Previous presses are dropped while a request is pending. A failed or empty answer leaves it
    /// set.
    /// </summary>
    private bool watingForSongMetaData = false;
    public bool paginationAtEnd = false;
    public bool paginationAtBeginning = true;
    /// <summary>
    /// Carries the song name from PublishSong to OnPushSuccess; a second publish before the answer
    /// arrives replaces it.
    /// </summary>
    private string uploadingSongName;
    public const int numPosters = 5;
    private string downloadSongName;
    private string deletedSongName;

    private void Awake()
    {
        InitializeFirebase();
    }

    /// <summary>
    /// Initialize the Firebase database:
    /// </summary>
    void InitializeFirebase()
    {
        firebase = SimpleFirebaseUnity.Firebase.CreateNew("songs-app-00000.firebaseio.example", "YOUR_FIREBASE_SECRET");

        songsFirebase = firebase.Child("songs", false);
        songsFirebase.OnGetSuccess += OnGetSongsSuccess;
        songsFirebase.OnGetFailed += OnGetSongsFailed;
        songsFirebase.OnPushSuccess += OnPushSuccess;
        songsFirebase.OnPushFailed += OnPushFailed;

        songDataFirebase = firebase.Child("songData", false);
        songDataFirebase.OnSetSuccess += OnPutSongDataSuccess;
        songDataFirebase.OnSetFailed += OnPutSongDataFail;
        songDataFirebase.OnDeleteSuccess += OnDeleteSongSuccess;
        songDataFirebase.OnDeleteFailed += OnDeleteSongFailed;
    }

    public void onDeeplink(string deeplink)
    {
        MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.DownloadSongs);

        // The song key is the text after the first '?': a link ending in "?abc" opens the download
        // menu and fetches key abc.
        string[] deeplinkArray = deeplink.Split('?');
        string songID = deeplinkArray[1];
        MonoBehaviorSingleton<FirebaseHelper>.singleton.GetSpecificSong(songID);
    }

    /// <summary>
    /// Publish the top poster song to the Firebase database:
    /// </summary>
    public void PublishSong()
    {
        MonoBehaviorSingleton<NewCreateSongMenu>.singleton.Publishing();

        Dictionary<string, System.Object> songMetaData = new Dictionary<string, System.Object>();
        CreatePoster topPoster = MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetTopPoster();
        uploadingSongName = topPoster.songName;
        songMetaData.Add("songName", GlobalUtils.singleton.ReplaceBadFuckingWords(uploadingSongName));
        songMetaData.Add("bandScene", MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetTopPosterBandScene());
        songMetaData.Add("numLoops", topPoster.numLoops);
        songMetaData.Add("numPuzzles", topPoster.numPuzzles);
        string userName = AchievementManager.GetUserName();
        if (!string.IsNullOrEmpty(userName))
        {
            songMetaData.Add("userName", userName);
        }
        // Loads the saved song into GameManager.songData first, because UploadSongData encodes
        // whatever song is loaded there.
        MonoBehaviorSingleton<GameManager>.singleton.LoadSongFullPath(
            GlobalUtils.GetXMLSavePath(GameManager.songDataPath + GlobalUtils.SanitizeFileName(uploadingSongName)), uploadingSongName);

        string key = GetSongKey(uploadingSongName);

        // No stored key means the song was never published, so Push makes a new key and the data
        // upload waits for OnPushSuccess. Otherwise the metadata at the old key is overwritten and
        // the data is uploaded at once.
        if (string.IsNullOrEmpty(key))
        {
            songsFirebase.Push(songMetaData, string.Empty);
        }
        else
        {
            songsFirebase.Child(key, true).SetValue(songMetaData, string.Empty);
            UploadSongData(key);
        }
    }

    /// <summary>
    /// Looks up the key stored for a song name in the creative save data. With no dictionary or no
    /// entry the result is empty or null, which callers test with IsNullOrEmpty.
    /// </summary>
    public string GetSongKey(string songName)
    {
        string key = string.Empty;
        var creativeGameData = MonoBehaviorSingleton<GameManager>.singleton.creativeGameData as CreativeGameData;
        if (creativeGameData.publishedSongKeys != null)
        {
            creativeGameData.publishedSongKeys.TryGetValue(songName, out key);
        }
        return key;
    }

    /// <summary>
    /// If the song was pushed successfully to the firebase database:
    /// </summary>
    void OnPushSuccess(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        Dictionary<string, System.Object> dict = snapshot.Value<Dictionary<string, System.Object>>();
        // The push answer holds the new key under name. It is stored against the song name so
        // later publishes and deletes reuse it.
        string key = dict["name"].ToString();

        var creativeGameData = MonoBehaviorSingleton<GameManager>.singleton.creativeGameData as CreativeGameData;
        if (creativeGameData.publishedSongKeys == null)
        {
            creativeGameData.publishedSongKeys = new SerializableDictionary<string, string>();
        }
        creativeGameData.publishedSongKeys.Add(uploadingSongName, key);

        UploadSongData(key);
    }

    private void UploadSongData(string key)
    {
        // Encodes the loaded song and its custom robots with protobuf into a string and writes it
        // under songData/key; OnPutSongDataSuccess or OnPutSongDataFail reports the result.
        SongDataWithRobots dataAndRobots = new SongDataWithRobots(MonoBehaviorSingleton<GameManager>.singleton.songData);
        songDataFirebase.Child(key, true).SetValue(GlobalUtils.ProtoBufToString(dataAndRobots), string.Empty);
    }

    /// <summary>
    /// If the song was pushed UNsuccessfully to the firebase database we need to let the user publish again:
    /// </summary>
    void OnPushFailed(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.FirebaseError error)
    {
        Utils.GlobalUtils.DebugLog("Push Fail" + error.ToString());
        MonoBehaviorSingleton<NewCreateSongMenu>.singleton.CanPublish();
    }

    void OnPutSongDataSuccess(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        MonoBehaviorSingleton<NewCreateSongMenu>.singleton.JustPublished();
    }

    void OnPutSongDataFail(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.FirebaseError error)
    {
        Utils.GlobalUtils.DebugLog("Put SongData Fail" + error.ToString());
        MonoBehaviorSingleton<NewCreateSongMenu>.singleton.CanPublish();
    }

    /// <summary>
    /// Get songs from the firebase database and store them in the snapshot:
    /// </summary>
    public void GetLatestSongs(bool val)
    {
        // A false argument does nothing; a true one resets paging to page 1 and starts a fresh
        // latest-songs query.
        if (!val)
        {
            return;
        }

        showingFeatured = false;
        pageNumber = 1;
        paginationAtBeginning = true;
        paginationAtEnd = false;
        watingForSongMetaData = true;

        // Ordering by key returns the most recently pushed songs last, and LimitToLast takes
        // numPosters + 1 = 6 of them.
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByKey().LimitToLast(numPosters+1));
    }

    public void GetLatestSongsNext()
    {
        pageNumber++;
        paginationAtBeginning = false;
        // EndAt includes lastKey itself, so the next page starts from that cursor and covers older
        // keys.
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByKey().LimitToLast(numPosters+1).EndAt(lastKey));
    }

    public void GetLatestSongsPrevious()
    {
        pageNumber--;
        // The page before starts at its cursor, the newest key shown now.
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByKey().LimitToFirst(numPosters+1).StartAt(firstKey));
    }

    public void GetFeaturedSongs(bool val)
    {
        if (!val)
        {
            return;
        }
        showingFeatured = true;
        pageNumber = 1;
        paginationAtBeginning = true;
        paginationAtEnd = false;
        watingForSongMetaData = true;
        // Uses the same paging as the latest list, but only for songs whose featured child equals
        // 1.
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByChild("featured").EqualTo(1).LimitToLast(numPosters+1));
    }

    public void GetFeaturedSongsNext()
    {
        pageNumber++;
        paginationAtBeginning = false;
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByChild("featured").EqualTo(1).LimitToLast(numPosters+1).EndAt(lastKey));
    }

    public void GetFeaturedSongsPrevious()
    {
        pageNumber--;
        songsFirebase.GetValue(FirebaseParam.Empty.OrderByChild("featured").EqualTo(1).LimitToLast(numPosters+1).StartAt(lastKey));
    }

    public void NextButton()
    {
        // Ignored while a list request is still pending, so paging cannot run ahead of the
        // answers.
        if (watingForSongMetaData)
        {
            return;
        }

        watingForSongMetaData = true;
        if (showingFeatured)
        {
            GetFeaturedSongsNext();
        }
        else
        {
            GetLatestSongsNext();
        }
    }

    public void PreviousButton()
    {
        if (watingForSongMetaData)
        {
            return;
        }

        watingForSongMetaData = true;
        if (showingFeatured)
        {
            GetFeaturedSongsPrevious();
        }
        else
        {
            GetLatestSongsPrevious();
        }
    }

    /// <summary>
    /// Loads a single song by key as one page, with both ends of paging marked as reached.
    /// </summary>
    public void GetSpecificSong(string key)
    {
        pageNumber = 1;
        paginationAtEnd = true;
        paginationAtBeginning = true;
        watingForSongMetaData = true;

        songsFirebase.GetValue(FirebaseParam.Empty.OrderByKey().EqualTo(key));
    }
      
    void OnGetSongsSuccess(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        // An empty answer only logs and returns, leaving the pending flag set and
        // DownloadSongsFirebase's snapshot unchanged.
        if (snapshot.RawValue == null)
        {
            Utils.GlobalUtils.DebugLogWarning("null snapshot");
            return;
        }
        watingForSongMetaData = false;

        MonoBehaviorSingleton<DownloadSongsFirebase>.singleton.snapshot = snapshot;
        MonoBehaviorSingleton<DownloadSongsFirebase>.singleton.GetSongsFirebase();
    }

    void OnGetSongsFailed(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.FirebaseError error)
    {
        Utils.GlobalUtils.DebugLog("Get Songs Fail" + error.ToString());
    }

    public void DownloadSong(string key, string name)
    {
        downloadSongName = name;
        // A fresh child reference for songData/key gets its own handlers for this download, and
        // the name is kept in downloadSongName for the success handler.
        SimpleFirebaseUnity.Firebase songDataFirebase = firebase.Child("songData/" + key, false);
        songDataFirebase.OnGetFailed += OnDownloadSongFailed;
        songDataFirebase.OnGetSuccess += OnDownloadSongSuccess;
        songDataFirebase.GetValue(string.Empty);
    }

    void OnDownloadSongSuccess(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        SongDataWithRobots dataAndRobots = GlobalUtils.ProtoBufFromString<SongDataWithRobots>(snapshot.RawValue.ToString());
        // Saves the decoded song under the sanitized downloaded name, then saves its robots, then
        // opens the creative song list.
        GlobalUtils.SaveProtoBuf<SongData>(dataAndRobots.songData, GameManager.songDataPath + GlobalUtils.SanitizeFileName(downloadSongName), false);
        dataAndRobots.SaveRobots();
        MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.CreativeSongSelectionMenu);
    }

    void OnDownloadSongFailed(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.FirebaseError error)
    {
        Utils.GlobalUtils.DebugLog("Download Song Fail" + error.ToString());
    }

    public void DeleteSong()
    {
        deletedSongName = MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetTopPosterName();

        string key = GetSongKey(deletedSongName);

        // Without a stored key there is nothing to delete.
        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        // Removes both the metadata node and the song data node; OnDeleteSongSuccess then forgets
        // the key and re-enables publishing.
        songsFirebase.Child(key, false).Delete(string.Empty);
        songDataFirebase.Child(key, true).Delete(string.Empty);
    }

    void OnDeleteSongSuccess(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        MonoBehaviorSingleton<NewCreateSongMenu>.singleton.CanPublish();
        var creativeGameData = MonoBehaviorSingleton<GameManager>.singleton.creativeGameData as CreativeGameData;
        if (creativeGameData.publishedSongKeys != null)
        {
            // Dropping the key makes a later PublishSong push the song under a new key.
            creativeGameData.publishedSongKeys.Remove(deletedSongName);
        }
    }

    void OnDeleteSongFailed(SimpleFirebaseUnity.Firebase fb, SimpleFirebaseUnity.FirebaseError error)
    {
        Utils.GlobalUtils.DebugLog("Delete Song Fail" + error.ToString());
    }
}

/// <summary>
/// Holds the song data plus each custom modular robot it uses, sent as one protobuf message.
/// SkipConstructor stops protobuf-net from running the file-reading constructor when decoding.
/// </summary>
[Serializable]
[ProtoContract(SkipConstructor = true)]
public class SongDataWithRobots
{
	[ProtoMember(1)]
	public SongData songData;

	[ProtoMember(2)]
	public List<CustomModRobData> customRobots;

	/// <summary>
	/// Collects the robot for each ModularRobot channel whose saved robot file exists. Channels
	/// with other robot types or no file add nothing, so four channels with one saved modular robot
	/// give a list of one.
	/// </summary>
	public SongDataWithRobots(SongData songData)
    {
        this.songData = songData;

		customRobots = new List<CustomModRobData>();

		for (int i = 0; i < songData.channels.Length; i++)
        {
			if (songData.channels[i].robotData.robotType == RobotType.ModularRobot)
            {
	            string robotPath = GameManager.robotDataPath + GlobalUtils.SanitizeFileName(songData.channels[i].robotData.robotName);
				if (File.Exists(GlobalUtils.GetXMLSavePath(robotPath)))
                {
					customRobots.Add(GlobalUtils.LoadProtoBuf<CustomModRobData>(robotPath, false));
				}
			}
		}
	}

    public void SaveRobots()
    {
        // protobuf-net does not write an empty list, so a song with no custom robots decodes with
        // null here.
        if (customRobots == null)
        {
            return;
        }

        for (int i = 0; i < customRobots.Count; i++)
        {
            MonoBehaviorSingleton<ModularRobotsManager>.singleton.SaveRobot(customRobots[i]);
        }
    }
}
