// The loop editor scene (Scenes.LoopEditor): the puzzle scene's managers, plus LoopEditorManager, the grid's edit
// input and the edit panel with its buttons. The grid input's collider lies just in front of the grid, so it takes
// touches on goal notes and preplaced chips; the threshold mode button switches it off so touches reach the chips.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	static partial void RegisterLoopEditor();
	static partial void RegisterLoopEditor() { builders[(int)Scenes.LoopEditor] = BuildLoopEditorScene; }

	static void BuildLoopEditorScene(Scene scene) {
		BuildPuzzleScene(scene);
		var puzzle = PuzzleManager.singleton;
		// The editor's modifier taps show their markers on every chip kind and on goal notes.
		var spawner = ChipSpawner.singleton;
		foreach (GameObject prefab in new[] { spawner.sixteenthNoteChipPrePlacedPrefab, spawner.eightNoteChipPrePlacedPrefab,
			spawner.quarterNoteChipPrePlacedPrefab, spawner.halfNoteChipPrePlacedPrefab, spawner.wholeNoteChipPrePlacedPrefab,
			spawner.stimulusChipPrePlacedPrefab, spawner.relayChipPrePlacedPrefab, spawner.excitatoryChipPrePlacedPrefab,
			spawner.inhibitoryChipPrePlacedPrefab, spawner.glialScarChipPrePlacedPrefab,
			spawner.horizontalReceptorChipPrePlacedPrefab, spawner.verticalReceptorChipPrePlacedPrefab }) {
			prefab.GetComponent<Chip>().modifiers = ModifierMarkers(prefab);
		}
		spawner.goalNotePrefab.GetComponent<GoalNote>().modifiers = ModifierMarkers(spawner.goalNotePrefab);

		var input = Add<LoopEditorGridInput>("LoopEditorGridInput");
		input.transform.position = puzzleGridPosition + new Vector3(0f, 0f, -1f);
		var inputCollider = input.gameObject.AddComponent<BoxCollider>();
		inputCollider.size = new Vector3(Grid.horizontalSlots, Grid.verticalSlots, 0.1f);
		input.twoDRaycaster = Add<GraphicRaycaster>("2D Canvas");
		input.threeDRaycaster = Add<GraphicRaycaster>("3D Canvas");
		input.modePopup = Blank("ModePopup");
		input.compositionPopup = Blank("CompositionPopup");
		input.puzzleDesignPopup = Blank("PuzzleDesignPopup");
		input.modePopup.SetActive(false);
		input.compositionPopup.SetActive(false);
		input.puzzleDesignPopup.SetActive(false);

		var editor = Add<LoopEditorManager>("LoopEditorManager");
		puzzle.editCanvasGroup = Add<CanvasGroup>("EditPanel");
		puzzle.editPanel = puzzle.editCanvasGroup.gameObject;
		Transform panel = puzzle.editPanel.transform;
		editor.emptyLoopHint = Blank("EmptyLoopHint", panel);
		editor.copyPasteButton = Add<CopyPasteButton>("CopyPaste", panel);
		editor.copyPasteButton.button = editor.copyPasteButton.gameObject.AddComponent<Button>();
		editor.copyPasteButton.label = Add<Text>("Label", editor.copyPasteButton.transform);
		var overwrite = Add<LoopEditorOverwriteLoopButton>("Overwrite", panel);
		Button(overwrite.gameObject, overwrite.OnClickOverwriteLoop);
		var saveAsNew = Add<LoopEditorSaveAsNewButton>("SaveAsNew", panel);
		Button(saveAsNew.gameObject, saveAsNew.OnClickSaveAsNewLoop);
		var play = Add<LoopEditorPlayPuzzleButton>("PlayPuzzle", panel);
		Button(play.gameObject, play.OnClick);
		editor.playPuzzleButton = play.gameObject;

		// One button a mode; it also sets the grid input's collider (its enabled property) on or off.
		var setColliderEnabled = (UnityEngine.Events.UnityAction<bool>)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<bool>), inputCollider, "set_enabled");
		foreach (LoopEditorManager.EditMode mode in System.Enum.GetValues(typeof(LoopEditorManager.EditMode))) {
			var button = Blank(mode.ToString(), panel).AddComponent<Button>();
			UnityEventTools.AddIntPersistentListener(button.onClick, editor.SetEditMode, (int)mode);
			UnityEventTools.AddBoolPersistentListener(button.onClick, setColliderEnabled, mode != LoopEditorManager.EditMode.thresholdToggle);
		}

		// The play-test's panel: back to editing the loop, with the player's chips taken off.
		puzzle.playPanel = puzzle.playCanvasGroup.gameObject;
		var back = Blank("BackToEdit", puzzle.playPanel.transform).AddComponent<Button>();
		UnityEventTools.AddPersistentListener(back.onClick, puzzle.BackToEdit);
		UnityEventTools.AddPersistentListener(back.onClick, spawner.ClearCurrentChips);
		UnityEventTools.AddPersistentListener(back.onClick, puzzle.ReloadPuzzle);
	}

	static Modifiers ModifierMarkers(GameObject prefab) {
		var modifiers = Add<Modifiers>("Modifiers", prefab.transform);
		modifiers.modifierParent = modifiers.gameObject;
		modifiers.upOctaveModifier = Blank("UpOctave", modifiers.transform);
		modifiers.downOctaveModifier = Blank("DownOctave", modifiers.transform);
		modifiers.starOctaveModifier = Blank("StarOctave", modifiers.transform);
		modifiers.upStepModifier = Blank("UpStep", modifiers.transform);
		modifiers.downStepModifier = Blank("DownStep", modifiers.transform);
		return modifiers;
	}
}
