/*
 * Runs the band studio scene: it sets up one animated robot per instrument channel and keeps
 * camera, timeline and robot animations in step with the MIDI sequencer loop by loop. LoadStudio
 * stores the song data, sets up the synth and subscribes LoadNext to the sequencer event, then
 * starts LoadAdditiveScenes. That coroutine loads the environment (and the creative UI in create
 * mode), builds the robots and sets loadedEverything, and Update does nothing until then. While
 * playing, LoadNext picks full or empty loops per channel, and Update drives the timeline, the
 * beat-timed robot notes and the camera look-at. In create mode, dragged robots are checked for
 * overlap and the channel data is reordered left to right.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Utils;
using ProtoBuf;
using CSharpSynth.Sequencer;

/// <summary>
/// Singleton component; other code reaches it through
/// MonoBehaviorSingleton&lt;StudioManager&gt;.singleton, and Update itself reads the song data that
/// way.
/// </summary>
public class StudioManager : MonoBehaviorSingleton<StudioManager> {
	#region Public Member Variables
	
	/// <summary>
	/// One slot per channel, indexed like the channel arrays; ReorderChannels changes each slot's
	/// robotIndex, not the order of this array.
	/// </summary>
	public RobotSlot[] robots;
	/// <summary>
	/// Song being played, assigned by LoadStudio; null until then, and most play code reads it
	/// without a check.
	/// </summary>
	public GameSongData data;
	public bool isPlaying = false;
	/// <summary>
	/// Index of the next loop LoadNext will queue, not the one currently heard; it wraps to 0 at
	/// songLength.
	/// </summary>
	public int currentlyPlaying = 0;
	/// <summary>
	/// Number of loops in the song, from GetCreativeModeSongLength in LoadStudio; LoadNext wraps at
	/// it and AnimateTimeLine divides by it.
	/// </summary>
	public int songLength = 0;

	//UI
	public GameObject UIParent;
	/// <summary>
	/// Shown whenever playback is stopped and hidden while playing.
	/// </summary>
	public GameObject songNotPlayingUI;
	/// <summary>
	/// Its alpha is faded by FadeUIOutIfPlayerIsInactive and reset by TurnUIOn and TurnUIOff.
	/// </summary>
	public CanvasGroup canvasGroup;
	#endregion

	#region Private Member Variables
	/// <summary>
	/// Mouse position from the previous frame, compared each frame to detect activity for the UI
	/// fade.
	/// </summary>
	private Vector3 lastMousePos;
	/// <summary>
	/// Time of the last detected mouse move or touch.
	/// </summary>
	private float inputTime;
	/// <summary>
	/// Seconds of inactivity before the UI is fully hidden.
	/// </summary>
	private float timeoutLength = 4;
	//
	private GameObject _studioCam;
	/// <summary>
	/// Camera pose captured after the environment loads; stopping playback and whole-band shots
	/// return the camera to it.
	/// </summary>
	private Vector3 studioCameraDefaultPosition;
	private Quaternion studioCameraDefaultRotation;
	/// <summary>
	/// Last look-at rotation; it is seeded by the rotate shot and refreshed each frame in Update.
	/// </summary>
	private Quaternion lastStudioCameraTargetRotation;
	/// <summary>
	/// Set only by the rotate camera shot; while it is true, Update turns the camera toward
	/// robotPosition every frame.
	/// </summary>
	private bool lookAtRobot;
	/// <summary>
	/// World position of the zoom transform of the robot the camera is featuring.
	/// </summary>
	private Vector3 robotPosition;

	/// <summary>
	/// Counts CheckRobotBounds passes since StartCheckRobotBounds, which caps the retry chain at
	/// 200.
	/// </summary>
	private int recurseCount = 0;

	#endregion
	
	#region Properties
	
	/// <summary>
	/// Resolved on first read; if the cached object is destroyed, Unity's null check makes the
	/// getter look up Camera.main again.
	/// </summary>
	public GameObject StudioCamera {
		get {
			if (_studioCam == null) {
				_studioCam = Camera.main.gameObject;
			}
			return _studioCam;
		}
		set{
			_studioCam = value;
		}
	}
	
	/// <summary>
	/// While true, Update sets InputScript.StopInput every frame.
	/// </summary>
	public bool isLoadingBrain;
	public SongCompletionLabel songCompletionLabel;
	public ChannelCompletionLabel[] channelCompletionlabels;
	public StudioTimeLine timeLine;
	/// <summary>
	/// Position of the last completed puzzle loop, passed to the timeline when it is built.
	/// </summary>
	public int lastCompletedLoop;

	/// <summary>
	/// One-shot request read at the end of LoadAdditiveScenes, which clears it and starts playback.
	/// </summary>
	public static bool playOnLoad = false;
	/// <summary>
	/// While true, CheckRobotBounds leaves the band bounds enabled after robots stop colliding.
	/// </summary>
	public bool rearrangeMode = false;

	#endregion
	
	/// <summary>
	/// Runs the base singleton OnEnable first. With no GameManager, or in create or expo mode, the
	/// not-playing UI starts hidden.
	/// </summary>
	private void OnEnable(){
		base.OnEnable();

		//control if createUI is loaded
		if(MonoBehaviorSingleton<GameManager>.SingletonExists() && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.expo)
			songNotPlayingUI.SetActive(true);
		else
			songNotPlayingUI.SetActive(false);

		// The main UI stays hidden until LoadAdditiveScenes calls ShowUI.
		UIParent.SetActive(false);

		//load modular robots
		modularRobots = new List<RobotData>();
		
		// Robot choices cycled by LoadNextRobot and LoadPreviousRobot: a single-instrument robot,
		// then the default modular robot (empty name), then one modular entry per saved file. The
		// two built-in entries are always present, even when the save folder is missing or empty.
		RobotData robotData = new RobotData();
		robotData.robotType = RobotType.SingleInstrumentRobot;
		robotData.robotName = String.Empty;
		modularRobots.Add(robotData);

		robotData = new RobotData();
		robotData.robotType = RobotType.ModularRobot;
		robotData.robotName = String.Empty;
		modularRobots.Add (robotData);
		
		if(!Directory.Exists(MonoBehaviorSingleton<ModularRobotsManager>.singleton.robotSaveFullPath)){
			return;
		}
		
		string[] robotFiles = Directory.GetFiles(MonoBehaviorSingleton<ModularRobotsManager>.singleton.robotSaveFullPath, "*.xml");
		
		 if(robotFiles.Length == 0){
			return;
		}
		
		for(int i = 0; i < robotFiles.Length; i++){
			robotData = new RobotData();
			robotData.robotType = RobotType.ModularRobot;
			// Entries are matched later by name and type, so the name is the file name without its
			// extension.
			robotData.robotName = Path.GetFileNameWithoutExtension(robotFiles[i]);
			modularRobots.Add(robotData);
		}
	}
	
	/// <summary>
	/// Coroutine started by LoadStudio. Each yield waits for a scene load, so everything after it
	/// can rely on the environment (and in create mode the creative UI) being present.
	/// </summary>
	IEnumerator LoadAdditiveScenes(){
		// Scene indexes below 11 are raised to 11 before loading, and the stored value is
		// overwritten.
		if(MonoBehaviorSingleton<GameManager>.singleton.songData.bandScene < 11){
			MonoBehaviorSingleton<GameManager>.singleton.songData.bandScene = 11;
		}

		yield return MonoBehaviorSingleton<GameManager>.singleton.LoadEnvironment(MonoBehaviorSingleton<GameManager>.singleton.songData.bandScene);

		// The camera defaults are read only after the environment has loaded.
		studioCameraDefaultPosition = StudioCamera.transform.localPosition;
		studioCameraDefaultRotation = StudioCamera.transform.rotation;
		// Robots are built only now, once the environment is loaded.
		SetRobots();

		songCompletionLabel.UpdateLabel();

		Utils.GlobalUtils.DebugLog("ADDITIVE BAND SCENE LOADED");

		// Listeners are told the band geometry exists before any create-mode UI is loaded.
		if(LevelGeometryLoadedEvent != null)
		    LevelGeometryLoadedEvent();

		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create){
			yield return SceneManager.LoadSceneAsync((int)Scenes.CreativeUI, LoadSceneMode.Additive);

			// Requires the Rack singleton from the creative UI scene, which is why it follows that
			// load.
			MonoBehaviorSingleton<Rack>.singleton.SetNewSoundboardOrder();

			Utils.GlobalUtils.DebugLog("CREATIVE UI LOADED");

			if(CreativeUILoadedEvent != null)
			    CreativeUILoadedEvent();
		}

		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.expo)
			ShowUI(true);

		//play first time instructions if play button was clicked
		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && (MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying){
			// A first campaign play hides the UI and acts as if the first robot was clicked.
			WaitandLoad();
		}

		if(playOnLoad){
			// Cleared before playing so a later studio load does not auto-play again.
			playOnLoad = false;

			//unlock clickswipe tip
			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.expo && !GameManager.playingCreativeSong){
				NewMenuManager.unlockPoster = true;
			}

			PlaySong(true);
		}

		//hide loading
		MonoBehaviorSingleton<GameManager>.singleton.ShowLoadingScreen(false);

		// Opens the gate at the top of Update; until now Update returns at once.
		loadedEverything = true;
	}

	/// <summary>
	/// In every mode except create, a channel counts as empty when its instrument is the empty
	/// marker or every one of its levels is. Its robot and completion label are then hidden and the
	/// slot is marked empty, so SetRobots and the play code skip it.
	/// </summary>
	void DisableRobotsOnEmptyChannels(){
		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create)
			return;

		//empty channels?
		for(int i = 0; i < robots.Length; i++){
			bool empty = true;

			if(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName != GameManager.empty){
				for(int j = 0; j < MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].levels.Count; j++){
					if(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].levels[j] != GameManager.empty){
						empty = false;
						break;
					}
				}
			}

			if(empty){
				robots[i].emptySlot = true;
				robots[i].gameObject.SetActive(false);
				channelCompletionlabels[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Cycle list filled in OnEnable; null until then, and the loaders return an empty name in that
	/// case.
	/// </summary>
	private List<RobotData> modularRobots;
	/// <summary>
	/// Finds the channel's current robot in the list by name and type and moves one step forward,
	/// wrapping. If no entry matches, FindIndex gives -1 and +1 selects entry 0. The list entry
	/// itself is stored as the channel's robot (RobotData is compared to null, so it is a reference
	/// type), and it takes the channel's color and instrument. Returns the robot name from
	/// SetRobot.
	/// </summary>
	public string LoadNextRobot(int channel){
		if(modularRobots == null || modularRobots.Count < 1)
			return string.Empty;

		RobotData next = modularRobots[nfmod(modularRobots.FindIndex( x => x.robotName == MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.robotName && x.robotType == MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.robotType) + 1, modularRobots.Count)];
		next.color = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.color;
		next.instrumentName = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.instrumentName;
		MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData = next;
		return SetRobot(channel, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData);
	}

	/// <summary>
	/// Same as LoadNextRobot, one step back. With 4 entries and the current robot at index 0:
	/// nfmod(-1, 4) = -1 - 4 * floor(-0.25) = 3, so it wraps to the last entry. If there is no
	/// match, -2 gives 2.
	/// </summary>
	public string LoadPreviousRobot(int channel){
		if(modularRobots == null || modularRobots.Count < 1)
			return string.Empty;

		RobotData previous = modularRobots[nfmod(modularRobots.FindIndex(x => x.robotName == MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.robotName && x.robotType == MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.robotType) - 1, modularRobots.Count)];
		previous.color = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.color;
		previous.instrumentName = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.instrumentName;
		MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData = previous;
		return SetRobot(channel, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData);
	}
	
	//http://stackoverflow.com/a/17267687
	private int nfmod(float a, float b){
		return (int)(a - b * Mathf.Floor(a / b));
	}

	/// <summary>
	/// Changes only the instrument on the channel's stored robot data, then rebuilds the robot; the
	/// name SetRobot returns is dropped.
	/// </summary>
	public void SetRobot(int channel, string instrument){
		RobotData rData = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData;
		rData.instrumentName = instrument;
		SetRobot(channel, rData);
	}

	/// <summary>
	/// Builds the robot model for one channel and returns its name, or an empty string for an empty
	/// channel or a multiple-instrument robot. Null data is replaced by a single-instrument robot
	/// for that channel's instrument, and the game is saved.
	/// </summary>
	public string SetRobot(int channel, RobotData robotData){
		string robotName = string.Empty;

		//fallback
		if(robotData == null){
			robotData = new RobotData();
			robotData.robotType = RobotType.SingleInstrumentRobot;
			robotData.instrumentName = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[channel].instrumentName;

			MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData = robotData;
			MonoBehaviorSingleton<GameManager>.singleton.SaveGame();
		}

		// Empty channels get no model; the slot is flagged and only its collider is resized.
		if(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName == GameManager.empty){
			robots[channel].emptySlot = true;
			robots[channel].ResizeCollider();
			return robotName;
		}else{
			robots[channel].emptySlot = false;
		}
		
		switch(robotData.robotType){
		case RobotType.SingleInstrumentRobot:
			// Single-instrument robots always take their instrument and color from the brain data;
			// any values passed in are overwritten.
			robotData.instrumentName = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[channel].instrumentName;
			robotData.color = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[channel].color;
			SingleInstrumentRobot modRef = MonoBehaviorSingleton<SingleInstrumentRobotsManager>.singleton.LoadRobot(robotData);
			robotName = modRef.name;
			robots[channel].ChangeRobot(modRef.gameObject);
			robots[channel].robot.SetRobotDetailMaskColor(MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[channel].color, robots[channel].detailMaskColorTexture);
			break;
		case RobotType.ModularRobot:
			CustomModRobData robot;
			ModularRobot modRobRef;
			
			// An empty robot name selects this channel index's built-in default modular robot.
			if(robotData.robotName == String.Empty){
				robot = GlobalUtils.ProtoBufFromByteArray<CustomModRobData>(MonoBehaviorSingleton<ModularRobotsManager>.singleton.defaultModRobots[channel].bytes);
				robotName = MonoBehaviorSingleton<ModularRobotsManager>.singleton.defaultModRobots[channel].name;
				modRobRef = MonoBehaviorSingleton<ModularRobotsManager>.singleton.LoadRobot(robot);
			}
			else{
				// Campaign levels, unless a creative song is playing, load named robots from
				// bundled resources under Robots/. Every other case builds the robot data from its
				// name and loads it by reference.
				if(MonoBehaviorSingleton<GameManager>.SingletonExists() && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && !GameManager.playingCreativeSong){
					robot = GlobalUtils.ProtoBufFromByteArray<CustomModRobData>(Resources.Load<TextAsset>("Robots/"+robotData.robotName).bytes);
					robotName = robotData.robotName;
					modRobRef = MonoBehaviorSingleton<ModularRobotsManager>.singleton.LoadRobot(robot);
				}
				else{
					robot = new CustomModRobData(robotData.robotName);
					robotName = robotData.robotName;
					modRobRef = MonoBehaviorSingleton<ModularRobotsManager>.singleton.LoadRobot(ref robot);
				}
			}
			
			// The instrument is attached before the model is placed in the slot, then the slot
			// collider is fitted to the new model.
			modRobRef.LoadInstrument(robotData);
			robots[channel].ChangeRobot(modRobRef.gameObject);
			robots[channel].robot.SetRobotDetailMaskColor(MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[channel].color, robots[channel].detailMaskColorTexture);
			
			robots[channel].ResizeCollider();

			// Lifts the robot by the body's Y offset so it stands on the floor.
			if(modRobRef.bodyLOD0 != null){
				modRobRef.transform.localPosition = new Vector3 (modRobRef.transform.localPosition.x, modRobRef.bodyLOD0.YOffset, modRobRef.transform.localPosition.z);
			}

			break;
		// This robot type builds nothing and returns an empty name.
		case RobotType.MultipleInstrumentRobot:
			break;
		}

		return robotName;
	}

	/// <summary>
	/// Rebuilds every non-empty slot from currentGameData. Slots flagged by
	/// DisableRobotsOnEmptyChannels are skipped.
	/// </summary>
	public void SetRobots(){
		for(int i = 0; i < robots.Length; i++){
			if(!robots[i].emptySlot)
				SetRobot(i, MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].robotData);
		}
	}

	void OnDisable(){
		// The unsubscribe is skipped while the application is quitting.
		if(GlobalUtils.singleton != null && !GlobalUtils.singleton.applicationQuitting)
			MidiSequencer.SequencerLoadNext -= LoadNext;
	}

	/// <summary>
	/// Entry point. It stores the song, builds the timeline (hidden until playback), loads each
	/// channel's instrument and the tempo into the synth, and subscribes LoadNext so the sequencer
	/// asks this class for every next loop. The scene load runs last and finishes asynchronously.
	/// </summary>
	public void LoadStudio(GameSongData currGameData){
		Utils.GlobalUtils.DebugLog("LOAD STUDIO");

		//leave data loading up to the caller
		data = currGameData;
		songLength = data.GetCreativeModeSongLength(false);
		lastCompletedLoop = data.GetLastCompletedPuzzlePosition();
		timeLine.CreateTimeLine(songLength, lastCompletedLoop);
		timeLine.thisGameObject.SetActive(false);

		//load all the current data
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
		{
			MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i, data.brainData[i].instrumentName);
		}
		
		MonoBehaviorSingleton<UnitySynthTest>.singleton.ChangeBPM(data.bpm);

		MidiSequencer.SequencerLoadNext += LoadNext;

		DisableRobotsOnEmptyChannels();

		StartCoroutine(LoadAdditiveScenes());
	}
	
	/// <summary>
	/// Hides the UI and acts as if slot 0 was clicked, passing null.
	/// </summary>
	private void WaitandLoad(){
		Utils.GlobalUtils.DebugLog("WAIT AND LOAD");
		ShowUI(false);
		
		robots[0].Clicked(null);
	}
	
	
	//Play controls
	public delegate void PlaySongDelegate(bool playing);
	/// <summary>
	/// Raised at the start of every PlaySong(bool, int), before any state changes.
	/// </summary>
	public event PlaySongDelegate OnPlaySong;
	public delegate void SoloBandMemberDelegate(GameObject robot);
	/// <summary>
	/// Raised with the featured robot's object, or null for a whole-band shot.
	/// </summary>
	public event SoloBandMemberDelegate OnSoloBandMember;
	/// <summary>
	/// Starts a gameplay recording when playback starts. When it stops, it ends the recording, tags
	/// it with the song name and opens the share dialog. Playback always starts from loop 0.
	/// </summary>
	public void PlaySong(bool playing){
		if(playing){
			// Recording-support diagnostics are logged before each recording starts.
			Utils.GlobalUtils.DebugLog("Everyplay is supported: " + Everyplay.IsSupported());
			Utils.GlobalUtils.DebugLog("Everyplay is recording supported: " + Everyplay.IsRecordingSupported());
			Utils.GlobalUtils.DebugLog("Everyplay is ready for recording: " + Everyplay.IsReadyForRecording());
			Everyplay.StartRecording();
		}
		else{
			Everyplay.StopRecording();			
			Everyplay.SetMetadata("songName", data.songName);
			Everyplay.ShowSharingModal();
		}

		PlaySong(playing, 0);
	}

	/// <summary>
	/// True during the wind-up after InitRobotAnimation; Update skips timeline, robot and camera
	/// animation while it is set.
	/// </summary>
	private bool danceDelay = false;

	IEnumerator DelayRobotPlayAnimation(float wait){
		danceDelay = true;
		yield return new WaitForSeconds(wait);
		danceDelay = false;
	}

	/// <summary>
	/// Silences audio, then restarts it after the 16-frame dance wind-up so robots can start moving
	/// first. It splits the sequence into 16 beats: an EndSampleTime of 352800 gives 22050 samples
	/// per beat, which is 0.5 s at 44100 Hz. Beat-driven animation waits out the shorter 8-frame
	/// wind-up through danceDelay.
	/// </summary>
	void InitRobotAnimation(){
		MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
		StartCoroutine(DelayAudioForAnimation(GetAnimationOffsetSeconds(ROBOT_ANIMATION_DANCE_WINDUP_FRAMES)));

		upcomingBeat = 0;
		endTimeSample = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiSequencer.EndSampleTime;
		samplesPerBeat = endTimeSample / ROBOT_ANIMATION_DANCE_WINDUP_FRAMES;
		secondsPerBeat = samplesPerBeat / 44100f;
		
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
			if(robots[i].robotAnimator != null){
				robots[i].robotAnimator.SetAnimationTriggers(i);
			}
		}

		StartCoroutine(DelayRobotPlayAnimation(GetAnimationOffsetSeconds (ROBOT_ANIMATION_WINDUP_FRAMES)));
		
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
			// In campaign mode, channels with no completion at all do not dance.
			if(robots[i].emptySlot || (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && data.brainData[i].GetCompletionPercent() == 0)){
				continue;
			}
			
			if(!robots[i].emptySlot && robots[i].gameObject.activeSelf && robots[i].robotModel != null && robots[i].robotModel.activeInHierarchy && robots[i].robotAnimator != null && robots[i].unlocked){
				robots[i].robotAnimator.StartDancing(GetAnimationOffsetSeconds(ROBOT_ANIMATION_DANCE_LENGTH_FRAMES));
			}
		}
	}

	/// <summary>
	/// Shared start and stop path. Starting sets startTimeValue to the maximum value, so the
	/// timeline maths in AnimateTimeLine goes strongly negative until LoadNext records the real
	/// start time at loop 0. Stopping restores the UI and camera and stops the animators.
	/// </summary>
	public void PlaySong(bool playing, int positionInSong){
		if(OnPlaySong != null){
			OnPlaySong(playing);
		}
		
		currentlyPlaying = positionInSong;
		isPlaying = playing;
		
		songNotPlayingUI.SetActive(!playing);
		
		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create){
			MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.CloseWindow();
		}
		
		if(playing){
			startTimeValue = Double.MaxValue;
			timeLine.UpdateTimeLine(0);
			timeLine.thisGameObject.SetActive(true);
			
			InitRobotAnimation();
			
			// Takes the current mouse position so that cursor stillness before playback is not
			// read as activity.
			lastMousePos = Input.mousePosition;
		}
		else{
			TurnUIOn();
			
			// Stops every coroutine on this component, including pending audio restarts, note
			// animations and bounds checks.
			StopAllCoroutines();
			MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
			
			timeLine.thisGameObject.SetActive(false);

			// Kills camera tweens before restoring the default pose, so a running move cannot drag
			// the camera away again.
			DOTween.Kill(StudioCamera.transform);
			StudioCamera.transform.localPosition = studioCameraDefaultPosition;
			StudioCamera.transform.rotation = studioCameraDefaultRotation;

			for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
				if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && data.brainData[i].GetCompletionPercent() == 0){
					continue;
				}
				
				if(!robots[i].emptySlot && robots[i].gameObject.activeSelf && robots[i].robotModel.activeInHierarchy && robots[i].robotAnimator != null && robots[i].unlocked){
					robots[i].robotAnimator.StopAnimating();
				}
			}
		}
	}

	/// <summary>
	/// Same wind-up and dance start as playback, used for the create-mode instrument panel. Update
	/// keeps robots animating while that panel is open.
	/// </summary>
	public void PlayInstrumentPreview(){
		InitRobotAnimation();
	}

	/// <summary>
	/// Unlike the stop path in PlaySong, this also stops locked robots.
	/// </summary>
	public void StopInstrumentPreview(){
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){

			if(!robots[i].emptySlot && robots[i].gameObject.activeSelf && robots[i].robotModel.activeInHierarchy && robots[i].robotAnimator != null){
				robots[i].robotAnimator.StopAnimating();
			}
		}
	}

	/// <summary>
	/// Converts animation frames at 24 fps to seconds, shortened in proportion for songs faster
	/// than 90 BPM. For example, 8 frames is 0.333 s; at 120 BPM the factor is 90/120 = 0.75,
	/// giving 0.25 s. At 90 BPM or slower the factor stays 1.
	/// </summary>
	public float GetAnimationOffsetSeconds(int frames){
		float interval = (float)frames / (float)ROBOT_ANIMATION_FRAMERATE;

		float bpmFactor = 1f;		
		if(MonoBehaviorSingleton<GameManager>.singleton.songData.bpm > ROBOT_ANIMATION_BPM){
			bpmFactor = (float)ROBOT_ANIMATION_BPM / (float)MonoBehaviorSingleton<GameManager>.singleton.songData.bpm;
		}

		float finalSeconds = interval * bpmFactor;

		return finalSeconds;
	}

	/// <summary>
	/// Restarts audio after the wind-up, but only if playback is still on or the create-mode
	/// instrument panel is open. Otherwise the stop during the wait stands.
	/// </summary>
	IEnumerator DelayAudioForAnimation(float wait){
		yield return new WaitForSeconds(wait);

		if(isPlaying || (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen)){
			MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(false);
		}
	}

	/// <summary>
	/// DSP time at which loop 0 was queued; AnimateTimeLine measures elapsed time from it.
	/// </summary>
	double startTimeValue = 0;

	/// <summary>
	/// Sequencer callback that queues the next loop for every channel. Channels run from last to
	/// first. Once one channel qualifies (create or expo mode, a completed song, or a completed
	/// in-range puzzle), that channel and every lower-indexed one play the full loop; higher
	/// channels that did not qualify get an empty loop. It then picks a camera shot and moves
	/// currentlyPlaying forward, wrapping at songLength.
	/// </summary>
	private void LoadNext(){
		if(isPlaying){
			if(currentlyPlaying == 0){
				// The start time is recorded every time the song comes back to loop 0, so the
				// timeline restarts on each pass.
				startTimeValue = AudioSettings.dspTime;
			}
			
			bool songCompleteOverride = false;
			
			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create || 
				MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.expo ||
				data.complete){
				
				songCompleteOverride = true;

			}

			for(int i = UnitySynthTest.INSTRUMENTS - 1; i >= 0; i--) {
				GameLevelData currentLevelData = data.brainData[i].levels[data.brainData[i].levelSequence[currentlyPlaying]];
				
				if(!songCompleteOverride && IsPuzzleCompleteAndWithinBounds(i, currentlyPlaying, currentLevelData)){
					songCompleteOverride = true;
				}
				
	      		if(songCompleteOverride){
		      		MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop(i, currentlyPlaying, currentLevelData, data.brainData[i].volume, true, false);
		      	}
		      	else{
					MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayEmptyLoop(i, currentlyPlaying);
				}
			}

			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create){
				MonoBehaviorSingleton<Rack>.singleton.LoadNext();
			}

			AnimateCamera();

			currentlyPlaying++;
			if(currentlyPlaying >= songLength){
				currentlyPlaying = 0;
			}
		}
	}

	/// <summary>
	/// True when the channel is complete and the current position is before its end puzzle index.
	/// It is also true when the loop lies in the inclusive start-to-end puzzle range and that level
	/// is a completed puzzle. For example, with start 2 and end 5, loop 5 qualifies if its level is
	/// a completed puzzle.
	/// </summary>
	private bool IsPuzzleCompleteAndWithinBounds(int brainIndex, int loopIndex, GameLevelData currentLevelData){
		//check if the player beat the channel before the initial loop
		if(data.brainData[brainIndex].complete && currentlyPlaying < MonoBehaviorSingleton<GameManager>.singleton.songData.channels[brainIndex].endPuzzleIndex){
			return true;
		}
		else{
			int startIndex = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[brainIndex].startPuzzleIndex;
			int endIndex = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[brainIndex].endPuzzleIndex;
				//if it falls within the range of the channel's puzzle loops and is a puzzle and it's complete, play it!
			bool withinIndex = loopIndex >= startIndex && loopIndex <= endIndex;
				
			if(withinIndex && currentLevelData.complete && currentLevelData.data.isPuzzle) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The robot values are the channel indexes 0 to 4; AnimateCamera casts channel numbers
	/// straight to them.
	/// </summary>
	private enum CameraPositions{
		robot0, robot1, robot2, robot3, robot4, wholeband
	}
	
	private enum RobotCameraAnimations{
		still, zoom, rotate, pan
	}
	
	/// <summary>
	/// Picks a random shot for the loop about to start. The whole band is always a candidate; a
	/// channel is added if its level is not the empty marker, and in campaign mode only if it is a
	/// completed puzzle. A featured robot gets a close camera placed 0 to 0.75 units lower (not
	/// below 0) and 1 to 4 units toward negative z. Then a still, zoom, rotate or pan move lasts
	/// one loop, the timer clip's length.
	/// </summary>
	private void AnimateCamera(){
		StudioCamera.transform.rotation = studioCameraDefaultRotation;
		lookAtRobot = false;
		// Kills the previous loop's tween before the new shot is placed.
		DOTween.Kill(StudioCamera.transform, false);
		
		List<CameraPositions> pickRobots = new List<CameraPositions>();
		pickRobots.Add(CameraPositions.wholeband);
		
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
			GameLevelData currentLevelData = data.brainData[i].levels[data.brainData[i].levelSequence[currentlyPlaying]];
			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && (!currentLevelData.data.isPuzzle || !currentLevelData.complete)){
				continue;
			}
			
			if(currentLevelData.data.name != GameManager.empty){
				pickRobots.Add((CameraPositions)i);
			}
		}
		
		// The integer Random.Range excludes its maximum, so every candidate, and only candidates,
		// can be chosen.
		CameraPositions robot = pickRobots[UnityEngine.Random.Range(0, pickRobots.Count)];
		
		if(robot == CameraPositions.wholeband){
			StudioCamera.transform.localPosition = studioCameraDefaultPosition;

			if(OnSoloBandMember != null)
				OnSoloBandMember(null);
		}
		else{
			robotPosition = robots[(int)robot].robot.ZoomTransform.position;
			
			float interval = MonoBehaviorSingleton<UnitySynthTest>.singleton.timerAudioSource.clip.length;
			
			if(OnSoloBandMember != null)
				OnSoloBandMember(robots[(int)robot].robot.gameObject);
			
			// Picks one of the four move types with equal odds.
			RobotCameraAnimations animation = (RobotCameraAnimations)UnityEngine.Random.Range(0, Enum.GetNames(typeof(RobotCameraAnimations)).Length);
			
			StudioCamera.transform.position = new Vector3(robotPosition.x, Mathf.Clamp(robotPosition.y + UnityEngine.Random.Range(-0.75f, 0), 0, float.MaxValue), robotPosition.z - UnityEngine.Random.Range(1f,4f));
			
			if(animation == RobotCameraAnimations.still){
				return;
			}
			
			Vector3 endPoint = StudioCamera.transform.position;
			
			//exploration
			float panRange = UnityEngine.Random.Range(-1f, 1f);
			float panLeft = robotPosition.x - panRange;
			float panRight = robotPosition.x + panRange;
			
			switch(animation){
			case RobotCameraAnimations.zoom:
				endPoint = new Vector3(endPoint.x, endPoint.y, robotPosition.z - UnityEngine.Random.Range(1f,4f));
				
				break;
			case RobotCameraAnimations.rotate:
				StudioCamera.transform.position = new Vector3(panLeft, StudioCamera.transform.position.y, StudioCamera.transform.position.z);
				StudioCamera.transform.rotation = Quaternion.LookRotation(robotPosition - StudioCamera.transform.position);
				lastStudioCameraTargetRotation = StudioCamera.transform.rotation;
				
				endPoint = new Vector3(panRight, endPoint.y, endPoint.z);
				
				// Update keeps turning the camera toward the robot while the tween slides it
				// sideways.
				lookAtRobot = true;
				
				break;
			case RobotCameraAnimations.pan:
				StudioCamera.transform.position = new Vector3(panLeft, StudioCamera.transform.position.y, StudioCamera.transform.position.z);
				endPoint = new Vector3(panRight, endPoint.y, endPoint.z);
				break;
			}
			
			//animate
			if(StudioCamera.transform.parent != null){
				StudioCamera.transform.DOLocalMove(StudioCamera.transform.parent.InverseTransformPoint(endPoint), interval);
			}
			else{
				StudioCamera.transform.DOMove(endPoint, interval);
			}
		}
	}

	/// <summary>
	/// Hiding the UI in create mode also closes the instrument switch panel.
	/// </summary>
	public void ShowUI(bool val){
		UIParent.SetActive(val);
			
		if(!val && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create){
			MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.CloseWindow();
		}
	}
	
	/// <summary>
	/// Set at the end of LoadAdditiveScenes; Update does nothing before then.
	/// </summary>
	private bool loadedEverything = false;
	public delegate void LevelGeometryLoadedDelegate();
	public event LevelGeometryLoadedDelegate LevelGeometryLoadedEvent;
	public delegate void CreativeUILoadedDelegate();
	public event CreativeUILoadedDelegate CreativeUILoadedEvent;

	/// <summary>
	/// While playing and past the wind-up, it fades the UI (only for a fully completed campaign
	/// song), moves the timeline, fires beat animations and keeps the rotate shot facing its robot.
	/// With the create-mode instrument panel open, only robot animation runs. Input is blocked
	/// while a brain loads or that panel is open.
	/// </summary>
	void Update () {
		
		if(!loadedEverything)
			return;
		
		if(isPlaying && !danceDelay){
			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && MonoBehaviorSingleton<StudioManager>.singleton.data.GetCompletionPercent() == 100){
				FadeUIOutIfPlayerIsInactive();
			}
			AnimateTimeLine();
			AnimateRobots();
			
			if(lookAtRobot){
				//lerp camera angle
				if(lastStudioCameraTargetRotation == Quaternion.identity){
					lastStudioCameraTargetRotation = StudioCamera.transform.rotation;
				}
				
				Quaternion newRotation = Quaternion.LookRotation(robotPosition - StudioCamera.transform.position);
				// The blend factor is above 0.5, so each frame covers more than half of the
				// remaining angle, and faster at low frame rates.
				StudioCamera.transform.rotation = Quaternion.Slerp(StudioCamera.transform.rotation, newRotation, 0.5f + Time.deltaTime);
				lastStudioCameraTargetRotation = newRotation;
			}
		}
		else if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton != null && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen){
			AnimateRobots();
		}
		
		InputScript.StopInput = isLoadingBrain || (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton != null && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen);
		
		// Debug builds only: Return or a five-finger touch marks every level complete.
		if(Debug.isDebugBuild && (Input.GetKeyDown (KeyCode.Return) || Input.touchCount == 5)){
			for(int i = 0; i < data.brainData.Length; i++){
				GameBrainData gbd = data.brainData[i];
				foreach(GameLevelData gld in gbd.levels.Values){
					gld.complete = true;
					gld.unlocked = true;
				}
			}
			
			// Labels are refreshed so the forced completion shows at once.
			songCompletionLabel.UpdateLabel();
			for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
				channelCompletionlabels[i].UpdateLabel(false);
			}
		}
	}
	
	/// <summary>
	/// Fraction of the whole song played: elapsed DSP seconds times the sample rate, divided by
	/// samples per loop times the loop count. For example, 10 s at 44100 Hz over 8 loops of 88200
	/// samples gives 441000 / 705600 = 0.625.
	/// </summary>
	void AnimateTimeLine(){
		float currentDspTime = (float)((AudioSettings.dspTime - startTimeValue) * MonoBehaviorSingleton<UnitySynthTest>.singleton.actualSampleRate);
		float percentage = currentDspTime / (MonoBehaviorSingleton<UnitySynthTest>.singleton.timerAudioSource.clip.samples * songLength);
	
		timeLine.UpdateTimeLine(percentage);
	}

	#region measureBeat
	/// <summary>
	/// Beat index, 0 to 15, that AnimateRobots fires next; InitRobotAnimation resets it and it
	/// wraps at 16.
	/// </summary>
	public int upcomingBeat;
	/// <summary>
	/// Sample length of the sequence and how it splits into 16 beats, all set by
	/// InitRobotAnimation.
	/// </summary>
	public float endTimeSample;
	public float samplesPerBeat;
	public float secondsPerBeat;
	#endregion
	
	/// <summary>
	/// Tempo above which GetAnimationOffsetSeconds shortens the wind-up times in proportion.
	/// </summary>
	public const int ROBOT_ANIMATION_BPM = 90;
	public const int ROBOT_ANIMATION_WINDUP_FRAMES= 8;		//8 16th notes / half-bar
	public const int ROBOT_ANIMATION_DANCE_WINDUP_FRAMES = 16;   //16 16th notes / 1 bar
	public const int ROBOT_ANIMATION_DANCE_LENGTH_FRAMES = 32;   //32 16th notes / 2 bars / 1 loop
	/// <summary>
	/// Frame rate used to turn the frame counts above into seconds.
	/// </summary>
	public const int ROBOT_ANIMATION_FRAMERATE = 24;
	
	/// <summary>
	/// Fires each beat's notes ahead of the audio by the 8-frame wind-up so motions land on the
	/// sound. With 22050 samples per beat and a 0.25 s offset (11025 samples), beat 3 fires in
	/// samples 55125 to 77175. Beat 0 fires at sample 0, or once the timer passes the sequence end
	/// minus the offset. It then moves upcomingBeat forward, wrapping at 16.
	/// </summary>
	void AnimateRobots(){
		float currentTimeSample = MonoBehaviorSingleton<UnitySynthTest>.singleton.timerAudioSource.timeSamples;
		
		float animationOffsetSeconds = GetAnimationOffsetSeconds(ROBOT_ANIMATION_WINDUP_FRAMES);
		float animationOffset = -1*animationOffsetSeconds*44100f;

		float targetTime = (samplesPerBeat * upcomingBeat) + animationOffset;
		float endTime = (samplesPerBeat * (upcomingBeat+1)) + animationOffset;
		
		float currentEndTime = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiSequencer.EndSampleTime + animationOffset;
		
		bool condition1 = upcomingBeat == 0 && (currentTimeSample == 0 || currentTimeSample >= currentEndTime);
		bool condition2 = upcomingBeat > 0 && currentTimeSample >= targetTime && currentTimeSample < endTime;
		
		if(condition1 || condition2){
			// LoadNext has already moved currentlyPlaying forward, so the loop being heard is one
			// earlier. The exception is the early beat-0 trigger near the sequence end, which
			// belongs to the upcoming loop.
			int currentLoop = currentlyPlaying-1;
			if(condition1 && currentTimeSample >= currentEndTime){
				currentLoop = currentlyPlaying;
			}
			
			// At sample 0 this is the first loop. Otherwise it wraps to the last loop, counted
			// from channel 0's levels.
			if(currentLoop == -1){
				if(currentTimeSample == 0){
					currentLoop = 0;
				}
				else{
					currentLoop = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count-1;
				}
			}
			
			bool songCompleteOverride = false;
			
			if(data.complete)
				songCompleteOverride = true;
			
			// Uses the same last-to-first rule as LoadNext: once one channel qualifies, every
			// lower-indexed channel dances as well.
			for(int i = UnitySynthTest.INSTRUMENTS - 1; i >= 0; i--){
				if(!robots[i].unlocked)
					continue;
				
				bool playLevel = true;
				
				if(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName == GameManager.empty)
					playLevel = false;
				
				LevelData levelData = null;
				
				// With the create-mode instrument panel open, only the panel's channel animates,
				// using the panel's level.
				if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create && MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen){
					if(MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.Channel != i || MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.gld == null)
						playLevel = false;
					
					if(MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.gld != null)
						levelData = MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.gld.data;
				}
				else{
					GameLevelData gld = data.brainData[i].levels[data.brainData[i].levelSequence[currentLoop]];
					levelData = gld.data;
					
					if(!songCompleteOverride && IsPuzzleCompleteAndWithinBounds(i, currentLoop, gld) ){
						songCompleteOverride = true;
					}
					
					if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create && MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.expo && !songCompleteOverride){
						playLevel = false;
					}
				}
				
				if(!playLevel){
					if(robots[i].robotAnimator != null){
						robots[i].robotAnimator.StopAnimating();
					}
					continue;
				}
			
				if(robots[i].robotAnimator != null){
					robots[i].robotAnimator.KeepDancing();
					
					// Reads the first 8 steps of this beat from the level. A step value of 0 means
					// no note; a value of 16 plays two notes, one at half the wind-up and one half
					// a beat later. Any other value plays one note at once.
					for(int j = 0; j < ROBOT_ANIMATION_WINDUP_FRAMES; j++){
						int noteVal = j + levelData.GetStepModifier(upcomingBeat, j);
						int point = levelData.GetGoalData(upcomingBeat, j);
						int octave = levelData.GetOctaveModifier(upcomingBeat, j);
						
						if(point != 0){
							if(point == ROBOT_ANIMATION_DANCE_WINDUP_FRAMES){
								//animate
								float windup = 0.5f*animationOffsetSeconds;
								
								StartCoroutine(AnimateSixteenth(robots[i].robotAnimator, windup, noteVal, octave));
								
								float sixteenth = 0.5f*secondsPerBeat;
								
								float wait = sixteenth+windup;
								
								StartCoroutine(AnimateSixteenth(robots[i].robotAnimator, wait, noteVal, octave));
								
							}else{
								robots[i].robotAnimator.PlayNote(noteVal, point, octave);
							}
						}
					}
				}
			}
			
			upcomingBeat++;
			if(upcomingBeat == ROBOT_ANIMATION_DANCE_WINDUP_FRAMES){
				upcomingBeat = 0;
			}
		}
	}
	
	/// <summary>
	/// Plays one delayed note, but only if playback is still on when the wait ends.
	/// </summary>
	IEnumerator AnimateSixteenth(RobotAnimator robotAnimator, float wait, int noteVal, int octaveModifier){
		yield return new WaitForSeconds(wait);
		if(isPlaying){
			robotAnimator.PlayNote(noteVal, ROBOT_ANIMATION_DANCE_WINDUP_FRAMES, octaveModifier);
		}
	}

	/// <summary>
	/// Enables band bounds and starts the overlap checks from a pass count of zero.
	/// </summary>
	public void StartCheckRobotBounds(){
		recurseCount = 0;
		MonoBehaviorSingleton<BandBounds>.singleton.SetEnabled(true);
		StartCoroutine(CheckRobotBounds());
	}

	public void StopCheckRobotBounds(){
		// Stops every coroutine on this component, not only the bounds check.
		StopAllCoroutines();
	}

	/// <summary>
	/// One check pass per frame. While any slot still collides, another pass starts next frame, up
	/// to 200 passes; after that the chain stops without saving. Once no slot collides, each filled
	/// slot's x/z position and y rotation are saved by its robotIndex. In create mode the channels
	/// are then reordered to match.
	/// </summary>
	IEnumerator CheckRobotBounds(){
		recurseCount++;
		bool recurse = false;

		for(int i = 0; i < robots.Length; i++){
			RobotSlot slot = robots[i];
			slot.CheckBounds(true);
			if(slot.isColliding){
				recurse = true;
			}
		}

		yield return null;
		if(recurse && recurseCount < 200)
		{
			StartCoroutine(CheckRobotBounds());
		}

		if(!recurse){
			if(!rearrangeMode)
				MonoBehaviorSingleton<BandBounds>.singleton.SetEnabled(false);

			for(int i = 0; i < robots.Length; i++){
				RobotSlot slot = robots[i];
				if(!slot.emptySlot){
					MonoBehaviorSingleton<GameManager>.singleton.currentGameData.robotPositions[slot.robotIndex] = new Vector2(slot.gameObject.transform.localPosition.x, slot.gameObject.transform.localPosition.z);
					MonoBehaviorSingleton<GameManager>.singleton.currentGameData.robotRotations[slot.robotIndex] = slot.robotModel.transform.eulerAngles.y;
				}
			}

			if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create){
				ReorderChannels();
				MonoBehaviorSingleton<Rack>.singleton.SetNewSoundboardOrder();
			}
		}
	}

	/// <summary>
	/// Renumbers channels so the leftmost robot by world x becomes channel 0. It first copies each
	/// channel and brain entry into temporary objects by its old robotIndex, because writing back
	/// in place would overwrite entries not yet read. Loop channel numbers are remapped while
	/// robotIndex still holds the old numbers, and the synth caches are cleared afterwards.
	/// </summary>
	void ReorderChannels(){
		List<RobotSlot> preProcessSlots = new List<RobotSlot>(UnitySynthTest.INSTRUMENTS);
		preProcessSlots.AddRange(MonoBehaviorSingleton<StudioManager>.singleton.robots);

		List<RobotSlot> postProcessSlots = new List<RobotSlot>(UnitySynthTest.INSTRUMENTS);

		//sort slots from left to right
		for(int a = 0; a < UnitySynthTest.INSTRUMENTS; a++){
			// Selection sort: each pass moves the leftmost remaining slot into the output list.
			RobotSlot leftMost = preProcessSlots[0];

			if(preProcessSlots.Count > 1){
				for(int b = 1; b < preProcessSlots.Count; b++){
					if(preProcessSlots[b].transform.position.x < leftMost.transform.position.x){
						leftMost = preProcessSlots[b];
					}
				}
			}

			postProcessSlots.Add(leftMost);
			preProcessSlots.Remove(leftMost);
		}

		//shuffle all the game data
		SongData newSongData = new SongData();
		GameSongData newGameData = new GameSongData();

		for(int c = 0; c < UnitySynthTest.INSTRUMENTS; c++){
			newSongData.channels[c] = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[postProcessSlots[c].robotIndex];
			newGameData.brainData[c] = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[postProcessSlots[c].robotIndex];
		}

		//update loop info
		foreach(string key in MonoBehaviorSingleton<GameManager>.singleton.songData.loops.Keys){
			if(key != GameManager.empty){
				int oldChannel = MonoBehaviorSingleton<GameManager>.singleton.songData.loops[key].channel;

				for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
					if(oldChannel == postProcessSlots[i].robotIndex){
						MonoBehaviorSingleton<GameManager>.singleton.songData.loops[key].channel = i;
						break;
					}
				}
			}
		}

		//store tho reordered data
		for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++){
			MonoBehaviorSingleton<GameManager>.singleton.songData.robotPositions[i] = new Vector2(postProcessSlots[i].gameObject.transform.localPosition.x, postProcessSlots[i].gameObject.transform.localPosition.z);
			MonoBehaviorSingleton<GameManager>.singleton.songData.robotRotations[i] = postProcessSlots[i].robotModel == null ? 0 : postProcessSlots[i].robotModel.transform.eulerAngles.y;
			MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i] = newSongData.channels[i];
			MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i] = newGameData.brainData[i];
			MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].channel = i;

			//we need to update the level postition channel numbers while we are at here
			foreach(string key in MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].levels.Keys){
				if(key != GameManager.empty){
					MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].levels[key].channel = i;
				}
			}

			// Done last, because the loop remapping above compares against the old robotIndex
			// values.
			postProcessSlots[i].robotIndex = i;
		}

		MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear();
		MonoBehaviorSingleton<UnitySynthTest>.singleton.ClearAllChannels();
	}

	/// <summary>
	/// Any mouse move or touch resets the timer and shows the UI. After that, alpha falls linearly
	/// over timeoutLength: with 4 s it is 0.75 after 1 s, and after 4 s the UI and cursor are
	/// hidden.
	/// </summary>
	private void FadeUIOutIfPlayerIsInactive()
	{
		if (Input.mousePosition != lastMousePos || Input.touchCount > 0) {
			inputTime = Time.time;     
			TurnUIOn();
		}
		if (Time.time - inputTime > timeoutLength) {
			TurnUIOff();
		}
		else
		{
			canvasGroup.alpha = 1f - ((Time.time - inputTime)/timeoutLength);
		}
		
		// Stored every frame, so only movement since the last frame counts as activity.
		lastMousePos = Input.mousePosition;
	}
	
	/// <summary>
	/// Hides the cursor together with the UI.
	/// </summary>
	private void TurnUIOff()
	{
		Cursor.visible = false;
		canvasGroup.alpha = 0;
	}
	
	/// <summary>
	/// Shows the cursor and UI again at full opacity.
	/// </summary>
	private void TurnUIOn()
	{
		Cursor.visible = true;
		canvasGroup.alpha = 1;
	}
}
