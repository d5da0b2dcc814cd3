/*
 * Runs the game's top-level flow. It picks a start path from the command line: a single-loop test,
 * a single-song test, or the normal menu. It loads songs into the shared UnitySynthTest synth and
 * moves between scenes by loading them additively on top of the scene at index 0, which holds the
 * loading screen. Campaign and creative progress live in campaignGameData and creativeGameData.
 * They are loaded lazily, saved on every scene change, pause, focus loss and quit, and sent to a
 * remote data store through SableHelper when a login and assignment ID exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Castle;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameManager : MonoBehaviorSingleton<GameManager> {

	public const bool showCutscene = true;
	public const bool requireSABLELoginAtStartup = false;
	public const bool lockPosters = true;

	public const int GRID_WIDTH = 16;
	public const int GRID_HEIGHT = 8;

	public const int CREATIVE_MODE_SONG_START_LENGTH = 1;

	public SongData songData;

	public string currentSongName;
	/// <summary>
	/// Relative folder prefix that is joined with a sanitized song name to build both resource
	/// paths and save paths for songs.
	/// </summary>
	public static readonly string songDataPath = "Songs" + Path.DirectorySeparatorChar;
	public static readonly string robotDataPath = "Robots" + Path.DirectorySeparatorChar;
	public string creativeModeSongPath;
	/// <summary>
	/// Shared key for the placeholder level; new creative channels and brain level sequences start
	/// with just this one entry.
	/// </summary>
	public static readonly string empty = "empty";//Indexer for empty slots;
	/// <summary>
	/// Static, so it survives scene loads; it is true only while a creative song is being played
	/// through the campaign flow by LoadCreativeSongToPlay.
	/// </summary>
	public static bool playingCreativeSong = false;

	//game data
	public GameData campaignGameData;
	public const string campaignSaveFileName = "campaignSaveData";
	public GameData creativeGameData;
	public const string creativeSaveFileName = "creativeSaveData";

	public GameSongData currentGameData;
	/// <summary>
	/// Level handed to PuzzleManager or LoopEditorManager after their scene finishes loading, so it
	/// must be set before LoadSceneAsync reaches that step.
	/// </summary>
	public GameLevelData puzzleBD;

	/// <summary>
	/// Also copied into puzzleBD.channel by LoadLoopEditor, so it must match the brain that was
	/// last opened.
	/// </summary>
	public int currentBrainIndex;
	public int brainSelectedIndex;

	public GameBrainData brainGD;
	public GameModes currentGameMode;

	public string commandLineSongPath;

	public bool tutorialMode;

	public const float zoomTime = 1.5f;

	public GameObject loadingScreen;
	public const string campaignSong1Name = "001 Holo-Horizon";
	public const string campaignSong2Name = "002 Secret Tunnels";
	public const string campaignSong3Name = "003 The 2nd Message";
	public const string campaignSong4Name = "004 Drop It";

	public bool editorTest = false;

	bool expoMode = false;
	/// <summary>
	/// Measured against Time.realtimeSinceStartup, so the idle timeout keeps counting while
	/// timeScale is changed.
	/// </summary>
	float expoTimeoutLength = 180;//3 minutes
	float lastUserInteractionTime;

	/// <summary>
	/// Sticky request flag: LoadBrain only ever sets it to true, and it is passed to BrainManager
	/// on each Brain scene load.
	/// </summary>
	public bool onBrainLoadRepackLevelAtlas;

	int cutSceneToLoad;

	//Environment stuff
	Scene currentEnvironmentScene;
	/// <summary>
	/// -1 means no environment scene is tracked, which forces the next LoadEnvironment call to load
	/// one even if the index matches an earlier scene.
	/// </summary>
	int currentEnvironmentSceneBuildIndex = -1;

	/// <summary>
	/// Scene loaded before the current one; it decides whether to wait for the zoom animation and
	/// is passed to BrainManager as the previous scene.
	/// </summary>
	int previousLoadedLevel;
	/// <summary>
	/// Cached so each zoom delay does not allocate a new wait object.
	/// </summary>
	WaitForSeconds zoomWait = new WaitForSeconds(zoomTime);

	/// <summary>
	/// Build index to make active once the loading screen hides; both LoadSceneAsync and
	/// LoadEnvironment write it.
	/// </summary>
	public int levelToSetActive;

	public GameManager() {
	}

	public bool IsPuzzleOrLoopEditorScene() {
		var scene = SceneManager.GetActiveScene();
		// Compares the active scene's build index with the fixed values 2 and 5.
		if (scene.buildIndex == 2 || SceneManager.GetActiveScene().buildIndex == 5) {
			return true;
		} else {
			return false;
		}
	}

	public bool IsBrainScene() {
		return SceneManager.GetActiveScene().buildIndex == 3;
	}

	void Start() {

		//SetupDoTween
		DOTween.Init(true, true);
		Application.backgroundLoadingPriority = ThreadPriority.Normal;

		//set games to loop test if user only passes 2 commands args after executable (the name of the executable, plus the path to the loop)
		string[] commandLineArgs = Environment.GetCommandLineArgs();

		GlobalUtils.DebugLog(commandLineArgs.Length + " command line args");
		for (int i = 0; i < commandLineArgs.Length; i++) {
			GlobalUtils.DebugLog(commandLineArgs[i]);
		}

		// Loop test: the executable path plus "loop" plus a level file path gives exactly three
		// arguments.
		if (commandLineArgs.Length == 3 && commandLineArgs[1] == "loop") {

			currentGameMode = GameModes.loopCommandLineTest;

			string levelPath = commandLineArgs[2];//test song

			//create new song data and level data object
			songData = new SongData();
			LevelData ld = GlobalUtils.DeserializeTextAssetFromPath<LevelData>(levelPath);

			//set the song data level properties to the new level
			GameLevelData gld = new GameLevelData(ld.name,0,0);
			gld.data = ld;
			puzzleBD = gld;

			//package up and send to the loop editor
			brainGD = new GameBrainData();
			brainGD.color = Color.yellow;
			brainGD.levels.Add(ld.name,gld);
			brainGD.levelSequence.Add(ld.name);

			currentGameData = new GameSongData();
			currentGameData.brainData[0] = brainGD;

			//set the bank file to nursynth for all channels
			for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
				UnitySynthTest.singleton.songData.channels[i].instrumentName = "nursynth";
			}
			UnitySynthTest.singleton.ReloadBankFile();

			for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
				UnitySynthTest.singleton.SetMidiFileProgram(i,"nursynth");
			}

			LoadPuzzle(gld);
		} else if (commandLineArgs.Length == 3 && commandLineArgs[1] == "song") {
			currentGameMode = GameModes.songCommandLineTest;

			string songPath = commandLineArgs[2];
			commandLineSongPath = songPath;
			FileInfo fi = new FileInfo(songPath);
			// Drops the last three characters of the file name, so "abcdefg" becomes "abcd".
			string songName = fi.Name.Substring(0,fi.Name.Length - 3);
			GameSongData gsd = new GameSongData(songName);
			currentGameData = gsd;

			LoadSongFullPath(songPath,songName);
			// Marks each channel's placeholder level as complete so the studio treats the loaded
			// song as finished for every instrument.
			for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
				gsd.brainData[i].levels[GameManager.empty].complete = true;
			}
			LoadStudio();
		} else {
			creativeModeSongPath = Application.persistentDataPath + Path.DirectorySeparatorChar + songDataPath;

			// Subscribed only on the normal start path, so the command-line test modes never react
			// to remote clears or loads.
			MonoBehaviorSingleton<SableHelper>.singleton.ClearGameData += DeleteCampainData;
			MonoBehaviorSingleton<SableHelper>.singleton.LoadFromDataStoreString += LoadFromDataStoreString;

			// With more than one scene already open in the editor, the menu load is skipped and
			// the scenes that are open are used as they are.
			if (Application.isEditor && SceneManager.sceneCount > 1) {
				editorTest = true;
				ShowLoadingScreen(false);
				return;
			} else {
				LoadMenu();
			}
		}

	}

	void Update() {

		//escape key
		if (Input.GetKeyUp(KeyCode.Escape)) {
			Cursor.visible = true;
			if (NewMenuManager.SingletonExists()) {
				NewMenuManager.singleton.EscapeKey();
			} else {
				// Without a menu manager to handle the key, any scene load still running is
				// stopped first, so it cannot finish after the menu load that follows.
				StopAllCoroutines();
				LoadMenu();
			}
		}

		if (expoMode) {
			// Outside the attract loop, mouse and touch input reset the idle timer, and 180 idle
			// seconds wipe the campaign and start a random expo song.
			if(currentGameMode != GameModes.expo) {
				if(Input.GetMouseButton(0) || Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0 || Input.touchCount > 0) {
					lastUserInteractionTime = Time.realtimeSinceStartup;
				}

				if(Time.realtimeSinceStartup - lastUserInteractionTime > expoTimeoutLength) {
					lastUserInteractionTime = Time.realtimeSinceStartup;
					MonoBehaviorSingleton<GameManager>.singleton.DeleteCampainData(true);
					LoadExpoStudio();
				}
			} else if(Input.anyKey || Input.touchCount > 0) {
				lastUserInteractionTime = Time.realtimeSinceStartup;
				currentGameMode = GameModes.campaign;
				MonoBehaviorSingleton<GameManager>.singleton.DeleteCampainData(true);
				LoadMenu();
			}
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			SaveGame();
		}
	}

	void OnApplicationFocus(bool focusStatus) {
		if (!focusStatus) {
			SaveGame();
		}
	}

	//In editor, ApplicationPause and focus don't work because the QA game host is in a seperate scene (and scenes don't push out events to other scenes/processed)
	void OnApplicationQuit() {
		SaveGame();
	}

	public void SetExpoMode(bool val) {
		// Resetting the timer here makes the idle timeout count from the moment expo mode is
		// turned on, not from the last input before it.
		lastUserInteractionTime = Time.realtimeSinceStartup;
		expoMode = val;
		if(NewMenuManager.SingletonExists()) {
			NewMenuManager.singleton.quitButton.SetActive(!val);
		}
	}

	public bool GetExpoMode() {
		return expoMode;
	}

	public void LoadCampaignData() {
		currentGameMode = GameModes.campaign;
		// A null value means not loaded yet, so repeated calls keep the data already in memory;
		// CheckForNewSongs runs only when the data comes from a save file.
		if(campaignGameData == null) {
			if(!GlobalUtils.XMLFileExists(campaignSaveFileName)) {
				campaignGameData = new CampaignGameData();
			}else{
				campaignGameData = GlobalUtils.LoadProtoBuf<CampaignGameData>(campaignSaveFileName);
				campaignGameData.CheckForNewSongs();
			}
		}
	}

	public void LoadCreativeData() {
		if(creativeGameData == null) {
			if(!GlobalUtils.XMLFileExists(creativeSaveFileName)) {
				creativeGameData = new CreativeGameData();
			} else{
				creativeGameData = GlobalUtils.LoadProtoBuf<CreativeGameData>(creativeSaveFileName);
			}
		}

		// Runs on every call, unlike the campaign loader, so songs added since the last load are
		// merged each time.
		creativeGameData.CheckForNewSongs();
	}

	public void LoadGameMode(GameModes gameMode,string songName,bool loadStudio = true,int bandScene = 11) {
		// Saves before the current song and mode are replaced, so progress for the previous song
		// is written under its own name and mode.
		SaveGame();

		currentSongName = songName;
		currentGameMode = gameMode;


		if(gameMode == GameModes.campaign) {
			playingCreativeSong = false;
			GlobalUtils.DebugLog(songName);
			currentGameData = campaignGameData.songData[songName];

			LoadSongFromResources(songName);

			if (MonoBehaviorSingleton<SableHelper>.SingletonExists() && MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable()) {
				// Reads the first three characters as a number and subtracts one: "002 Secret
				// Tunnels" gives 2, then index 1.
				int songNum = System.Convert.ToInt32(songName.Substring(0, 0 + 3)) - 1;
				MonoBehaviorSingleton<SableHelper>.singleton.SetSongRubickVersionAndGetAssignmentID(songNum);
			}

		} else if(gameMode == GameModes.create) {
			if(creativeGameData.songData.ContainsKey(songName)) {
				GlobalUtils.DebugLog(songName);
				currentGameData = creativeGameData.songData[songName];

				LoadSongFullPath(GlobalUtils.GetXMLSavePath(songDataPath + GlobalUtils.SanitizeFileName(songName)),songName);
			} else {
				// New creative song: the first five channels get fixed instruments, and channel 1
				// is set up as drums an octave range lower.
				SongData newSongData = new SongData();
				GameSongData newGameSongData = new GameSongData();

				newSongData.channels[0].instrumentName = "nursynth";
				newSongData.channels[1].instrumentName = "nur drum";
				newSongData.channels[1].isDrums = true;
				newSongData.channels[1].defaultOctave = -2;
				newSongData.channels[2].instrumentName = "nurguitar";
				newSongData.channels[3].instrumentName = "Nur Sq3";
				newSongData.channels[4].instrumentName = "nur bass 3";
				// Each channel gets a modular robot named from the matching lab robot entry, so
				// labRobots needs at least INSTRUMENTS entries.
				for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
					RobotData rd = new RobotData();
					rd.robotType = RobotType.ModularRobot;
					rd.robotName = ((CreativeGameData)creativeGameData).labRobots[i];
					rd.instrumentName = newSongData.channels[i].instrumentName;
					newSongData.channels[i].robotData = rd;
				}

				newSongData.bandScene = bandScene;
				creativeGameData.songData.Add(songName,newGameSongData);
				currentGameData = creativeGameData.songData[songName];

				songData = newSongData;

				UnitySynthTest.singleton.songData = songData;
				// Brain colours come from the loaded modular robots, and each channel and brain
				// sequence is reset to the single placeholder level.
				for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
					currentGameData.brainData[i].color = ModularRobotLoader.singleton.modRobs[i].customData.color;
					newSongData.channels[i].levels.Add(empty);
					currentGameData.brainData[i].levelSequence.Clear();
					currentGameData.brainData[i].levelSequence.Add(empty);
				}
				UnitySynthTest.singleton.ReloadBankFile();

				tutorialMode = false;
			}
		}
		if(loadStudio) LoadStudio();
	}

	/// <summary>
	/// An unknown name does nothing. A known one is played in campaign mode, with
	/// playingCreativeSong marking that the data comes from the creative save.
	/// </summary>
	public void LoadCreativeSongToPlay(string songName) {
		if(creativeGameData.songData.ContainsKey(songName)) {
			playingCreativeSong = true;
			currentSongName = songName;
			currentGameData = creativeGameData.songData[songName];
			currentGameMode = GameModes.campaign;

			string songPath = GlobalUtils.GetXMLSavePath(songDataPath + GlobalUtils.SanitizeFileName(songName));
			songData = GlobalUtils.DeserializeTextAssetFromPath<SongData>(songPath);
			UnitySynthTest.singleton.songData = songData;
			UnitySynthTest.singleton.ReloadBankFile();

			LoadStudio();
		}
	}

	public void LoadSongFromResources(string songName) {
		currentSongName = songName;
		songData = GlobalUtils.DeserializeTextAssetFromResources<SongData>(songDataPath + songName);
		UnitySynthTest.singleton.songData = songData;
		UnitySynthTest.singleton.ReloadBankFile();

		// Tutorial mode is on only for the first campaign song and is recomputed on every resource
		// load.
		tutorialMode = songName == campaignSong1Name;
	}

	/// <summary>
	/// Same load as LoadSongFromResources, but without reloading the instrument bank or changing
	/// tutorialMode.
	/// </summary>
	public void LoadSongDataOnlyFromResources(string songName) {
		currentSongName = songName;
		songData = GlobalUtils.DeserializeTextAssetFromResources<SongData>(songDataPath + songName);
		UnitySynthTest.singleton.songData = songData;
	}

	public void LoadSongFullPath(string songPath,string songName) {
		GlobalUtils.DebugLog("LoadSongFullPath: " + songPath);
		// If the file is missing or does not deserialize, the previous songData and synth song
		// stay in place; tutorialMode is cleared either way.
		if(File.Exists(songPath)) {
			currentSongName = songName;
			songData = GlobalUtils.DeserializeTextAssetFromPath<SongData>(songPath);
			if(songData != null) {
				UnitySynthTest.singleton.songData = songData;
				UnitySynthTest.singleton.ReloadBankFile();
			} else {
				GlobalUtils.DebugLogWarning("null songData");
			}
		} else {
			GlobalUtils.DebugLogWarning("song file doesn't exist");
		}
		tutorialMode = false;
	}

	/// <summary>
	/// Variant of LoadSongFullPath that skips the bank reload.
	/// </summary>
	public void LoadSongDataOnlyFullPath(string songPath,string songName) {
		GlobalUtils.DebugLog("LoadSongFullPath: " + songPath);
		if(File.Exists(songPath)) {
			currentSongName = songName;
			songData = GlobalUtils.DeserializeTextAssetFromPath<SongData>(songPath);
			if(songData != null) {
				UnitySynthTest.singleton.songData = songData;
			} else {
				GlobalUtils.DebugLogWarning("null songData");
			}
		} else {
			GlobalUtils.DebugLogWarning("song file doesn't exist");
		}
		tutorialMode = false;
	}

	public void LoadPuzzle(GameLevelData ld) {
		puzzleBD = ld;
		UnitySynthTest.singleton.StopAudio();
		StartCoroutine(LoadSceneAsync((int)Scenes.Puzzle));
	}

	public void LoadLoopEditor(GameLevelData ld) {
		puzzleBD = ld;
		// The loop editor edits the channel of the brain that was last opened by LoadBrain.
		puzzleBD.channel = currentBrainIndex;
		UnitySynthTest.singleton.StopAudio();
		StartCoroutine(LoadSceneAsync((int)Scenes.LoopEditor));
	}

	public void LoadBrain(int brainIndex,bool rePackLevelTextureAtlas = false) {
		currentBrainIndex = brainIndex;
		brainGD = currentGameData.brainData[brainIndex];

		// Passing true sets the flag; passing false keeps any earlier true request.
		onBrainLoadRepackLevelAtlas = rePackLevelTextureAtlas ? true : onBrainLoadRepackLevelAtlas;

		StartCoroutine(LoadSceneAsync((int)Scenes.Brain));
	}

	public void LoadStudio() {
		UnitySynthTest.singleton.StopAudio();
		StartCoroutine(LoadSceneAsync((int)Scenes.Studio));
	}

	public void LoadExpoStudio() {
		UnitySynthTest.singleton.StopAudio();
		currentGameMode = GameModes.campaign;
		// Uses a fresh campaign data object, not the saved one, so expo play starts with no
		// progress; Random.Range on ints excludes the upper bound, so any index from 0 to Count-1
		// can be picked.
		CampaignGameData cgd = new CampaignGameData();
		cgd.CheckForNewSongs();
		var songName = cgd.songData.ElementAt(UnityEngine.Random.Range(0, cgd.songData.Count)).Key;
		currentGameData = new GameSongData(songName);
		// The mode is switched to expo only after the song is chosen; in expo mode, Update treats
		// any input as a request to leave.
		currentGameMode = GameModes.expo;
		LoadSongFromResources(currentGameData.songName);
		StartCoroutine(LoadSceneAsync((int)Scenes.Studio));
	}

	public void LoadMenu() {
		// Also unloads the instrument bank, since no song is active on the menu.
		SaveGame();
		UnitySynthTest.singleton.StopAudio();
		UnitySynthTest.singleton.UnloadBank();
		StartCoroutine(LoadSceneAsync((int)Scenes.Menu));
	}

	public void LoadCutscene(int cutsceneIndex) {
		UnitySynthTest.singleton.StopAudio();
		this.cutSceneToLoad = cutsceneIndex;
		StartCoroutine(LoadSceneAsync((int)Scenes.Cutscene));
	}

	public IEnumerator LoadEnvironment(int environmentSceneBuildIndex) {
		GlobalUtils.DebugLog("load env " + environmentSceneBuildIndex + " " + currentEnvironmentSceneBuildIndex);

		// Requesting the environment that is already loaded skips the unload and reload and only
		// marks it as the scene to activate.
		if (environmentSceneBuildIndex != currentEnvironmentSceneBuildIndex) {
			// The old environment is fully unloaded before the new one loads, so at most one
			// environment scene is tracked at a time.
			if (currentEnvironmentSceneBuildIndex != -1) {
				var unloadAsync = SceneManager.UnloadSceneAsync(currentEnvironmentSceneBuildIndex);
				yield return unloadAsync;
			}
			currentEnvironmentSceneBuildIndex = environmentSceneBuildIndex;
			var async = SceneManager.LoadSceneAsync(currentEnvironmentSceneBuildIndex, LoadSceneMode.Additive);
			yield return async;
			currentEnvironmentScene = GetSceneAtBuildIndex(currentEnvironmentSceneBuildIndex);
		}

		levelToSetActive = currentEnvironmentSceneBuildIndex;
	}

	//This is used for calls from cutscene timeline events
	public IEnumerator LoadEnvironment(string environmentSceneName) {

		Scenes sceneEnumVal = GlobalUtils.StringToEnum<Scenes>(environmentSceneName);
		yield return LoadEnvironment((int)sceneEnumVal);
	}

	IEnumerator LoadSceneAsync(int level) {

		bool showLoading = true;

		// Menu, Studio and Cutscene leave the target unchanged, so the kept environment scene
		// stays the one made active.
		if (level != (int)Scenes.Menu && level != (int)Scenes.Studio && level != (int)Scenes.Cutscene) {
			levelToSetActive = level;
		}

		// Studio to Brain and Brain to Puzzle or Loop Editor wait zoomTime seconds first so the
		// zoom animation can play.
		if (previousLoadedLevel == (int)Scenes.Studio && level == (int)Scenes.Brain
			|| previousLoadedLevel == (int)Scenes.Brain && (level == (int)Scenes.Puzzle || level == (int)Scenes.LoopEditor)) {
			yield return zoomWait;
		}

		ShowLoadingScreen(showLoading);

		SaveGame();

		// Index 0 is the base scene and is never unloaded. The index only advances when a scene is
		// kept, because each unload shifts the next scene into the current slot.
		for (int sceneIndex = 1; sceneIndex < SceneManager.sceneCount;) {
			var sceneI = SceneManager.GetSceneAt(sceneIndex);
			if (level == (int)Scenes.Menu || level == (int)Scenes.Studio || level == (int)Scenes.Cutscene) {
				//don't remove environments between studio, menu and cutscene
				if (sceneI.name == currentEnvironmentScene.name) {
					sceneIndex++;
					continue;
				}
			} else {
				//If we're going to puzzle or loop editor, environment will need to be reloaded
				currentEnvironmentSceneBuildIndex = -1;
			}

			if (!sceneI.isLoaded) {
				GlobalUtils.DebugLogWarning("Scene is null or not loaded " + sceneI.name);
				yield return null;
			} else {
				GlobalUtils.DebugLog(sceneI.name);
				AsyncOperation unloadScene = SceneManager.UnloadSceneAsync(sceneI);
				while (!unloadScene.isDone) {
					yield return null;
				}
			}
		}

		if(WelrorioCubes.SingletonExists()) {
			MonoBehaviorSingleton<WelrorioCubes>.singleton.StopCubes();
		}
		// Frees assets from the unloaded scenes before the new scene loads.
		yield return Resources.UnloadUnusedAssets();
		yield return SceneManager.LoadSceneAsync(level,LoadSceneMode.Additive);
		if(!showLoading) {
			Scene sceneToSetActive = GetSceneAtBuildIndex(levelToSetActive);
			SceneManager.SetActiveScene(sceneToSetActive);
		}

		// The matching scene manager exists only after the load above, so the stored song, brain
		// or level data is handed over here.
		if (level == (int)Scenes.Puzzle) {
			GlobalUtils.DebugLog("Level Loaded: PUZZLE");
			MonoBehaviorSingleton<PuzzleManager>.singleton.LoadPuzzle(puzzleBD);
			MonoBehaviorSingleton<WelrorioCubes>.singleton.parentGO.SetActive(true);
			ScionQuality.singleton.antialiasing.aaCams.Insert(0, WelrorioCubes.singleton.cam);
		} else if (level == (int)Scenes.Brain) {
			GlobalUtils.DebugLog("Level Loaded: BRAIN");
			MonoBehaviorSingleton<BrainManager>.singleton.LoadBrain(brainGD,onBrainLoadRepackLevelAtlas,(Scenes)previousLoadedLevel);
			MonoBehaviorSingleton<WelrorioCubes>.singleton.parentGO.SetActive(true);
			MonoBehaviorSingleton<WelrorioCubes>.singleton.topColor = brainGD.color;
		} else if (level == (int)Scenes.Studio) {
			GlobalUtils.DebugLog("Level Loaded: STUDIO");
			// Reset before the studio builds its channel labels.
			ChannelCompletionLabel.yVal = -1;
			MonoBehaviorSingleton<StudioManager>.singleton.LoadStudio(currentGameData);
			if(currentGameMode == GameModes.expo) {
				StudioManager.playOnLoad = true;
			}
		} else if (level == (int)Scenes.LoopEditor) {
			GlobalUtils.DebugLog("Level Loaded: LOOP EDITOR");
			MonoBehaviorSingleton<LoopEditorManager>.singleton.LoadLoop(puzzleBD);
			MonoBehaviorSingleton<WelrorioCubes>.singleton.parentGO.SetActive(true);
			ScionQuality.singleton.antialiasing.aaCams.Insert(0, WelrorioCubes.singleton.cam);
		} else if (level == (int)Scenes.Menu) {
			GlobalUtils.DebugLog("Level Loaded: MENU");
			// The menu always brings up the VUNav environment, which also becomes
			// levelToSetActive.
			yield return LoadEnvironment((int)Scenes.VUNav);
		} else if (level == (int)Scenes.Cutscene) {
			MonoBehaviorSingleton<CutsceneManager>.singleton.LoadCutScene(cutSceneToLoad);
		}


		previousLoadedLevel = level;

		// After a Studio load the loading screen stays visible, because this method does not hide
		// it for that scene.
		yield return Resources.UnloadUnusedAssets();
		if(level != (int)Scenes.Studio) {
			ShowLoadingScreen(false);
		}
		// Re-enables input for every target scene once the handover is done.
		InputScript.StopInput = false;
	}

	public void ShowLoadingScreen(bool show) {
		if(show) {
			//switch active scene to the loading scene so we aren't loading into a dark environment
			SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
		} else {
			//switch active scene to whatever was loaded last
			Scene sceneToSetActive = GetSceneAtBuildIndex(levelToSetActive);
			SceneManager.SetActiveScene(sceneToSetActive);
		}
		loadingScreen.SetActive(show);
	}

	/// <summary>
	/// Returns the first loaded scene with that build index, falling back to the base scene at
	/// index 0 when none matches.
	/// </summary>
	Scene GetSceneAtBuildIndex(int index) {
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			var s = SceneManager.GetSceneAt(i);
			if (s.buildIndex == index) {
				return s;
			}
		}
		return SceneManager.GetSceneAt(0);
	}

	public void SaveGame() {
		// The command-line test modes never write save data.
		if(currentGameMode != GameModes.loopCommandLineTest && currentGameMode != GameModes.songCommandLineTest) {
			// Campaign data is not saved during the first play-through; with a login and
			// assignment ID it goes to the remote store, otherwise to a local protobuf file.
			if(campaignGameData != null && !((CampaignGameData)campaignGameData).firstTimePlaying) {
				if(MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable() && MonoBehaviorSingleton<SableHelper>.singleton.HasAssignmentID()) {
					cmWebConnection_SableAPI_v2 conn = (cmWebConnection_SableAPI_v2)CastleSetup.get().castleConnection;
					string savData = GlobalUtils.ProtoBufToString<GameData>(campaignGameData);
					GlobalUtils.DebugLog(conn.AssignmentID + " " + savData);

					//don't save until we have a real id
					if(!conn.AssignmentID.StartsWith("New")) {
						conn.saveToDataStore(conn.AssignmentID,savData,MonoBehaviorSingleton<SableHelper>.singleton.SaveToDataStoreReplyCallback);
					}
				} else {
					GlobalUtils.SaveProtoBuf<CampaignGameData>(campaignGameData as CampaignGameData,campaignSaveFileName);
				}
			}
			if(creativeGameData != null) {
				// An empty creative collection removes the existing save file instead of writing
				// an empty one.
				if(creativeGameData.songData.Count != 0) {
					GlobalUtils.SaveProtoBuf<CreativeGameData>(creativeGameData as CreativeGameData,creativeSaveFileName);
				} else if(GlobalUtils.XMLFileExists(creativeSaveFileName)) {
					File.Delete(GlobalUtils.GetXMLSavePath(creativeSaveFileName));
				}
			}
			// The name "menu" is set by DeleteCreativeModeSong, so a deleted song is not written
			// back to disk.
			if(currentGameMode == GameModes.create && songData != null && currentSongName != "menu") {
				if(!Directory.Exists(creativeModeSongPath)) {
					Directory.CreateDirectory(creativeModeSongPath);
				}
				GlobalUtils.SaveProtoBuf<SongData>(songData,songDataPath + GlobalUtils.SanitizeFileName(currentSongName));
			}
		}
	}

	public void RenameCreativeModeSong(string oldName,string newName,int bandScene = -1) {
		//Save new entry in gamedata
		if (oldName != newName) {
			GameSongData newGameSongData = creativeGameData.songData[oldName];
			creativeGameData.songData.Add(newName,newGameSongData);
			creativeGameData.songData.Remove(oldName);
		}

		//Load old song
		string oldSavePath = GlobalUtils.GetXMLSavePath(songDataPath + GlobalUtils.SanitizeFileName(oldName));
		// The old file is read into songData and then deleted. SaveGame below writes it under the
		// new sanitized name, since the mode is forced to create.
		if (File.Exists(oldSavePath)) {
			songData = GlobalUtils.DeserializeTextAssetFromPath<SongData>(oldSavePath);
			File.Delete(oldSavePath);
		} else {
			GlobalUtils.DebugLogWarning("old song doesn't exist...");
		}

		if(bandScene != -1) {
			songData.bandScene = bandScene;
		}

		//Save song
		currentSongName = newName;
		currentGameMode = GameModes.create;
		SaveGame();
	}

	public void DeleteCreativeModeSong(string songName) {
		creativeGameData.songData.Remove(songName);
		// The song is removed from the data before saving, so SaveGame deletes the creative save
		// file if this was the last song.
		currentSongName = "menu";
		string songPath = GlobalUtils.GetXMLSavePath(songDataPath + GlobalUtils.SanitizeFileName(songName));
		if(File.Exists(songPath)) {
			File.Delete(songPath);
		} else {
			GlobalUtils.DebugLogWarning("no file at path " + songPath);
		}
		SaveGame();
	}

	public void DeleteCampainData() {
		campaignGameData = null;
		BrainManager.playOnLoad = false;
		StudioManager.playOnLoad = false;

		// With a login and an assignment ID, and while the app is not quitting, a new remote ID is
		// requested; otherwise the local campaign save file is deleted.
		if (MonoBehaviorSingleton<SableHelper>.SingletonExists() && MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable() && MonoBehaviorSingleton<SableHelper>.singleton.HasAssignmentID() && !GlobalUtils.singleton.applicationQuitting) {
			GlobalUtils.DebugLog("request new AssignmentID");
			MonoBehaviorSingleton<SableHelper>.singleton.RequestNewAssignmentID();
		} else {
			File.Delete(GlobalUtils.GetXMLSavePath(campaignSaveFileName));
		}
	}

	//Callback for resetting option button click
	public void DeleteCampainData(bool userClickedButton) {
		// Always clears the in-memory data; only a true argument also resets the stored copy
		// through the overload above.
		campaignGameData = null;

		if(userClickedButton) {
			DeleteCampainData();
		}
	}

	/// <summary>
	/// Replaces the campaign data with the string SableHelper received from the data store, so a
	/// NewStoryMenu instance must exist when this runs.
	/// </summary>
	void LoadFromDataStoreString() {
		var dataString = MonoBehaviorSingleton<SableHelper>.singleton.dataStoreString;
		GlobalUtils.DebugLog("loaded from datastore: " + dataString);
		campaignGameData = GlobalUtils.ProtoBufFromString<GameData>(dataString);
		//Unlock posters
		MonoBehaviorSingleton<NewStoryMenu>.singleton.UnlockPosters();
	}

	/// <summary>
	/// Removes the creative save file, every saved song and every saved robot folder, then sets the
	/// data to null so the next LoadCreativeData starts fresh.
	/// </summary>
	public void DeleteCreativeData() {
		File.Delete(GlobalUtils.GetXMLSavePath(creativeSaveFileName));
		if(Directory.Exists(creativeModeSongPath)) {
			Directory.Delete(creativeModeSongPath,true);
		}
		if(Directory.Exists(ModularRobotsManager.singleton.robotSaveFullPath)) {
			Directory.Delete(ModularRobotsManager.singleton.robotSaveFullPath,true);
		}
		creativeGameData = null;
	}
}
