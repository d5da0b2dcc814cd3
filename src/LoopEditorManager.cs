using UnityEngine;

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
	public CopyPasteButton copyPasteButton;

	/// <summary>
	/// Called by GameManager once the scene is loaded.
	/// </summary>
	public void LoadLoop(GameLevelData level)
	{
		loadedLevel = level;
		PuzzleManager puzzle = MonoBehaviorSingleton<PuzzleManager>.singleton;
		puzzle.loopEditMode = true;
		puzzle.LoadPuzzle(level);
		UpdateUI();
	}

	/// <summary>
	/// Records the edited loop in the song under its name. Edits go straight into the song's
	/// LevelData, so a named loop only gets its channel; the shared empty loop is never written:
	/// its first edit makes it a new loop.
	/// </summary>
	public void OverwriteLoop()
	{
		if (loadedLevel.name == GameManager.empty)
		{
			StoreAsNewLoop(new LevelData());
			return;
		}
		loadedLevel.data.channel = loadedLevel.channel;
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
		gm.songData.loops.Add(data.name, data);

		GameLevelData level = new GameLevelData(data.name, channel, gm.brainSelectedIndex);
		gm.currentGameData.brainData[channel].levels.Add(level.name, level);
		gm.songData.channels[channel].levels[gm.brainSelectedIndex] = level.name;
		loadedLevel = level;
		gm.puzzleBD = level;
		MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel = level;
		UpdateUI();
	}

	/// <summary>
	/// Play-tests the loop as a puzzle; PuzzleManager.BackToEdit is the way back.
	/// </summary>
	public void PlayPuzzle()
	{
		OverwriteLoop();
		PuzzleManager puzzle = MonoBehaviorSingleton<PuzzleManager>.singleton;
		puzzle.loopEditMode = false;
		puzzle.editPanel.SetActive(false);
		puzzle.ReloadPuzzle();
	}

	/// <summary>
	/// The mode buttons of the edit panel.
	/// </summary>
	public void SetEditMode(int mode)
	{
		currentEditMode = (EditMode)mode;
	}

	/// <summary>
	/// An edit ends a copy in progress: the copy/paste button offers copying again.
	/// </summary>
	public void ClearClipboard()
	{
		copyPasteButton.CanCopy();
	}

	/// <summary>
	/// Only a loop with goal notes can be play-tested.
	/// </summary>
	public void UpdateUI()
	{
		playPuzzleButton.SetActive(loadedLevel.data.HasGoalData());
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
	/// On the shared empty loop only goal notes can be drawn; a hint says so.
	/// </summary>
	public void UICheckIfEmpty()
	{
		emptyLoopHint.SetActive(loadedLevel.name == GameManager.empty);
	}

	/// <summary>
	/// Records a preplaced chip's threshold goal in the loop.
	/// </summary>
	public void ModifyChipThreshold(int goal, Chip chip)
	{
		loadedLevel.data.SetPrePlacedChipThreshold(chip.X, chip.Y, goal);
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
