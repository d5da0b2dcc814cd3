// The older menu (OldMenu), opened with `scene OldMenu` beside the persistent scene: MenuManager with its six
// menus and the buttons of its classes; then the lab robots (RobotLab). Blank placeholders for what code reaches.
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	static void BuildOldMenuScene(Scene scene) {
		var menu = Add<MenuManager>("MenuManager");

		// Main: play the campaign, create a song, options.
		menu.mainMenu = Blank("Main", menu.transform);
		Add<NewGameButton>("Play", menu.mainMenu.transform).gameMode = GameModes.campaign;
		Add<NewGameButton>("Create", menu.mainMenu.transform).gameMode = GameModes.create;
		BackButton("Options", menu.mainMenu, MenuManager.Menu.OptionsMenu);

		// The song lists, one button a song from the pooled prefab.
		menu.songButtonPrefab = new GameObject("SongButton", typeof(RectTransform));
		menu.songButtonPrefab.transform.SetParent(menu.transform, false);
		menu.songButtonPrefab.AddComponent<SongMenuButton>();
		Add<Text>("Label", menu.songButtonPrefab.transform);
		menu.songButtonPrefab.SetActive(false);

		menu.songSelectionMenu = Blank("Songs", menu.transform);
		menu.playSongScrollPanel = Blank("PlayList", menu.songSelectionMenu.transform).transform;
		BackButton("Back", menu.songSelectionMenu, MenuManager.Menu.MainMenu);

		// Creative songs: the list, a new song, the rename toggle that puts the song buttons into edit mode.
		menu.creativeSelectionMenu = Blank("Creative", menu.transform);
		menu.createSongScrollPanel = Blank("CreateList", menu.creativeSelectionMenu.transform).transform;
		var newSong = Add<SongMenuButton>("New Song", menu.creativeSelectionMenu.transform);
		newSong.gameMode = GameModes.create;
		Add<Text>("Label", newSong.transform);
		var rename = menu.renameCreativeSongButton = Add<RenameCreativeSongButton>("Rename", menu.creativeSelectionMenu.transform);
		rename.toggle = rename.gameObject.AddComponent<Toggle>();
		rename.background = Add<Image>("Background", rename.transform);
		UnityEventTools.AddVoidPersistentListener(rename.toggle.onValueChanged, rename.Click);
		BackButton("Back", menu.creativeSelectionMenu, MenuManager.Menu.MainMenu);

		// Name a new song or rename one; delete it.
		menu.inputMenu = Blank("Input", menu.transform);
		var input = Add<MenuInputButton>("Button", menu.inputMenu.transform);
		Button(input.gameObject, input.OnClick);
		input.buttonLabel = Add<Text>("Label", input.transform);
		input.input = Add<InputField>("Name", menu.inputMenu.transform);
		var delete = Add<DeleteCreativeModeSongButton>("Delete", menu.inputMenu.transform);
		Button(delete.gameObject, delete.Clicked);
		input.deleteButton = delete.gameObject;
		BackButton("Back", menu.inputMenu, MenuManager.Menu.CreativeSelectionMenu);

		// Options: clear the campaign or creative data, each asked to be confirmed.
		menu.optionsMenu = Blank("Options", menu.transform);
		var options = menu.optionsMenu.AddComponent<OptionsMenu>();
		options.options = Blank("OptionList", menu.optionsMenu.transform);
		ClearButton("ClearCampaign", options.options, DataToClear.Campaign);
		ClearButton("ClearCreative", options.options, DataToClear.Creative);
		BackButton("Back", options.options, MenuManager.Menu.MainMenu);
		options.confirm = Blank("Confirm", menu.optionsMenu.transform);
		options.confirmDeleteText = Add<Text>("Question", options.confirm.transform);
		Add<ConfirmDelete>("Yes", options.confirm.transform);
		options.confirmCancelButton = BackButton("No", options.confirm, MenuManager.Menu.OptionsMenu);

		// The SABLE page, which the menus list; no code reaches into it.
		menu.sableMenu = Blank("Sable", menu.transform);

		// The lab robots' scene loads on the next frame, after GameManager has started, as in the game.
		SceneManager.OpenInEditor("RobotLab", BuildRobotLabScene);
	}

	// The five lab robots, whose colours a new creative song's brains take (ModularRobotLoader).
	static void BuildRobotLabScene(Scene scene) {
		var lab = Blank("RobotLab");
		var loader = Add<ModularRobotLoader>("ModularRobotLoader", lab.transform);
		SetSerialized(loader, "modRobData", new CustomModRobData[5]);
		loader.robotPositions = new GameObject[5];
		loader.modRobs = new List<ModularRobot>();
		for (int i = 0; i < 5; i++) {
			loader.robotPositions[i] = Blank("RobotPosition " + i, lab.transform);
			loader.modRobs.Add(Add<ModularRobot>("LabRobot " + i, lab.transform));
		}
	}

	static BackMenuButton BackButton(string name, GameObject parent, MenuManager.Menu to) {
		var back = Add<BackMenuButton>(name, parent.transform);
		back.backMenu = to;
		return back;
	}

	static void ClearButton(string name, GameObject parent, DataToClear data) {
		var clear = Add<ClearDataButton>(name, parent.transform);
		clear.dataToClear = data;
		clear.button = clear.gameObject.AddComponent<Button>();
	}
}
