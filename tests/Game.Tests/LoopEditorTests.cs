// Loop editor (job 17): a creative song's slot opens in the editor through GameManager.LoadLoopEditor, as the brain
// does; the grid is edited with the mouse through InputScript, the panel's buttons are clicked.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Mode = LoopEditorManager.EditMode;

public class LoopEditorTests {
	static LoopEditorManager Editor => LoopEditorManager.singleton;
	static LevelData Data => Editor.loadedLevel.data;

	// A new creative song, its first channel's first slot opened in the editor; the first-time tutorial is closed.
	static void Open() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		gm.LoadGameMode(GameModes.create, "Song", false);
		gm.LoadLoopEditor(TestGame.SelectLoop(0));
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.LoopEditor) && PuzzleManager.singleton.editPanel.activeSelf
			&& !WelrorioCubes.singleton.zoomingIn && !gm.loadingScreen.activeSelf, "loop editor did not load");
		TestGame.RunUntil(() => PuzzleManager.singleton.tutorialWindow.gameObject.activeSelf, "no tutorial");
		Player.Frame();
		Assert.True(InputScript.StopInput);
		PuzzleManager.singleton.tutorialWindow.Close();
		Player.Frame();
		Assert.False(InputScript.StopInput);
	}

	static void Click(string name) {
		EventSystem.Click(PuzzleManager.singleton.editPanel.transform.Find(name).gameObject);
	}

	static void SetMode(Mode mode) {
		Click(mode.ToString());
	}

	static Vector3 Screen(int x, int y) {
		return Camera.main.WorldToScreenPoint(Grid.singleton.slots[x, y]);
	}

	// Drags from one slot to another, then waits past a double click.
	static void Drag(int x0, int y0, int x1, int y1) {
		TestGame.Drag(Screen(x0, y0), Screen(x1, y1));
		Player.Run(20);
	}

	static void Tap(int x, int y) {
		Drag(x, y, x, y);
	}

	// A chip or goal sits at 4,4 (with a goal at 15,7 so the loop is not empty); each tap of the mode changes it.
	static string Value(Mode mode) {
		switch (mode) {
			case Mode.octaveModifiers: return Data.GetOctaveModifier(4, 4).ToString();
			case Mode.stepModifiers: return Data.GetStepModifier(4, 4).ToString();
			case Mode.inputSignalType: return Data.GetInputSignalType(4, 4).ToString();
			case Mode.outputSignalType: return Data.GetOutputSignalType(4, 4).ToString();
			case Mode.thresholdToggle: return Data.GetPrePlacedChipThreshold(4, 4).ToString();
			default: return Data.GetPrePlacedChip(4, 4).ToString();
		}
	}

	// The first goal turns the slot's empty loop into a new loop of the song; a drag sets its width (rounded down to
	// even, up to 8; a 6 keeps the width it had); a tap removes it, and a loop left without goals goes back to empty.
	[Theory]
	[InlineData(0, 1)]
	[InlineData(4, 4)]
	[InlineData(5, 1)]
	[InlineData(12, 8)]
	public void GoalWidthFollowsTheDrag(int dragTo, int width) {
		Open();
		var gm = GameManager.singleton;
		Assert.Equal(GameManager.empty, Editor.loadedLevel.name);
		Assert.True(Editor.emptyLoopHint.activeSelf);
		Drag(0, 3, dragTo, 3);
		Assert.Equal("Loop 1", Editor.loadedLevel.name);
		Assert.Equal("Loop 1", gm.songData.channels[0].levels[0]);
		Assert.Same(Editor.loadedLevel, gm.brainGD.levels["Loop 1"]);
		Assert.Equal(width, Data.GetGoalData(0, 3));
		Assert.Equal(width, Data.goalData.Sum());
		Assert.False(Editor.emptyLoopHint.activeSelf);
		Assert.True(Editor.playPuzzleButton.activeSelf);

		Tap(0, 3);
		Assert.Equal(GameManager.empty, Editor.loadedLevel.name);
		Assert.Equal(GameManager.empty, gm.songData.channels[0].levels[0]);
		Assert.False(gm.brainGD.levels.ContainsKey("Loop 1"));
		Assert.False(Editor.playPuzzleButton.activeSelf);
	}

	// Only goals can be drawn on the empty loop.
	[Theory]
	[InlineData(Mode.preplacedChips)]
	[InlineData(Mode.membrane)]
	public void EmptyLoopTakesOnlyGoals(Mode mode) {
		Open();
		SetMode(mode);
		Drag(2, 2, 6, 6);
		Assert.Equal(GameManager.empty, Editor.loadedLevel.name);
		Assert.Null(Grid.singleton.chips[2, 2]);
		Assert.Empty(Data.membranes);
	}

	// Taps on a preplaced chip cycle E, S, R, X, I, G and off; a drag makes a wide note chip, which a tap removes.
	[Fact]
	public void PreplacedChipsCycleByTaps() {
		Open();
		Tap(15, 7);
		SetMode(Mode.preplacedChips);
		var seen = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 7; i++) {
			Tap(4, 4);
			seen.Add(Value(Mode.preplacedChips));
		}
		Assert.Equal("E S R X I G None", string.Join(" ", seen));
		Assert.Null(Grid.singleton.chips[4, 4]);

		Drag(2, 1, 5, 1);
		Assert.Equal(ChipTypes.H, Data.GetPrePlacedChip(2, 1));
		Assert.Equal(4, Grid.singleton.chips[5, 1].width);
		Tap(3, 1);
		Assert.Equal(ChipTypes.None, Data.GetPrePlacedChip(2, 1));
		Assert.Null(Grid.singleton.chips[5, 1]);
	}

	// Octave and step modifiers, input and output shapes and the threshold cycle with taps on the chip (an E chip,
	// or with two taps an S chip), logging no exception.
	[Theory]
	[InlineData(Mode.octaveModifiers, "1 -1 -5 0")]
	[InlineData(Mode.stepModifiers, "1 -1 0 1")]
	[InlineData(Mode.octaveModifiers, "1 -1 -5 0", 2)]
	[InlineData(Mode.stepModifiers, "1 -1 0 1", 2)]
	[InlineData(Mode.inputSignalType, "Diamond Square Sqiamond Circle")]
	[InlineData(Mode.outputSignalType, "Diamond Square Sqiamond Circle")]
	[InlineData(Mode.thresholdToggle, "2 3 4 1")]
	public void ModifiersShapesAndThresholdsCycle(Mode mode, string cycle, int chipTaps = 1) {
		Open();
		Tap(15, 7);
		SetMode(Mode.preplacedChips);
		for (int i = 0; i < chipTaps; i++) {
			Tap(4, 4);
		}
		SetMode(mode);
		var seen = new System.Collections.Generic.List<string>();
		string log = TestGame.ConsoleOf(() => {
			for (int i = 0; i < 4; i++) {
				Tap(4, 4);
				seen.Add(Value(mode));
			}
		});
		Assert.Equal(cycle, string.Join(" ", seen));
		Assert.DoesNotContain("Exception", log);
	}

	// A membrane is drawn by a drag; taps on its sides put edge chips there, not on its corners.
	[Fact]
	public void MembraneDrawnTakesEdgeChips() {
		Open();
		Tap(15, 7);
		SetMode(Mode.membrane);
		Drag(2, 1, 6, 5);
		Membrane m = Assert.Single(Data.membranes);
		Assert.Equal(new Vector2(2, 1), m.start);
		Assert.Equal(new Vector2(6, 5), m.end);
		Assert.Contains(m, Grid.singleton.membraneCornerQuads.Keys);

		SetMode(Mode.preplacedChips);
		Tap(2, 3);
		Tap(4, 5);
		Tap(6, 5);
		Assert.Equal(ChipTypes.HR, Data.GetPrePlacedChip(2, 3));
		Assert.Equal(ChipTypes.VR, Data.GetPrePlacedChip(4, 5));
		Assert.Equal(ChipTypes.None, Data.GetPrePlacedChip(6, 5));
	}

	// A second membrane is refused when it overlaps the first, is under 3x3, or has a goal on its edge.
	[Theory]
	[InlineData(4, 3, 9, 6, false)]
	[InlineData(9, 0, 10, 4, false)]
	[InlineData(12, 4, 15, 7, false)]
	[InlineData(9, 0, 12, 3, true)]
	public void OverlappingMembranesAreRefused(int x0, int y0, int x1, int y1, bool kept) {
		Open();
		Tap(15, 7);
		SetMode(Mode.membrane);
		Drag(2, 1, 6, 5);
		Drag(x0, y0, x1, y1);
		Assert.Equal(kept ? 2 : 1, Data.membranes.Count);
		Assert.Equal(kept ? 2 : 1, Grid.singleton.membraneCornerQuads.Count);
	}

	// Overwrite keeps the edited loop in the song; save as new puts a copy under a new name in the slot, and both are
	// in the saved song and its brain data.
	[Fact]
	public void OverwriteAndSaveAsNewKeepTheLoopInTheSavedSong() {
		Open();
		var gm = GameManager.singleton;
		Tap(1, 1);
		Click("Overwrite");
		Click("SaveAsNew");
		Assert.Equal("Loop 2", Editor.loadedLevel.name);
		Tap(3, 3);
		gm.SaveGame();

		var song = Utils.GlobalUtils.DeserializeTextAssetFromPath<SongData>(Utils.GlobalUtils.GetXMLSavePath(GameManager.songDataPath + "Song"));
		Assert.Equal("Loop 2", song.channels[0].levels[0]);
		Assert.Equal(1, song.loops["Loop 1"].goalData.Sum());
		Assert.Equal(2, song.loops["Loop 2"].goalData.Sum());
		var brain = Utils.GlobalUtils.LoadProtoBuf<CreativeGameData>(GameManager.creativeSaveFileName).songData["Song"].brainData[0];
		Assert.True(brain.levels.ContainsKey("Loop 1") && brain.levels.ContainsKey("Loop 2"));
	}

	// An edited loop is play-tested: the player's chip wins it, it becomes a puzzle, and the play panel's back
	// button shows it for editing again, without the player's chip; a new edit makes it a plain loop again.
	[Fact]
	public void PlayTestIsWonAndReturnsToEditing() {
		Open();
		var puzzle = PuzzleManager.singleton;
		Tap(5, 4);
		SetMode(Mode.preplacedChips);
		Tap(4, 4);
		Tap(4, 4);
		Assert.Equal(ChipTypes.S, Data.GetPrePlacedChip(4, 4));

		Click("PlayPuzzle");
		TestGame.RunUntil(() => puzzle.playPanel.activeSelf && !WelrorioCubes.singleton.zoomingIn, "play-test did not start");
		Assert.False(puzzle.loopEditMode);
		Assert.False(puzzle.editPanel.activeSelf);
		TestGame.DragFromTray(ChipTypes.E, 5, 4);
		Assert.True(puzzle.complete);
		Assert.True(puzzle.winUI.activeSelf);
		Assert.True(Data.isPuzzle);

		EventSystem.Click(puzzle.playPanel.transform.Find("BackToEdit").gameObject);
		TestGame.RunUntil(() => puzzle.editPanel.activeSelf && !WelrorioCubes.singleton.zoomingIn, "not back to editing");
		Assert.True(puzzle.loopEditMode);
		Assert.False(puzzle.winUI.activeSelf);
		Assert.Null(Grid.singleton.chips[5, 4]);
		Assert.Equal(ChipTypes.S, Grid.singleton.chips[4, 4].chipType);
		Tap(9, 4);
		Assert.Equal(ChipTypes.E, Data.GetPrePlacedChip(9, 4));
		Assert.False(Data.isPuzzle);
	}
}
