/*
 * Runs one channel's "brain" screen. It loads a GameBrainData, works out which loop in its level
 * sequence to show or unlock, renders a thumbnail for every level into one shared atlas, and steps
 * playback loop by loop each time the MIDI sequencer raises SequencerLoadNext. LoadBrain must run
 * first: it sets data, subscribes LoadNext, creates the still background texture and computes
 * firstNotCompletedLoop, which later calls read. currentlyPlaying is the shared playback cursor:
 * StopAudio seeds it from BrainSeq's selection, LoadNext advances it and
 * SongLoopedSetCurrentlyPlayingToStart wraps it. Opening the effects parameter window pauses
 * sequence advancing and lowers both camera rigs, and hiding it moves them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;
using System.Linq;
using CSharpSynth.Sequencer;
using DG.Tweening;

public class BrainManager : MonoBehaviorSingleton <BrainManager>
{

	public Camera brainBGCamera;
	public RenderTexture bgCubesRenderTexture;
	public Texture2D stillbgCubesTexture;

	/// <summary>
	/// Index into GameManager's songData.channels; LoadBrain overwrites it with
	/// GameManager.currentBrainIndex.
	/// </summary>
	public int brainIndex = 0;

	public GameBrainData data;

	/// <summary>
	/// Position in data.levelSequence (not a level key) that the next LoadNext call plays.
	/// </summary>
	int currentlyPlaying = 0;
	/// <summary>
	/// Sequence position set by FindFirstNotCompletedLoop; LoadBrain treats a value equal to
	/// levelSequence.Count as every loop being finished.
	/// </summary>
	int firstNotCompletedLoop;

	/// <summary>
	/// Per-level thumbnails keyed by level name, only filled when PackLevelDataTextures repacks the
	/// atlas.
	/// </summary>
	public Dictionary <string, Texture2D> loopTextures;

	public Texture2D loopTextureAtlas;
	/// <summary>
	/// UV rectangles returned by Texture2D.PackTextures, keyed by the same level names as
	/// loopTextures.
	/// </summary>
	public Dictionary <string, Rect> loopTextureAtlasPositions;

	public GameObject effectParamWindowGO;
	public BrainEffectsParamWindow brainEffectsParamWindow;

	public GameObject playSongButton;

	bool _stopped = true;
	public bool stopped {
		get {
			return _stopped;
		}
	}

	public bool playAllLoops = true;

	/// <summary>
	/// Static so it survives a scene load; Start consumes it once and clears it.
	/// </summary>
	public static bool playOnLoad = false;

	/// <summary>
	/// Static one-shot flag; LoadBrain clears it and runs UnlockAnimation instead of scrolling
	/// straight to the loop.
	/// </summary>
	public static bool unlockCurrentLoop = false;

	public Transform foregroundCamerasParentTransform;
	Vector3 foregroundCamsDefaultPosition;

	/// <summary>
	/// World units both camera rigs drop in y while the effects window is open.
	/// </summary>
	float effectWindowCameraMoveAmount = 4f;

	Transform brainBGCamTransform;
	Vector3 brainBGCamDefaultPos;

	/// <summary>
	/// Yield instructions are cached so each coroutine step reuses one instance instead of
	/// allocating a new one.
	/// </summary>
	WaitForSeconds waitAndShow = new WaitForSeconds (3f);
	WaitForSeconds wait = new WaitForSeconds (.5f);

	/// <summary>
	/// Resolves the window component only once, then hides the window.
	/// </summary>
	void OnEnable () {
		base.OnEnable ();
		if (effectParamWindowGO != null && brainEffectsParamWindow == null) {
			brainEffectsParamWindow = effectParamWindowGO.GetComponent<BrainEffectsParamWindow> ();
			HideEffectsParamWindow ();
		}
	}

	void Start () {
		// Default positions are captured before HideEffectsParamWindow runs, because it compares
		// the rigs against them.
		foregroundCamsDefaultPosition = foregroundCamerasParentTransform.position;

		brainBGCamTransform = brainBGCamera.transform;
		brainBGCamDefaultPos = brainBGCamTransform.position;

		HideEffectsParamWindow ();

		// Auto-play path: scroll to the channel's start puzzle, or the first puzzle loop when none
		// is set, press play, then maybe bring up the hand scene.
		if (playOnLoad) {
			playOnLoad = false;
			
			int songChannelStartPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].startPuzzleIndex;

			if (songChannelStartPuzzleIndex != -1) {
			 	BrainSeq.singleton.ScrollTo (songChannelStartPuzzleIndex);
			} else {
				BrainSeq.singleton.ScrollTo (FindFirstPuzzleLoop ());
			}

			BrainPlaySong.singleton.Clicked ();
			StartCoroutine (waitAndShowRobotHand());
		}

		if (uiRoot == null) {
			uiRoot = GameObject.Find ("Canvas 2D");
		}

		StartCoroutine (AnimateBrainLoopCubes ());
	}

	/// <summary>
	/// Renders the cubes into the render texture, waits for the end of the frame so that rendering
	/// has finished, then copies it into stillbgCubesTexture. That texture is created in LoadBrain,
	/// so LoadBrain must have run by then.
	/// </summary>
	IEnumerator AnimateBrainLoopCubes () {
		WelrorioCubes.singleton.AnimateCubes (Color.white, bgCubesRenderTexture);
		yield return new WaitForEndOfFrame ();
		// ReadPixels reads from whichever RenderTexture is active, so it is set just before the
		// copy.
		RenderTexture.active = bgCubesRenderTexture;
		stillbgCubesTexture.ReadPixels (new Rect(0, 0, stillbgCubesTexture.width, stillbgCubesTexture.height), 0, 0);
		stillbgCubesTexture.Apply ();
	}

	/// <summary>
	/// Releases the active render texture and destroys the Texture2D that LoadBrain allocated.
	/// </summary>
	void OnDestroy () {
		RenderTexture.active = null;
		bgCubesRenderTexture = null;
		Destroy (stillbgCubesTexture);
		stillbgCubesTexture = null;

		base.OnDestroy ();
	}

	IEnumerator waitAndShowRobotHand () {
		yield return waitAndShow;
		// The hand scene is added on top only if the player is still in the Puzzle scene and no
		// loading screen is showing after the 3-second wait.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex == (int)Scenes.Puzzle && !GameManager.singleton.loadingScreen.activeInHierarchy) {
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ((int)Scenes.hand, UnityEngine.SceneManagement.LoadSceneMode.Additive);
		}
	}

	/// <summary>
	/// Maps BrainSeq's selected position through levelSequence to a level key, then looks it up in
	/// data.levels; returns null once the selection is past the end of the sequence.
	/// </summary>
	public GameLevelData GetCurrentGameLevelData () {
		if (BrainSeq.singleton.selectedIndex < data.levelSequence.Count) {
			return data.levels [data.levelSequence [BrainSeq.singleton.selectedIndex]];
		} else {
			return null;
		}
	}

	public LevelData GetCurrentLevelData () {
		if (BrainSeq.singleton.selectedIndex < data.levelSequence.Count) {
			return GetCurrentGameLevelData ().data;
		} else {
			return null;
		}
	}

	void OnDisable () {
		StopAllCoroutines ();

		// SequencerLoadNext is a static event that keeps its delegates, so LoadNext is
		// unsubscribed here; this is skipped while the application quits.
		if (!GlobalUtils.singleton.applicationQuitting) {
			MidiSequencer.SequencerLoadNext -= LoadNext;
		}
	}

	/// <summary>
	/// Order matters: channel and instrument first, then the sequencer subscription, clearing
	/// audio, the atlas, the still texture, FindFirstNotCompletedLoop and BrainSeq.Load. The scroll
	/// and the item clicks come last, because they need both the computed loop and the loaded
	/// items.
	/// </summary>
	public void LoadBrain (GameBrainData gbd, bool rePackTextureAtlas = false, Scenes levelCameFrom = Scenes.Puzzle) {
		brainIndex = GameManager.singleton.currentBrainIndex;
		data = gbd;

		UnitySynthTest.singleton.SetMidiFileProgram (brainIndex, gbd.instrumentName);

		MidiSequencer.SequencerLoadNext += LoadNext;

		UnitySynthTest.singleton.StopAudio (true);
		UnitySynthTest.singleton.ClearAllChannels ();
	

		completionLabel.channel = brainIndex;
		completionLabel.UpdateLabel (false);

		// The atlas is cached on data, so reloading the same brain reuses it unless a repack is
		// forced or none exists yet.
		if (data.brainLoopTextures == null || rePackTextureAtlas) {
			PackLevelDataTextures ();
		} else {
			loopTextureAtlas = data.brainLoopTextures;
			loopTextureAtlasPositions = data.brainLoopTexturesRects;
		}

		stillbgCubesTexture = new Texture2D (bgCubesRenderTexture.width, bgCubesRenderTexture.height, TextureFormat.RGB24, false);

		FindFirstNotCompletedLoop ();

		BrainSeq.singleton.Load ();

		// Everything is done: show the channel's end puzzle, or the last loop when no end index is
		// set.
		if (firstNotCompletedLoop == data.levelSequence.Count) {
			int songChannelEndPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].endPuzzleIndex;

			if (songChannelEndPuzzleIndex != -1) {
				BrainSeq.singleton.ScrollTo (songChannelEndPuzzleIndex);
			} else {
				BrainSeq.singleton.ScrollTo (data.levelSequence.Count - 1);
			}
		} else {
			// Unlock path, for example firstNotCompletedLoop 3: scroll to loop 2 now, and
			// UnlockAnimation later checks it off and scrolls on to 3.
			if (unlockCurrentLoop) {
				unlockCurrentLoop = false;
				BrainSeq.singleton.ScrollTo (firstNotCompletedLoop - 1);
				StartCoroutine (UnlockAnimation ());
			} else {
				BrainSeq.singleton.ScrollTo (firstNotCompletedLoop);
			}
		}

		// The campaign's first visit opens the first loop automatically; the flag is cleared so
		// this happens once.
		if (GameManager.singleton.currentGameMode == GameModes.campaign && (GameManager.singleton.campaignGameData as CampaignGameData).firstTimePlaying) {
			(GameManager.singleton.campaignGameData as CampaignGameData).firstTimePlaying = false;

			BrainSeq.singleton.brainSeqItems [0].brainLoop.Clicked (null);
		}

		// In create mode, returning from the Studio to a brain with a single non-puzzle loop
		// reopens that loop.
		if (GameManager.singleton.currentGameMode == GameModes.create && levelCameFrom == Scenes.Studio && data.levelSequence.Count <= 1 && !BrainSeq.singleton.brainSeqItems [0].brainLoop.data.data.isPuzzle) {
			BrainSeq.singleton.brainSeqItems [0].brainLoop.Clicked (null);
		}
	}

	/// <summary>
	/// Blocks input while it runs and needs firstNotCompletedLoop of at least 1. The finished loop
	/// shows unlocked and the next shows locked; after 0.5 s a checkmark and sound appear, after
	/// another 0.5 s it scrolls, and after a further 1 s the next loop unlocks.
	/// </summary>
	IEnumerator UnlockAnimation () {
		InputScript.StopInput = true;
		BrainSeqItem completedSeqItem = BrainSeq.singleton.brainSeqItems [firstNotCompletedLoop - 1];
		{
			BrainLoop completedBrainLoop = completedSeqItem.brainLoop;
			completedBrainLoop.statusQuadSprite.sprite = completedBrainLoop.unlockedSprite;

			BrainSeqItem unlockSeqItem = BrainSeq.singleton.brainSeqItems [firstNotCompletedLoop];
			{
				BrainLoop unlockBrainLoop = unlockSeqItem.brainLoop;
				unlockBrainLoop.statusQuadSprite.sprite = unlockBrainLoop.lockedSprite;

				yield return wait;
				completedBrainLoop.statusQuadSprite.sprite = completedBrainLoop.checkmarkSprite;
				SFXManager.singleton.PlaySFX (SFXManager.SFX.StarEarned1);
				yield return wait;
				BrainSeq.singleton.ScrollTo (firstNotCompletedLoop);
				yield return wait;
				yield return wait;

				unlockBrainLoop.statusQuadSprite.sprite = unlockBrainLoop.unlockedSprite;
			}
		}
		SFXManager.singleton.PlaySFX (SFXManager.SFX.ChipPlaced);
		InputScript.StopInput = false;
	}

	/// <summary>
	/// In campaign, the walk starts at the channel's start index and visits only puzzle loops,
	/// stopping at the first incomplete one. For example [non-puzzle, complete puzzle, incomplete
	/// puzzle] yields 2. In other modes it stops at the first level named GameManager.empty;
	/// otherwise it ends on the last index, or on the end index when one is set.
	/// </summary>
	public void FindFirstNotCompletedLoop () {
		firstNotCompletedLoop = 0;

		int songChannelStartPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].startPuzzleIndex;
		int songChannelEndPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].endPuzzleIndex;

		if (songChannelStartPuzzleIndex != -1) {
			firstNotCompletedLoop = songChannelStartPuzzleIndex;
		}

		for (int i = firstNotCompletedLoop; i < data.levelSequence.Count; i++) {
			if (GameManager.singleton.currentGameMode == GameModes.campaign) {
				if (data.levels [data.levelSequence [i]].data.isPuzzle) {
					firstNotCompletedLoop = i;
					if (!data.levels [data.levelSequence [i]].complete) {
						break;
					} else if (songChannelEndPuzzleIndex != -1) {
						if (firstNotCompletedLoop > songChannelEndPuzzleIndex) {
							firstNotCompletedLoop = songChannelEndPuzzleIndex;
							break;
						}
					}
				}
			} else {
				if (data.levels [data.levelSequence [i]].data.name == GameManager.empty) {
					firstNotCompletedLoop = i;
					break;
				} else if (i == data.levelSequence.Count - 1) {
					firstNotCompletedLoop = i;

					if (songChannelEndPuzzleIndex != -1) {
						firstNotCompletedLoop = songChannelEndPuzzleIndex;
					}
				}
			}
		}

		// The range guard covers a start index beyond the sequence; the chosen puzzle loop is
		// marked unlocked.
		if (firstNotCompletedLoop < data.levelSequence.Count) {
			if (data.levels [data.levelSequence [firstNotCompletedLoop]].data.isPuzzle) {
				data.levels [data.levelSequence [firstNotCompletedLoop]].unlocked = true;
			}
		}
	}

	/// <summary>
	/// A channel start index overrides the search; otherwise it returns the first puzzle position,
	/// or 0 when there is none.
	/// </summary>
	public int FindFirstPuzzleLoop () {
		int songChannelStartPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].startPuzzleIndex;
		if (songChannelStartPuzzleIndex != -1) {
			return songChannelStartPuzzleIndex;
		} else {
			for (int i = 0; i < data.levelSequence.Count; i++) {
				if (data.levels [data.levelSequence [i]].data.isPuzzle) {
					return i;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Compares sequence keys, not level names, against GameManager.empty; returns 0 when every
	/// entry is empty.
	/// </summary>
	public int FindFirstNotEmptyLoop () {
		for (int i = 0; i < data.levelSequence.Count; i++) {
			if (data.levelSequence [i] != GameManager.empty) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Renders every level's thumbnail, packs them into a 2048 atlas with 1 pixel of padding, and
	/// stores the atlas and its rectangles on data for reuse by LoadBrain.
	/// </summary>
	public void PackLevelDataTextures () {
		loopTextures = new Dictionary<string, Texture2D> ();
		loopTextureAtlasPositions = new Dictionary<string, Rect> ();

		foreach (string levelDataName in data.levels.Keys) {
			GameLevelData ld = data.levels [levelDataName];
			if (!loopTextures.ContainsKey (levelDataName)) {
				loopTextures.Add (levelDataName, SetLevelDataTexture (ld));
			}

		}
		loopTextureAtlas = new Texture2D (2048, 2048, TextureFormat.ARGB32, true);
		loopTextureAtlas.filterMode = FilterMode.Point;
		Rect [] newPositions = loopTextureAtlas.PackTextures (loopTextures.Values.ToArray (), 1, 2048);
		int rectCounter = 0;
		// An unchanged Dictionary enumerates Keys in the same order as the Values array passed to
		// PackTextures, so rectCounter pairs each name with its own rectangle.
		foreach (string levelDataName in loopTextures.Keys) {
			loopTextureAtlasPositions.Add (levelDataName, newPositions [rectCounter]);
			rectCounter++;
		}

		data.brainLoopTextures = loopTextureAtlas;
		data.brainLoopTexturesRects = loopTextureAtlasPositions;
	}

	Color32 goalNoteColor = Color.green * 0.4f + new Color(0f, 0f, 0f, 1);
	Color32 backgroundColor = Color.clear;

	Color32 prePlacedColor = new Color32 (137, 112, 39, 255);

	Color32 membraneOuterColor = new Color32 (140, 90, 20, 230);
	Color32 membraneInnerColor = new Color32 (150, 100, 30, 150);

	Color32 prePlacedGoalColor = Color.green;
	Color32 noteBorderColor = Color.black;
	/// <summary>
	/// Each grid slot becomes a pixelWidth by pixelWidth block of pixels.
	/// </summary>
	int pixelWidth = 8;
	/// <summary>
	/// Pixels are appended row by row: for each slot row j, each of its 8 pixel rows subj walks
	/// across the columns i, adding 8 pixels per slot covered. SetPixels32 needs exactly width
	/// times height entries. A null level returns a blank texture.
	/// </summary>
	public Texture2D SetLevelDataTexture (GameLevelData ld) {
		List <Color32> pixels = new List<Color32> (Grid.horizontalSlots * pixelWidth * (Grid.verticalSlots * pixelWidth));
		Texture2D levelDisplayTexture = new Texture2D (Grid.horizontalSlots * pixelWidth, Grid.verticalSlots * pixelWidth, TextureFormat.ARGB32, false);
		levelDisplayTexture.filterMode = FilterMode.Point;
		if (ld != null && ld.data != null) {
			for (int j = 0; j < Grid.verticalSlots; j++) {
				for (int subj = 0; subj < pixelWidth; subj++) {
					for (int i = 0; i < Grid.horizontalSlots; i++) {
						float noteDuration = ld.data.GetGoalData (i, j);
						// Goal values above 10 are drawn as half-slot notes.
						if (noteDuration > 10f) {
							noteDuration = 0.5f;
						}
						//if no Goal data, set the note duration from pre-placed chips
						if (noteDuration == 0f) {
							if (ld.data.GetPrePlacedChip (i, j) != ChipTypes.None) {
								noteDuration = Chip.ChipTypeToLength (ld.data.GetPrePlacedChip (i, j));
							}
						}

						//draw the note, or a space where no note goes for this subj (8 to a slot, just like the Grid)
						for (int noteCounter = 0; noteCounter < noteDuration; noteCounter++) {

							if (ld.data.GetPrePlacedChip (i, j) == ChipTypes.None) {
								for (int widthCount = 0; widthCount < pixelWidth; widthCount++) {

									// Example for a 2-slot note: column 0 of the first slot,
									// column 7 of the second, and the top and bottom pixel rows of
									// both slots get the border colour.
									if ((widthCount == 0 && noteCounter == 0) || ((widthCount == pixelWidth - 1 && (noteCounter == noteDuration - 1 || noteDuration == 0.5f)) || subj == 0 || subj == pixelWidth - 1)) {
										//either the beginning of a note, or the end of a whole or half note, or the top or bottom of the Grid slot, use border color
										pixels.Add (noteBorderColor);
									} else {
										// A half note gets a border across its two middle columns,
										// 3 and 4 when pixelWidth is 8, which splits the slot
										// visually.
										if (noteDuration == 0.5f && (widthCount == pixelWidth / 2 - 1 || widthCount == pixelWidth / 2)) {
											pixels.Add (noteBorderColor);
										} else {
											pixels.Add (goalNoteColor);
										}
									}
								}
							} else {
								for (int widthCount = 0; widthCount < pixelWidth; widthCount++) {

									if ((widthCount == 0 && noteCounter == 0) || ((widthCount == pixelWidth - 1 && (noteCounter == noteDuration - 1 || noteDuration == 0.5f)) || subj == 0 || subj == pixelWidth - 1)) {
										//either the beginning of a note, or the end of a whole or half note, or the top or bottom of the Grid slot, use border color
										pixels.Add (noteBorderColor);
									} else {
										if (noteDuration == 0.5f && (widthCount == pixelWidth / 2 - 1 || widthCount == pixelWidth / 2)) {
											pixels.Add (noteBorderColor);
										} else {
											// A pre-placed chip that is also a goal is drawn
											// bright green, a G chip black, and any other chip
											// brown.
											if (ld.data.GetGoalData (i, j) != 0) {
												pixels.Add (prePlacedGoalColor);
											} else 
											{
												if (ld.data.GetPrePlacedChip (i, j) == ChipTypes.G) {
													pixels.Add (noteBorderColor);
												} else {
													pixels.Add (prePlacedColor);
												}
											}
										}
									}


								}
							}
						}
						//if we have a note that takes up more than 1 width, looking forward, skip those slots
						//Mathf.CeilToInt gives us the larger width of a partial note
						if (noteDuration > 0) {
							// Skips the slots the note already drew. For example a duration of 1.5
							// runs two noteCounter passes and advances i by 1 extra.
							i += Mathf.CeilToInt (noteDuration) - 1;
						} else {//if we dont have a note to dispay, check for membranes or draw a background
							//check for membranes

							if (ld.data.HasMembrane) {
								// A slot for which IsOnMembrane is true gets the outer colour,
								// with black pixels on the sides that match the membrane's topLeft
								// or bottomRight coordinates. A slot for which IsInsideMembrane is
								// true is filled with the inner colour.
								bool hasMembrane = false;
								for (int memCount = 0; memCount < ld.data.membranes.Count; memCount++) {
									if (ld.data.membranes [memCount].IsOnMembrane (new Vector2 (i, j))) {

										for (int widthCount = 0; widthCount < pixelWidth; widthCount++) {
											if (!(widthCount == 0 && ld.data.membranes [memCount].topLeft.x == i) && !(widthCount == pixelWidth - 1 && ld.data.membranes [memCount].bottomRight.x == i) && !(subj == 0 && ld.data.membranes [memCount].bottomRight.y == j) && !(subj == pixelWidth - 1 && ld.data.membranes [memCount].topLeft.y == j)) {
												pixels.Add (membraneOuterColor);
											} else {
												pixels.Add (noteBorderColor);
											}
										}

										hasMembrane = true;
									} else if (ld.data.membranes [memCount].IsInsideMembrane (new Vector2 (i, j))) {
										for (int widthCount = 0; widthCount < pixelWidth; widthCount++) {
											pixels.Add (membraneInnerColor);
										}
										hasMembrane = true;
									}
								}

								if (!hasMembrane) {
									for (int widthCount = 0; widthCount < pixelWidth; widthCount++) {
										pixels.Add (backgroundColor);
									}
								}
							} else {
								for (int width = 0; width < pixelWidth; width++) {
									pixels.Add (backgroundColor);
								}
							}

						}
					}
				}
			}


			levelDisplayTexture.SetPixels32 (pixels.ToArray ());
			levelDisplayTexture.Apply ();
		}

		return levelDisplayTexture;
	}

	public void ToggleAudio () {
		StopAudio (!_stopped);
	}

	/// <summary>
	/// Starting playback copies BrainSeq's selection into currentlyPlaying, so the next LoadNext
	/// plays from there; stopping records the real time in clikedUIButtonTime.
	/// </summary>
	public void StopAudio (bool stopped) {
		_stopped = stopped;
		Utils.GlobalUtils.DebugLog ("Audio stopped " + stopped);
		if (!stopped) {
			currentlyPlaying = BrainSeq.singleton.selectedIndex;
		} else {
			clikedUIButtonTime = Time.realtimeSinceStartup;
		}

		UnitySynthTest.singleton.StopAudio (stopped);

		if (BrainConnectionManager.singleton != null) {
			BrainConnectionManager.singleton.Reset ();
		}
	}

	/// <summary>
	/// Plays the current loop: create mode plays at data.volume, and completed levels play at 1.
	/// Incomplete campaign levels play an empty loop in their place.
	/// </summary>
	public void LoadNext () {
		GameLevelData ld = data.levels [data.levelSequence [currentlyPlaying]];

		if (GameManager.singleton.currentGameMode == GameModes.create || ld.complete) {
			UnitySynthTest.singleton.PlayLoop (brainIndex, currentlyPlaying, ld, GameManager.singleton.currentGameMode == GameModes.create ? data.volume : 1f, true);
		} else {
			UnitySynthTest.singleton.PlayEmptyLoop (brainIndex, currentlyPlaying);
		}

		BrainSeq.singleton.ScrollTo (currentlyPlaying);

		BrainConnectionManager.singleton.LoadNext ();

		// With playAllLoops off, the cursor stays put and the same loop repeats. For example, with
		// Count 4 the cursor moves from 3 to 4 and wraps to the start.
		if (playAllLoops) {
			
			currentlyPlaying++;

			if (currentlyPlaying >= data.levelSequence.Count) {
				SongLoopedSetCurrentlyPlayingToStart ();
			} else if (GameManager.singleton.currentGameMode == GameModes.campaign) {
				int songChannelEndPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].endPuzzleIndex;
				// Campaign wraps early on passing the end index or on reaching an incomplete loop
				// at or beyond firstNotCompletedLoop.
				if (songChannelEndPuzzleIndex != -1 && currentlyPlaying > songChannelEndPuzzleIndex) {
					SongLoopedSetCurrentlyPlayingToStart ();
				} else {
					ld = data.levels [data.levelSequence [currentlyPlaying]];
					if (currentlyPlaying >= firstNotCompletedLoop && !ld.complete) {
						SongLoopedSetCurrentlyPlayingToStart ();
					}
				}
			}
		}

	}

	/// <summary>
	/// Wrap target: the channel's start index in campaign when it is set, otherwise 0.
	/// </summary>
	void SongLoopedSetCurrentlyPlayingToStart () {
		if (GameManager.singleton.currentGameMode == GameModes.campaign) {
			int songChannelStartPuzzleIndex = GameManager.singleton.songData.channels [brainIndex].startPuzzleIndex;

			if (songChannelStartPuzzleIndex != -1) {
				currentlyPlaying = songChannelStartPuzzleIndex;
			} else {
				currentlyPlaying = 0;
			}
		} else {
			currentlyPlaying = 0;
		}
	}

	/// <summary>
	/// The data parameter hides the data field inside this method. "none" only resets the
	/// navigation. Any other type stops sequence advancing, starts audio and tweens both rigs down
	/// over 1 s; every effect sphere is closed in both cases.
	/// </summary>
	public void ShowEffectsParamWindow (string effectType, LevelData data) {
		if (effectType != "none") {
			AchievementManager.CompleteAchievement ("addCreativeEffect");

			// The achievement fires only when the level holds exactly three effects at this point.
			if (data.effects.Count == 3) {
				AchievementManager.CompleteAchievement ("addThreeCreativeEffects");
			}

			playSongButton.SetActive (false);

			playAllLoops = false;
			StopAudio (false);

			effectParamWindowGO.SetActive (true);
			brainEffectsParamWindow.SetCurrentEffect (effectType, data);

			foregroundCamerasParentTransform.DOMove (new Vector3 (foregroundCamsDefaultPosition.x, foregroundCamsDefaultPosition.y - effectWindowCameraMoveAmount, foregroundCamsDefaultPosition.z), 1f);
			brainBGCamTransform.DOMove (new Vector3 (brainBGCamDefaultPos.x, brainBGCamDefaultPos.y - effectWindowCameraMoveAmount, brainBGCamDefaultPos.z), 1f);
		} else {
			BrainNav.singleton.ResetPositions ();
		}

		for (int i = 0; i < BrainNav.singleton.effectNodes.Count; i++) {
			BrainNav.singleton.effectNodes [i].sphere.Close ();
		}
	}

	/// <summary>
	/// Stops audio and tweens each rig back only when it has moved from its default position.
	/// </summary>
	public void HideEffectsParamWindow () {
		BrainNav.singleton.ResetPositions ();
		StopAudio (true);
		effectParamWindowGO.SetActive (false);
		playSongButton.SetActive (true);

		if (foregroundCamerasParentTransform.position != foregroundCamsDefaultPosition) {
			foregroundCamerasParentTransform.DOMove (foregroundCamsDefaultPosition, 1f);
		}

		if (brainBGCamTransform.position != brainBGCamDefaultPos) {
			brainBGCamTransform.DOMove (brainBGCamDefaultPos, 1f);
		}
	}

	/// <summary>
	/// If not assigned, Start looks it up by name.
	/// </summary>
	public GameObject uiRoot;

	public void ShowUI (bool val) {
		uiRoot.SetActive (val);
	}

	public ChannelCompletionLabel completionLabel;

	public float clikedUIButtonTime;


	void Update () {
		// In debug builds, Return marks every level complete and unlocked.
		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.Return)) {
			foreach (GameLevelData ld in data.levels.Values) {
				ld.complete = true;
				ld.unlocked = true;

			}
		}
	}
}
