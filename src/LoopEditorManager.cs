using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The manager of the LoopEditor scene. The loop is edited in place in the song (LoopEditorGridInput
/// writes loadedLevel.data), shown through PuzzleManager in loop-edit mode. It can be overwritten,
/// saved as a new loop, or play-tested as a puzzle. Saving to disk is left to GameManager.SaveGame.
/// </summary>
public class LoopEditorManager : MonoBehaviorSingleton<LoopEditorManager>
{
	public enum EditMode { goalNotes, preplacedChips, membrane, octaveModifiers, stepModifiers, inputSignalType, outputSignalType, thresholdToggle }

	public EditMode currentEditMode = EditMode.goalNotes;
	public GameLevelData loadedLevel;
	public bool tutorialPanelIsOpen;

	public GameObject playPuzzleButton;
	public GameObject emptyLoopHint;
	public Text modeLabel;
	public CopyPasteButton copyPasteButton;

	/// <summary>
	/// A copy of a loop's grid, kept across scene loads so it can be pasted into another loop.
	/// </summary>
	static LevelData clipboard;

	/// <summary>
	/// Called by GameManager once the scene is loaded, and again to return from a play-test.
	/// </summary>
	public void LoadLoop(GameLevelData level)
	{
		loadedLevel = level;
		PuzzleManager puzzle = MonoBehaviorSingleton<PuzzleManager>.singleton;
		puzzle.loopEditMode = true;
		// Chips left from an earlier showing (a play-test) are taken off the grid first.
		MonoBehaviorSingleton<ChipSpawner>.singleton.ClearCurrentChips();
		puzzle.LoadPuzzle(level);
		UpdateUI();
	}

	/// <summary>
	/// Records the edited loop in the song under its name. The shared empty loop is never written:
	/// its first edit makes it a new loop.
	/// </summary>
	public void OverwriteLoop()
	{
		if (loadedLevel.name == GameManager.empty)
		{
			StoreAsNewLoop(new LevelData());
			return;
		}
		LevelData data = loadedLevel.data;
		data.channel = loadedLevel.channel;
		loadedLevel.data = data;
		AddToBrainData(loadedLevel);
		UpdateUI();
	}

	/// <summary>
	/// Stores a copy of the edited loop under a new name, in the slot being edited.
	/// </summary>
	public void SaveAsNewLoop()
	{
		StoreAsNewLoop(ProtoBuf.Serializer.DeepClone(loadedLevel.data));
	}

	void StoreAsNewLoop(LevelData data)
	{
		GameManager gm = MonoBehaviorSingleton<GameManager>.singleton;
		int channel = loadedLevel.channel;
		int n = 1;
		while (gm.songData.loops.ContainsKey("Loop " + n) || gm.currentGameData.SongContainsLoopName("Loop " + n))
		{
			n++;
		}
		data.name = "Loop " + n;
		data.channel = channel;
		data.levelDataChanged = true;
		gm.songData.loops.Add(data.name, data);

		// The new loop takes the slot being edited; a slot past the end is reached with empty ones.
		int slot = gm.brainSelectedIndex;
		System.Collections.Generic.List<string> sequence = gm.songData.channels[channel].levels;
		while (sequence.Count <= slot)
		{
			sequence.Add(GameManager.empty);
		}
		sequence[slot] = data.name;

		GameLevelData level = new GameLevelData(data.name, channel, slot);
		AddToBrainData(level);
		loadedLevel = level;
		gm.puzzleBD = level;
		MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel = level;
		UpdateUI();
	}

	void AddToBrainData(GameLevelData level)
	{
		GameBrainData brain = MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[level.channel];
		if (!brain.levels.ContainsKey(level.name))
		{
			brain.levels.Add(level.name, level);
		}
	}

	/// <summary>
	/// Play-tests the loop as a puzzle; BackToEdit brings it back.
	/// </summary>
	public void PlayPuzzle()
	{
		OverwriteLoop();
		PuzzleManager puzzle = MonoBehaviorSingleton<PuzzleManager>.singleton;
		puzzle.loopEditMode = false;
		if (puzzle.editPanel != null)
		{
			puzzle.editPanel.SetActive(false);
		}
		puzzle.ReloadPuzzle();
	}

	/// <summary>
	/// The play-test's back button: the loop is shown for editing again.
	/// </summary>
	public void BackToEdit()
	{
		MonoBehaviorSingleton<PuzzleManager>.singleton.BackToEdit();
		LoadLoop(loadedLevel);
	}

	/// <summary>
	/// The mode buttons of the edit panel.
	/// </summary>
	public void SetEditMode(int mode)
	{
		currentEditMode = (EditMode)mode;
		UpdateUI();
	}

	/// <summary>
	/// The copy/paste button: copies the loop's grid, or pastes a copied grid into this loop.
	/// </summary>
	public void CopyPasteClicked()
	{
		if (clipboard == null)
		{
			clipboard = ProtoBuf.Serializer.DeepClone(loadedLevel.data);
			copyPasteButton.Copied();
			return;
		}
		if (loadedLevel.name == GameManager.empty)
		{
			OverwriteLoop();
		}
		LevelData data = loadedLevel.data;
		LevelData copy = ProtoBuf.Serializer.DeepClone(clipboard);
		data.goalData = copy.goalData;
		data.prePlacedChips = copy.prePlacedChips;
		data.prePlacedChipThresholds = copy.prePlacedChipThresholds;
		data.octaveModifiers = copy.octaveModifiers;
		data.stepModifiers = copy.stepModifiers;
		data.inputSignalTypes = copy.inputSignalTypes;
		data.outputSignalTypes = copy.outputSignalTypes;
		data.membranes = copy.membranes;
		data.levelDataChanged = true;
		data.isPuzzle = false;
		MonoBehaviorSingleton<UnitySynthTest>.singleton.RemoveCurrentClipFromCache(loadedLevel.channel);
		ClearClipboard();
		BackToEdit();
	}

	public void ClearClipboard()
	{
		clipboard = null;
		if (copyPasteButton != null)
		{
			copyPasteButton.CanCopy();
		}
	}

	public void UpdateUI()
	{
		if (modeLabel != null)
		{
			modeLabel.text = currentEditMode.ToString();
		}
		if (playPuzzleButton != null)
		{
			playPuzzleButton.SetActive(loadedLevel != null && loadedLevel.data.HasGoalData());
		}
		if (copyPasteButton != null && clipboard != null)
		{
			copyPasteButton.CanPaste();
		}
		UICheckIfEmpty();
	}

	/// <summary>
	/// The chip row shows the chips the loop's goal notes need.
	/// </summary>
	public void RefreshChipRow()
	{
		MonoBehaviorSingleton<ChipSpawner>.singleton.SmartArrangeChips(loadedLevel.data);
	}

	/// <summary>
	/// Shows the hint for a loop with nothing in it yet.
	/// </summary>
	public void UICheckIfEmpty()
	{
		if (emptyLoopHint != null)
		{
			emptyLoopHint.SetActive(loadedLevel == null || !loadedLevel.data.HasGoalData());
		}
	}

	/// <summary>
	/// Records a preplaced chip's threshold goal in the loop (cells are x + y * 16).
	/// </summary>
	public void ModifyChipThreshold(int goal, Chip chip)
	{
		LevelData data = loadedLevel.data;
		if (data.prePlacedChipThresholds == null)
		{
			data.prePlacedChipThresholds = new int[GameManager.GRID_WIDTH * GameManager.GRID_HEIGHT];
		}
		data.prePlacedChipThresholds[chip.X + chip.Y * GameManager.GRID_WIDTH] = goal;
		OverwriteLoop();
	}

	/// <summary>
	/// Back to the channel's brain, as PuzzleManager.LoadBrain does; the edited loop is rendered
	/// again there.
	/// </summary>
	public void LoadBrain(bool rePackLevelTextureAtlas)
	{
		UnitySynthTest synth = MonoBehaviorSingleton<UnitySynthTest>.singleton;
		synth.DeleteCurrentClip(loadedLevel.channel);
		synth.StopAudio(true);
		MonoBehaviorSingleton<GameManager>.singleton.LoadBrain(loadedLevel.channel, rePackLevelTextureAtlas);
	}
}
