/*
 * Runs one puzzle attempt. It loads a level into the grid, chip tray and audio, lowers a
 * budget-based score as chips are placed, and reacts when the grid reports the puzzle solved.
 * LoadPuzzle subscribes ChipUsed, OnPuzzleComplete and LoadNext to static Grid and MidiSequencer
 * events, and later paths remove them, so every reload has to pair a removal with a new
 * subscription. After the camera zoom, FinishedZoom chooses between the tutorial, the edit UI and
 * the play UI. Completion updates saved progress, money, achievements and analytics, and LoadNext
 * counts loops so LoadBrain can decide whether to keep the clip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using CSharpSynth.Sequencer;
using DG.Tweening;

/// <summary>
/// As a MonoBehaviorSingleton it is reached through
/// MonoBehaviorSingleton&lt;PuzzleManager&gt;.singleton, which ShowTutorialWindow also uses on
/// itself.
/// </summary>
public class PuzzleManager : MonoBehaviorSingleton<PuzzleManager> {

	/// <summary>
	/// Replaced in LoadPuzzle and reused by ReloadPuzzle, LoadNext, BackToEdit and LoadBrain, so a
	/// level must have been loaded before those run.
	/// </summary>
	public GameLevelData loadedLevel;

	public GameObject winUI, winUIButtons;
	public WinPanelUI winUIScript;
	public GameObject loseUI;
	public GameObject playPanel;
	public GameObject timer;
	public GameObject scoreUI;
	public GameObject editPanel;

	public CanvasGroup tutorialCanvasGroup;
	public CanvasGroup editCanvasGroup;
	public CanvasGroup playCanvasGroup;

	public TutorialWindow tutorialWindow;

	public Text timerLabel;			//optional, placed after a level is complete to record amount of time it took the player
	public Text scoreLabel;			//internal score label
	public Camera cam;

	[NonSerialized]
	private int chipsUsed;
	/// <summary>
	/// Starts at the level budget and drops with each placed chip. On a win it is compared with
	/// loadedLevel.score, the previous best, to decide the money and best-score updates.
	/// </summary>
	[NonSerialized]
	public int score;
	
	/// <summary>
	/// Loops played since completion. LoadBrain caches the clip only when this is above zero,
	/// meaning at least one full loop was heard after solving.
	/// </summary>
	private int loopsAfterComplete;
	/// <summary>
	/// Incremented by every LoadNext and not reset in LoadPuzzle, so it keeps counting across
	/// attempts.
	/// </summary>
	public int loopCount;
	
	[NonSerialized]
	private bool _complete;
	/// <summary>
	/// Read-only view of _complete, which OnPuzzleComplete sets to true and LoadPuzzle sets back to
	/// false.
	/// </summary>
	public bool complete{
		get{
			return _complete;
		}
	}

	/// <summary>
	/// Holds Time.time at load. DisplayTime shows whole seconds since then; for example, 12.8 s is
	/// shown as "12".
	/// </summary>
	private float currTime;
	/// <summary>
	/// Set by BackToEdit and cleared in OnDisable. When it is true and editPanel exists,
	/// FinishedZoom opens the edit panel instead of the play UI.
	/// </summary>
	[NonSerialized]
	public bool loopEditMode;

	/// <summary>
	/// Static cost table filled in Awake and indexed directly by ChipUsed, so a chip type with no
	/// entry makes the Dictionary indexer throw KeyNotFoundException.
	/// </summary>
	public static Dictionary<ChipTypes, int> chipValues;

	/// <summary>
	/// Uses realtimeSinceStartup, so the playTime values sent to analytics ignore Time.timeScale.
	/// </summary>
	public float startTime;

	/// <summary>
	/// A fresh GUID per LoadPuzzle, which lets the load, restart and complete analytics events of
	/// one attempt be matched up.
	/// </summary>
	public string attemptID;

	public Animation coinAnim;


	/// <summary>
	/// Start and end points of ZoomInMainCam. Only z differs, so the camera moves straight along
	/// its depth axis.
	/// </summary>
	private Vector3 camZoomedInPostion = new Vector3(0f, -0.9140759f, -1.779046f);
	private Vector3 camZoomedOutPosition = new Vector3(0f, -0.9140759f, -20.779045f);

	private void Awake(){

		// Falls back to the main camera so that ZoomInMainCam always has a transform to tween.
		if (cam == null) {
			cam = Camera.main;
		}

		// take the child time GameObject and find its Text component
		if (timer != null) {
			timerLabel = timer.transform.FindChild ("Label").GetComponent<Text> ();
		}

		if (scoreUI != null) {
			scoreLabel = scoreUI.GetComponent<Text> ();
		}

		// A new dictionary is built on every Awake, so a second Awake does not throw on a
		// duplicate Add. For example, placing an R chip lowers the score by 20.
		chipValues = new Dictionary<ChipTypes, int> ();
		chipValues.Add (ChipTypes.S, 50);
		chipValues.Add (ChipTypes.R, 20);
		chipValues.Add (ChipTypes.I, 10);
		chipValues.Add (ChipTypes.X, 30);
		chipValues.Add (ChipTypes.D, 10);
		chipValues.Add (ChipTypes.E, 10);
		chipValues.Add (ChipTypes.Q, 10);
		chipValues.Add (ChipTypes.H, 10);
		chipValues.Add (ChipTypes.W, 10);

		//this can fix an editor problem in my dev scene
		tutorialCanvasGroup.gameObject.SetActive(true);
	}

	// Use this for initialization
	private void Start () {
		// Hides the result and edit panels so the scene starts in play state. winUIButtons and
		// editPanel are optional and null-checked.
		Cursor.visible = true;
		winUI.SetActive (false);
		if(winUIButtons != null){winUIButtons.SetActive(false);}
		loseUI.SetActive (false);
		if (editPanel != null) {
			editPanel.SetActive (false);	
		}
	}

	public void ReloadPuzzle(){
		MonoBehaviorSingleton<UnitySynthTest>.singleton.DeleteCurrentClip (loadedLevel.channel);

		tutorialWindow.CloseImmediate();

		// The handlers are removed before LoadPuzzle adds them again. Without this, Grid would
		// call ChipUsed twice per chip and the score would drop twice as fast.
		Grid.UsedChip -= ChipUsed;
		Grid.PuzzleComplete -= OnPuzzleComplete;
		MidiSequencer.SequencerLoadNext -= LoadNext;

		LoadPuzzle (this.loadedLevel);
		winUI.SetActive (false);		
		if(winUIButtons != null){winUIButtons.SetActive(false);}
		loseUI.SetActive(false);
		MonoBehaviorSingleton<ChipDescriptionLabel>.singleton.Clear();

		LogSABLEEvent ("retry");
		string eventName = "PuzzleRestart";
		Dictionary<string, object> puzzleRestartData = new Dictionary<string, object>();
		puzzleRestartData.Add("songName" , MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName);
		puzzleRestartData.Add("levelName" , loadedLevel.data.name);
		puzzleRestartData.Add("attemptID" , attemptID);
		puzzleRestartData.Add("playTime" , Time.realtimeSinceStartup - startTime);
		UnityEngine.Analytics.Analytics.CustomEvent(eventName, puzzleRestartData);

	}

	public void LoadPuzzle(GameLevelData ld){

		// Drops any cached clip for this level before PlayLoop starts the loop on its channel.
		MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.RemoveClipFromCache (ld.channel, ld.name);

		MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop (ld.channel,ld.levelIndex, ld, 1f, false, false);
		_complete = false;
		loopsAfterComplete = 0;

		startTime = Time.realtimeSinceStartup;
		attemptID = Guid.NewGuid().ToString();
		string eventName = "PuzzleLoad";
		Dictionary<string, object> puzzleLoadData = new Dictionary<string, object>();
		puzzleLoadData.Add("songName" , MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName);
		puzzleLoadData.Add("levelName" , ld.data.name);
		puzzleLoadData.Add("attemptID", attemptID);
		UnityEngine.Analytics.Analytics.CustomEvent(eventName, puzzleLoadData);

		// Assigned only after the analytics event, which reads from ld. The tray and grid calls
		// below read from loadedLevel, so this must come before them.
		loadedLevel = ld;

		MonoBehaviorSingleton<ChipSpawner>.singleton.ChangeChipSignalTypeInTray_toCircle();
		MonoBehaviorSingleton<ChipSpawner>.singleton.SmartArrangeChips(loadedLevel.data);
		MonoBehaviorSingleton<Grid>.singleton.LoadLevel (loadedLevel.data);

		Color c = MonoBehaviorSingleton<GameManager>.singleton.brainGD.color;
		// Hides the play UI and result panels during the zoom. FinishedZoom shows the play UI
		// again afterwards.
		ShowPlayUI (false);

		Grid.UsedChip += ChipUsed;
		Grid.PuzzleComplete += OnPuzzleComplete;
		// Removing before adding leaves exactly one LoadNext subscription, even if an earlier path
		// left one in place.
		MidiSequencer.SequencerLoadNext -= LoadNext;
		MidiSequencer.SequencerLoadNext += LoadNext;

		// Resets the score to the budget. For example, a budget of 250 followed by two R chips
		// gives 250 − 20 − 20 = 210.
		scoreLabel.text = (score = ld.data.budget).ToString();
		currTime = Time.time;
		MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio (false);

		// The flag is set before AnimateCubes starts. FinishedZoom is what brings the UI back once
		// that animation ends.
		MonoBehaviorSingleton<WelrorioCubes>.singleton.zoomingIn = true;
		MonoBehaviorSingleton<WelrorioCubes>.singleton.AnimateCubes (c);
		ZoomInMainCam ();

		scoreUI.SetActive(!MonoBehaviorSingleton<GameManager>.singleton.tutorialMode);

		// && binds tighter than ||, so the seen-tutorial check applies only in create mode, while
		// tutorial mode blocks input on its own. Input is not re-enabled here.
		if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode || 
			MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create 
            && !((CreativeGameData)MonoBehaviorSingleton<GameManager>.singleton.creativeGameData).seenLoopEditorTutorial) {
			InputScript.StopInput = true;
		} 
	}

	public void ZoomInMainCam(){
		// Killing tweens on the transform first stops an unfinished zoom from fighting the snap
		// back and the new 0.75 s move.
		DOTween.Kill (cam.transform);
		cam.transform.position = camZoomedOutPosition;
		cam.transform.DOMove (camZoomedInPostion, 0.75f);
	}

	/// <summary>
	/// called only from Cubes after zooming and animation is finished, separated from LoadLevel so that 
	/// we don't have to store what level to load when we load during the reset testing phase
	/// </summary>
	public void FinishedZoom(){
		//if in creative mode, and haven't seen the tutorial yet, show it and don't reset the seenTutorial
		bool showingTutorial = false;
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) {
            CreativeGameData cgmd = ((CreativeGameData)MonoBehaviorSingleton<GameManager>.singleton.creativeGameData);
			// The flag is set as soon as the tutorial is chosen, so create mode shows it only once
			// even if FinishedZoom runs again.
			if (!cgmd.seenLoopEditorTutorial) {
				showingTutorial = true;
				cgmd.seenLoopEditorTutorial = true;
			}
		} else if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode) { 
			// In campaign mode, only the two song and level pairs below also open the tutorial.
			showingTutorial = true;
        } else if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign 
            && MonoBehaviorSingleton<GameManager>.singleton.currentSongName == "002 Secret Tunnels" 
            && MonoBehaviorSingleton<GameManager>.singleton.puzzleBD.levelIndex == 2) {
            showingTutorial = true;
        } else if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign 
            && MonoBehaviorSingleton<GameManager>.singleton.currentSongName == "004 Drop It"  
            && MonoBehaviorSingleton<GameManager>.singleton.puzzleBD.levelIndex == 0) {
            showingTutorial = true;
        }

        if (showingTutorial) {
			StartCoroutine (ShowTutorialWindow ());									
		}

        // Without editPanel, edit mode falls through to the play UI.
        if (loopEditMode == true && editPanel != null) {
			editPanel.SetActive(true);
			MonoBehaviorSingleton<LoopEditorManager>.singleton.UICheckIfEmpty();
			FadeInCanvasGroup(editCanvasGroup, 2f);
        }else{
            ShowPlayUI (true);
			FadeInCanvasGroup(playCanvasGroup, 2f);
		}
	}

	private IEnumerator ShowTutorialWindow(){
		// Only the first level of channel 0 in tutorial mode blocks input for one second before
		// the window fades in. Every other case opens at once. This is also the only place that
		// sets StopInput back to false.
		if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode && 
            MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel.channel == 0 &&
		    MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel.levelIndex == 0)
        {
            InputScript.StopInput = true;
            yield return new WaitForSeconds (1f);
			InputScript.StopInput = false;				
		}

        FadeInCanvasGroup(tutorialCanvasGroup, 0.25f);
        tutorialWindow.OpenOnFirstPage ();
	}

	/// <summary>
	/// With no delay, the group gets a plain fade. With a delay, the fade goes into a stored
	/// sequence so a later call for the same group can stop it. For example, ShowWinUI passes 4:
	/// the buttons stay transparent for 4 s, then fade in over 1 s.
	/// </summary>
	public void FadeInCanvasGroup(CanvasGroup group, float lengthInSeconds, float delay = 0f){

		DOTween.Kill (group);
		if (group == sequenceGroup) {
			// Kill(true) completes the old sequence, leaving alpha at 1, so the reset to 0 on the
			// next line must come after it.
			mySequence.Kill (true);
		}
		group.alpha = 0f;
		if (delay == 0f) {
			group.DOFade (1, lengthInSeconds);
			return;
		}
		sequenceGroup = group;
		mySequence = DOTween.Sequence ();

		mySequence.PrependInterval (delay);
		mySequence.Append (group.DOFade (1, lengthInSeconds));
	}

	/// <summary>
	/// Track only the most recent delayed fade. A delayed fade on another group replaces the
	/// reference, and the earlier sequence is then no longer killed through it.
	/// </summary>
	private Sequence mySequence;
	private CanvasGroup sequenceGroup;

	/// <summary>
	/// Leaves loadedLevel assigned and turns edit mode on, so the next FinishedZoom opens the edit
	/// panel.
	/// </summary>
	public void BackToEdit(){
		if(loadedLevel != null){
			MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.RemoveClipFromCache(loadedLevel.channel, loadedLevel.name);
		}
        
        loopEditMode = true;
        Grid.PuzzleComplete -= OnPuzzleComplete;
        Grid.UsedChip -= ChipUsed; 
        MidiSequencer.SequencerLoadNext -= LoadNext;
        
        scoreUI.SetActive (false);
    }

	private void DisplayTime(){
		if (timerLabel != null) {
			timerLabel.text = ( ( int )(Time.time - currTime) ).ToString();
		}
	}

	public void OnPuzzleComplete() {
   		
		bool firstCompletion = false;
		// Read before the flag is overwritten on the next line. It decides whether the progress,
		// achievement and unlock updates below run.
		if (loadedLevel.complete == false) {
			firstCompletion = true;
		}
		
		loadedLevel.complete = _complete = true;	
        
        if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create) 
        {
            ShowPlayUI (false);
			ShowWinUI ();
			if(firstCompletion){

				//if the loop completed is a new one, update BrainData to reflect that
				if(MonoBehaviorSingleton<GameManager>.singleton.brainSelectedIndex > MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[MonoBehaviorSingleton<GameManager>.singleton.currentBrainIndex].lastCompletedPuzzle){
					MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[MonoBehaviorSingleton<GameManager>.singleton.currentBrainIndex].lastCompletedPuzzle = MonoBehaviorSingleton<GameManager>.singleton.brainSelectedIndex;
				}

				//who wants to be a coin operator
                if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode == false && score >= 200) {
					AchievementManager.CompleteAchievement("threeStars"); 
					if (score > 200) {
						AchievementManager.CompleteAchievement("overachiever");
					}
				}

				// When the whole song is complete, progress jumps to the last index. For example,
				// a song length of 8 gives lastCompletedPuzzle 7.
				if (MonoBehaviorSingleton<GameManager>.singleton.currentGameData.GetCompletionPercent() == 100) {
					
                    StudioManager.playOnLoad = true;
                    switch(MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName){
                        case "001 Holo-Horizon" : AchievementManager.CompleteAchievement ("movingOutOfTheBasement"); break;
                        case "002 Secret Tunnels" : AchievementManager.CompleteAchievement ("goneClubbing"); break;
                        case "003 The 2nd Message" : AchievementManager.CompleteAchievement ("filledTheArena"); break;
                        case "004 Drop It" : AchievementManager.CompleteAchievement ("outOfThisWorld"); break;
                    }

					MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[MonoBehaviorSingleton<GameManager>.singleton.currentBrainIndex].lastCompletedPuzzle 
					= MonoBehaviorSingleton<GameManager>.singleton.currentGameData.GetCreativeModeSongLength(false) -1; 

				}else if (MonoBehaviorSingleton<GameManager>.singleton.brainGD.GetCompletionPercent() == 100) {

                    BrainManager.playOnLoad = true;
                    int puzzleIndexEnd = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[MonoBehaviorSingleton<GameManager>.singleton.currentBrainIndex].endPuzzleIndex;
                    // An endPuzzleIndex of -1 leaves lastCompletedPuzzle unchanged.
                    if (puzzleIndexEnd != -1) {
                        MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[MonoBehaviorSingleton<GameManager>.singleton.currentBrainIndex].lastCompletedPuzzle = puzzleIndexEnd;
                    }
				}else{
					BrainManager.unlockCurrentLoop = true;
					
				}

			}

			// Unlike the block above, these three-star checks run on every campaign completion,
			// not only the first.
			if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && MonoBehaviorSingleton<GameManager>.singleton.currentGameData.GetThreeStarCompletionPerecent() == 100) {

                string songName = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName;
                switch(songName){
                    case "002 Secret Tunnels" : AchievementManager.CompleteAchievement ("goneClubbing100"); break;
                    case "003 The 2nd Message" : AchievementManager.CompleteAchievement ("filledTheArena100"); break;
                    case "004 Drop It" : AchievementManager.CompleteAchievement ("outOfThisWorld100"); break;
                }

				// && short-circuits, so each later song's data is loaded and checked only if the
				// earlier songs pass.
				if (CheckCampaignSongThreeStars100Percent ("002 Secret Tunnels") &&
                   CheckCampaignSongThreeStars100Percent ("003 The 2nd Message") &&
                   CheckCampaignSongThreeStars100Percent ("004 Drop It")) {
					
					AchievementManager.CompleteAchievement ("perfection");
				}
					

                // Reloads the current song's data after the checks above may have loaded other
                // songs.
                MonoBehaviorSingleton<GameManager>.singleton.LoadSongDataOnlyFromResources (songName);
			}
			
		}else{
			ShowWinUI ();
			AchievementManager.CompleteAchievement("gameDesigner");
		}

		if (loseUI.activeSelf) {
			loseUI.SetActive (false);
		}

		MonoBehaviorSingleton<ChipDescriptionLabel>.singleton.Clear ();
		
		// LoadNext stays subscribed, so loops keep playing and loopsAfterComplete keeps counting
		// for LoadBrain, while further grid events no longer change the score.
		Grid.PuzzleComplete -= OnPuzzleComplete;
		Grid.UsedChip -= ChipUsed;

		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) {
			// In create mode the level is reset to an unsolved puzzle with score 0 before
			// OverwriteLoop is called.
			loadedLevel.complete = false;
			loadedLevel.score = 0;
			loadedLevel.data.isPuzzle = true;
			MonoBehaviorSingleton<LoopEditorManager>.singleton.OverwriteLoop();
		}
		
		LogSABLEEvent("completed");
		
		string eventName = "PuzzleComplete";
		Dictionary<string, object> puzzleCompleteData = new Dictionary<string, object>();
		puzzleCompleteData.Add("songName" , MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName);
		puzzleCompleteData.Add("levelName" , loadedLevel.data.name);
		puzzleCompleteData.Add("attemptID" , attemptID);
		puzzleCompleteData.Add("playTime" , Time.realtimeSinceStartup - startTime);
		puzzleCompleteData.Add("Score", score);
		UnityEngine.Analytics.Analytics.CustomEvent(eventName, puzzleCompleteData);

		// The morph sound is scheduled one second after the win.
		StartCoroutine (WaitAndPlayMorphSFX ());
	}

	private bool CheckCampaignSongThreeStars100Percent(string songName){
        // Loads the song's data first so that campaignGameData.songData can be read for it.
        MonoBehaviorSingleton<GameManager>.singleton.LoadSongDataOnlyFromResources (songName);
		GameSongData gsd = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData.songData[songName];
		return (gsd.GetThreeStarCompletionPerecent() == 100);
	}
	
	private void LogSABLEEvent(string answerValue){
		if(MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && 
            MonoBehaviorSingleton<SableHelper>.SingletonExists() &&
			MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable ()) {
			
			// The song number comes from the first three characters of the name; for example, "002
			// Secret Tunnels" gives 2. A name that does not start with digits makes
			// Convert.ToInt32 throw FormatException.
			int currentSongNumber = System.Convert.ToInt32 (MonoBehaviorSingleton<GameManager>.singleton.currentGameData.songName.Substring(0,3));
			// Level numbers are 1-based in the event, so song 2 at index 2 gives "CydedorS2P3".
			int currentLevelNumber = tutorialWindow.CalculateLevelIndex () + 1;

			Utils.GlobalUtils.DebugLog ("logged into SABLE, attempting to add event "+answerValue+" song "+currentSongNumber+" level "+currentLevelNumber);
			Castle.cmManager.AddEvent ("CydedorS"+currentSongNumber+"P"+currentLevelNumber, Castle.cmEvent.EventClass.USER_CHOICE, Castle.cmEvent.EventPriority.HIGH, Castle.cmEvent.EventInstance.BEGIN, string.Empty, answerValue);
		}
	}

	/// <summary>
	/// One cached WaitForSeconds is reused instead of allocating a new one on each completion.
	/// </summary>
	private WaitForSeconds waitForSecond = new WaitForSeconds (1f);
	private IEnumerator WaitAndPlayMorphSFX(){
		yield return waitForSecond;
        // The sound plays only for levels that have goal data which is not preplaced.
        if (loadedLevel.data.HasNonPreplacedGoalData()) {
            MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.ChipMorph);
		}
	}

	/// <summary>
	/// toggle the active states of the scoreUI when showing the win UI
	/// </summary>
	private void ShowPlayUI(bool show){
		
        // In tutorial mode the score label keeps whatever state it has.
        if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode == false) {
			scoreLabel.gameObject.SetActive (show);
		}

		if (playPanel != null) {
			playPanel.SetActive (show);
		}
		// Both result panels are hidden whether show is true or false.
		loseUI.SetActive (false);
		winUI.SetActive (false);
	}

	private void ShowWinUI() {

		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) {
			scoreUI.SetActive (false);
		}

		winUI.SetActive (true);
		
		// The win buttons fade in after 4 s, or after 2 s when the level has no goal data that is
		// not preplaced.
		float delay = 4;
		//if nonePreplaced data is null, a shortened delay
		if (!loadedLevel.data.HasNonPreplacedGoalData()) {
			delay = 2;
		}

		if(winUIButtons != null){
			winUIButtons.SetActive(true);
			FadeInCanvasGroup(winUIButtons.GetComponent<CanvasGroup>(), 1f, delay);
		}

		if(winUIScript != null){

			if(!MonoBehaviorSingleton<GameManager>.singleton.tutorialMode){

				int currMoney = 0;
                if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && !GameManager.playingCreativeSong) {
                    currMoney = ((CampaignGameData)MonoBehaviorSingleton<GameManager>.singleton.campaignGameData).money;
                    // Show is given the old best before it is updated. Money grows by the
                    // improvement only; for example, a best of 150 and a new score of 210 add 60,
                    // and neededImprovement is earned because the old best was above 0.
                    winUIScript.Show (score, loadedLevel.score, currMoney);
					if(score > loadedLevel.score){
							((CampaignGameData)MonoBehaviorSingleton<GameManager>.singleton.campaignGameData).money += (score - loadedLevel.score);
						if(loadedLevel.score > 0){
							AchievementManager.CompleteAchievement ("neededImprovement");
						}
						loadedLevel.score = score;
					}
				}else{


					// Outside the campaign, or when playing a creative song, only the best score
					// is updated and no money is paid.
					winUIScript.Show (score, loadedLevel.score);
					if(score > loadedLevel.score){
						loadedLevel.score = score;
					}
				}
				}else{
				winUIScript.ShowForTutorial();
			}
		}
	}

	private void ChipUsed(ChipTypes type){
		chipsUsed++;
		// The score has no floor, so it can go negative once the placed chips cost more than the
		// budget.
		score -= chipValues [type];

		scoreLabel.text = score.ToString ();

		coinAnim.Play ();
	}

	public void ShowRetryUI(){
		// Hides the chip description while the lose panel is shown.
		loseUI.SetActive (true);
		MonoBehaviorSingleton<ChipDescriptionLabel>.singleton.Clear ();
	}
	
	public void LoadBrain(){
		//is a brain complete yet?
		if (_complete && loopsAfterComplete > 0) {
			MonoBehaviorSingleton<UnitySynthTest>.singleton.AddCurrentClipToCache (loadedLevel.channel, loadedLevel.data.name);
		} else {
			MonoBehaviorSingleton<UnitySynthTest>.singleton.DeleteCurrentClip (loadedLevel.channel);
		}
		
		MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio (true);
        MidiSequencer.SequencerLoadNext -= LoadNext;
		Grid.PuzzleComplete -= OnPuzzleComplete;

        MonoBehaviorSingleton<GameManager>.singleton.LoadBrain (loadedLevel.channel, false);
	}

	/// <summary>
	/// delegate function called when the sequencer has loaded all previously processed midi data events - used to load the next loop from sequence data
	/// handles things like adding completed loops back to the cache so they aren't deleted after being loaded
	/// </summary>
	public void LoadNext() {
        // Queues the same level's loop again each time the sequencer asks for the next one, so it
        // keeps repeating.
        MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop (loadedLevel.channel, loadedLevel.levelIndex, loadedLevel, 1f, false, false);
		//if the data has not yet been filled, or if the level has been changed 
		if (loadedLevel.data.levelDataChanged) {	
			MonoBehaviorSingleton<UnitySynthTest>.singleton.fillingChannel[loadedLevel.channel] = true;
			loadedLevel.data.levelDataChanged = false;
		}

		if (_complete) {
			loopsAfterComplete++;
		}
		
		loopCount++;
	}
	
	private void OnEnable(){
		// Hides leftover result panels whenever the manager is re-enabled.
		winUI.SetActive (false);
		if(winUIButtons != null){winUIButtons.SetActive(false);}
		loseUI.SetActive(false);
        base.OnEnable();
	}

	private void OnDisable(){
        //don't run this while quitting
        if (GlobalUtils.singleton.applicationQuitting == false) { 
            // Clearing edit mode means the next load starts in play mode unless BackToEdit sets it
            // again.
            loopEditMode = false;

            if (winUI != null) {
                winUI.SetActive(false);
            }

            if (winUIButtons != null) {
                winUIButtons.SetActive(false);
            }

            Grid.UsedChip -= ChipUsed;
            MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.ClearSequenceData();
            Grid.PuzzleComplete -= OnPuzzleComplete;
            MidiSequencer.SequencerLoadNext -= LoadNext;
        }
	}

	/// <summary>
	/// Counts ChipExplodes calls in the current frame. The first call starts ResetExplosionCount,
	/// which checks the total at end of frame and resets it. For example, five explosions in one
	/// frame earn chainReaction, but four do not.
	/// </summary>
	private int explosionsPerFrame = 0;

	public void ChipExplodes(){
		if (explosionsPerFrame == 0) {
			StartCoroutine (ResetExplosionCount ());
		}

		explosionsPerFrame++; 

		Utils.GlobalUtils.DebugLog ("chip explosion count: " + explosionsPerFrame);
	}

	IEnumerator ResetExplosionCount(){
		yield return new WaitForEndOfFrame ();
		if (explosionsPerFrame >= 5) {
			AchievementManager.CompleteAchievement ("chainReaction");
		}
		explosionsPerFrame = 0;
	}


}
