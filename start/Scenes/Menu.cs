// The menu scene (Scenes.Menu): NewMenuManager with its 17 canvases and the story posters, the story, creative,
// song settings and data menus, the options objects and the menu camera. Blank placeholders for what code reaches.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Menu = NewMenuManager.Menu;

public static partial class GameStart {
	static partial void RegisterMenu();
	/// <summary>
	/// Only the implementing half of this partial pair; it puts BuildMenuScene in the builders
	/// table at the Menu slot so the scene's build step can find it by index.
	/// </summary>
	static partial void RegisterMenu() {
		builders[(int)Scenes.Menu] = BuildMenuScene;
	}

	// Menus that other files fill: SABLE sign-in (Sable.cs), shared songs (SharedSongs.cs).
	static partial void BuildSableMenu(MenuCanvas canvas);
	/// <summary>
	/// If no part of GameStart implements these partial methods, the compiler drops the calls at
	/// the end of BuildMenuScene and the SABLE and shared-songs canvases stay empty.
	/// </summary>
	static partial void BuildDownloadSongsMenu(MenuCanvas canvas, FirebaseHelper firebase);

	/// <summary>
	/// Order matters beyond the manager: each MenuCanvas takes its place from how many canvases
	/// already hang under the manager, and ClickSounds must run last so it sees every button,
	/// including those the partial builders add.
	/// </summary>
	static void BuildMenuScene(Scene scene) {
		// First, so its Awake hides the toggled canvases before the menus on them wake.
		var menu = Add<NewMenuManager>("NewMenuManager");
		var cam = Add<MenuCameraController>("MenuCamera");
		cam.menuCamera = cam.gameObject.AddComponent<Camera>();

		// Main menu: play, navigation, quit and the version label.
		var main = menu.mainMenu = MenuCanvas(menu, "MainMenu", false);
		var play = Add<Button>("Play", main.transform);
		// The play button's own NewMenuPlayButton is added and its OnClick registered as a
		// persistent listener in one step, so the call is stored with the button rather than held
		// only in memory.
		UnityEventTools.AddPersistentListener(play.onClick, play.gameObject.AddComponent<NewMenuPlayButton>().OnClick);
		Nav(main, "Create", Menu.CreativeMenu);
		Nav(main, "Options", Menu.OptionsMenu);
		Button(Blank("Achievements", main.transform), menu.OpenAchievements);
		var videos = Add<EveryplayWatchVideos>("WatchVideos", main.transform);
		Button(videos.gameObject, videos.OpenEveryplayVideos);
		var quit = Add<QuitGameButton>("Quit", main.transform);
		quit.canvasGroup = quit.gameObject.AddComponent<CanvasGroup>();
		Button(quit.gameObject, quit.Click);
		menu.quitButton = quit.gameObject;
		var version = Add<AutoVersionUIText>("Version", main.transform);
		version.label = version.gameObject.AddComponent<Text>();

		// Story: one poster a campaign song; the camera moves to the selected one.
		menu.storySongSeclectionMenu = MenuCanvas(menu, "StorySongSeclectionMenu", false);
		var story = Add<NewStoryMenu>("NewStoryMenu");
		// Four posters, one per campaign song; storyPosters mirrors the same transforms so the
		// manager can move the camera to them.
		story.posters = new CampaignPoster[4];
		menu.storyPosters = new RectTransform[story.posters.Length];
		for (int i = 0; i < story.posters.Length; i++) {
			var poster = story.posters[i] = Add<CampaignPoster>("Poster " + i, menu.storySongSeclectionMenu.transform);
			poster.index = i;
			poster.songNameLabel = Add<Text>("SongName", poster.transform);
			poster.completionPercentLabel = Add<Text>("Completion", poster.transform);
			Button(poster.gameObject, poster.OnClick);
			// The cast throws unless Add gave the poster a RectTransform.
			menu.storyPosters[i] = (RectTransform)poster.transform;
			// Posters sit 2 units apart along x, so poster 0 is at 0 and poster 3 at 6 within the
			// story canvas.
			poster.transform.localPosition = new Vector3(2f * i, 0f, 0f);
		}

		// Creative: the song posters (one pool a band scene) and the song settings.
		menu.creativeMenu = MenuCanvas(menu, "CreativeMenu", false);
		Nav(menu.creativeMenu, "Songs", Menu.CreativeSongSelectionMenu);
		// Kept so its button can also call SetEditExisting(false) once the settings component
		// exists.
		var newSong = Nav(menu.creativeMenu, "NewSong", Menu.SongSettings);
		Nav(menu.creativeMenu, "RobotEditor", Menu.RobotEditor);
		Nav(menu.creativeMenu, "SharedSongs", Menu.DownloadSongs);
		var songs = menu.creativeSongSelectionMenu = MenuCanvas(menu, "CreativeSongSelectionMenu", true);
		var create = songs.gameObject.AddComponent<NewCreateSongMenu>();
		create.posterPrefabs = PosterPrefabs(songs.transform);
		create.posterParent = Blank("Posters", songs.transform).transform;
		create.songOptionsParent = Blank("SongOptions", songs.transform);
		// One FirebaseHelper serves publish and delete here and is handed to the shared-songs menu
		// at the end, so all three use the same instance.
		var firebase = Add<FirebaseHelper>("FirebaseHelper");
		create.publishButton = Add<Button>("Publish", create.songOptionsParent.transform);
		UnityEventTools.AddPersistentListener(create.publishButton.onClick, firebase.PublishSong);
		create.publishButtonText = Add<Text>("Label", create.publishButton.transform);
		create.deletePublished = Add<Button>("DeletePublished", create.songOptionsParent.transform);
		UnityEventTools.AddPersistentListener(create.deletePublished.onClick, firebase.DeleteSong);
		// The Steam Workshop item of a creative song, with its status texts and upload progress.
		var workshop = Add<SteamWorkshop>("Workshop", create.songOptionsParent.transform);
		Button(workshop.gameObject, workshop.CreateItem);
		workshop.createStatusText = Add<Text>("CreateStatus", workshop.transform);
		workshop.uploadProgressBar = Add<Slider>("UploadProgress", workshop.transform);
		workshop.uploadStatusText = Add<Text>("UploadStatus", workshop.transform);
		Button(Blank("Edit", create.songOptionsParent.transform), create.LoadTopPosterToEdit);
		Button(Blank("Play", create.songOptionsParent.transform), create.LoadTopPosterToPlay);

		var settingsCanvas = menu.songSettingsMenu = MenuCanvas(menu, "SongSettings", true);
		var settings = settingsCanvas.gameObject.AddComponent<NewSongSettings>();
		// Two routes open SongSettings: New Song passes false (a fresh song) and the song list's
		// Settings passes true (edit the selected one); each flag listener is added after Nav's
		// navigation listener on the same button.
		UnityEventTools.AddBoolPersistentListener(newSong.button.onClick, settings.SetEditExisting, false);
		UnityEventTools.AddBoolPersistentListener(Nav(songs, "Settings", Menu.SongSettings).button.onClick, settings.SetEditExisting, true);
		settings.input = Add<InputField>("Name", settingsCanvas.transform);
		var bands = Add<ToggleGroup>("BandScenes", settingsCanvas.transform);
		settings.basementToggle = BandToggle(bands, "Basement");
		settings.clubToggle = BandToggle(bands, "Club");
		settings.arenaToggle = BandToggle(bands, "Arena");
		settings.spaceToggle = BandToggle(bands, "Space");
		// Basement starts on, so the group begins with one band scene chosen.
		settings.basementToggle.isOn = true;
		var save = Add<Button>("Save", settingsCanvas.transform);
		UnityEventTools.AddPersistentListener(save.onClick, settings.OnSaveClick);
		settings.saveButtonLabel = Add<Text>("Label", save.transform);
		var deleteSong = Add<Button>("DeleteSong", settingsCanvas.transform);
		UnityEventTools.AddPersistentListener(deleteSong.onClick, settings.DeleteSongClick);
		settings.deleteSongButton = deleteSong.gameObject;
		settings.clearPlayProgressButton = Add<Button>("ClearPlayProgress", settingsCanvas.transform);
		UnityEventTools.AddPersistentListener(settings.clearPlayProgressButton.onClick, settings.ClearPlayProgressClick);
		// Deleting a song asks here first: Confirm calls ActuallyDelete, and Cancel goes back to
		// the song list without deleting.
		var confirmSong = menu.confirmSongMenu = MenuCanvas(menu, "ConfirmSongMenu", true);
		settings.confirmDeleteText = Add<Text>("ConfirmText", confirmSong.transform);
		Button(Blank("Confirm", confirmSong.transform), settings.ActuallyDelete);
		Nav(confirmSong, "Cancel", Menu.CreativeSongSelectionMenu);

		menu.storeMenu = MenuCanvas(menu, "StoreMenu", false);
		menu.creditsMenu = MenuCanvas(menu, "CreditsMenu", false);
		menu.devSettingsMenu = MenuCanvas(menu, "DevSettings", false);

		// Options: expo mode, screenshots, and the quality, resolution, data and sign-in menus.
		var options = menu.optionsMenu = MenuCanvas(menu, "OptionsMenu", true);
		var expo = Add<Toggle>("ExpoMode", options.transform);
		UnityEventTools.AddPersistentListener(expo.onValueChanged, expo.gameObject.AddComponent<ExpoModeToggle>().ToggleExpoMode);
		expo.GetComponent<ExpoModeToggle>().toggle = expo;
		var shots = Add<ScreenshotToggles>("Screenshots", options.transform);
		shots.screenshotsActive = Add<Toggle>("Active", shots.transform);
		UnityEventTools.AddPersistentListener(shots.screenshotsActive.onValueChanged, shots.ToggleScreenshotsActive);
		shots.hideUI = Add<Toggle>("HideUI", shots.transform);
		UnityEventTools.AddPersistentListener(shots.hideUI.onValueChanged, shots.ToggleHideUI);
		Nav(options, "Quality", Menu.QualityMenu);
		Nav(options, "Resolution", Menu.ResolutionSettings);
		Nav(options, "Data", Menu.DataMenu);
		Nav(options, "Sable", Menu.SableMenu);
		Nav(options, "Credits", Menu.CreditsMenu);
		Add<HiResScreenShots>("HiResScreenShots");
		Add<AutoSetResolution>("AutoSetResolution");

		var qualityCanvas = menu.qualityMenu = MenuCanvas(menu, "QualityMenu", false);
		var quality = Add<QualitySlider>("Quality", qualityCanvas.transform);
		// Whole steps from 0 to the last quality level index; with six levels the slider takes 0
		// to 5.
		quality.qualitySlider = WholeSlider("QualityLevel", quality.transform, QualitySettings.names.Length - 1);
		// This listener receives the slider's float value, unlike the frame-rate and resolution
		// listeners, which are added as void calls and get no argument.
		UnityEventTools.AddPersistentListener(quality.qualitySlider.onValueChanged, quality.OnGraphicsQualityChange);
		quality.qualityText = Add<Text>("QualityText", quality.transform);
		// Three positions, 0, 1 and 2, one per frame-rate choice.
		quality.frameRateSlider = WholeSlider("FrameRate", quality.transform, 2);
		UnityEventTools.AddVoidPersistentListener(quality.frameRateSlider.onValueChanged, quality.OnFrameRateSliderChange);
		quality.frameRateText = Add<Text>("FrameRateText", quality.transform);
		Button(Blank("Apply", quality.transform), quality.ApplyQuality);

		var resolutionCanvas = menu.resolutionMenu = MenuCanvas(menu, "ResolutionSettings", false);
		var resolution = Add<ResolutionSlider>("Resolution", resolutionCanvas.transform);
		// Two positions, 0 and 1.
		resolution.slider = WholeSlider("Size", resolution.transform, 1);
		UnityEventTools.AddVoidPersistentListener(resolution.slider.onValueChanged, resolution.SliderChanged);
		resolution.text = Add<Text>("Text", resolution.transform);
		resolution.toggle = Add<Toggle>("FullScreen", resolution.transform);
		Button(Blank("Apply", resolution.transform), resolution.ApplyResolution);

		// Data: clear campaign or creative data, confirmed on its own menu.
		var data = Add<NewDataMenu>("NewDataMenu");
		// The data canvas is also stored on NewDataMenu, which lives outside the canvases on its
		// own object.
		var dataCanvas = menu.dataMenu = MenuCanvas(menu, "DataMenu", true);
		data.dataMenu = dataCanvas.gameObject;
		ClearButton(dataCanvas, "ClearCampaign", DataToClear.Campaign);
		ClearButton(dataCanvas, "ClearCreative", DataToClear.Creative);
		var confirmData = menu.confirmDataMenu = MenuCanvas(menu, "ConfirmDataMenu", true);
		data.confirm = confirmData.gameObject;
		data.confirmDeleteText = Add<Text>("ConfirmText", confirmData.transform);
		// Cancel returns to the data menu; NewDataMenu keeps the button so it can reach it.
		data.confirmCancelButton = Nav(confirmData, "Cancel", Menu.DataMenu);
		Add<NewConfirmDelete>("Confirm", confirmData.transform).gameObject.AddComponent<Button>();

		menu.sableMenu = MenuCanvas(menu, "SableMenu", true);
		BuildSableMenu(menu.sableMenu);
		// The robot editor's own objects (ModularRobotCustomizeUI) come from RegisterRobotEditor.
		menu.robotEditorMenu = MenuCanvas(menu, "RobotEditor", false);
		menu.downloadSongsMenu = MenuCanvas(menu, "DownloadSongs", true);
		BuildDownloadSongsMenu(menu.downloadSongsMenu, firebase);
		ClickSounds(menu.transform);
	}

	// The click sound on every button under root, but not on the posters, which are swiped and shuffled (with their
	// own sound), not pressed.
	static void ClickSounds(Transform root) {
		// Passing true includes inactive objects, so buttons under the hidden poster-prefab holder
		// are visited too and need the poster test below.
		foreach (var b in root.GetComponentsInChildren<Button>(true)) {
			if (b.GetComponent<CampaignPoster>() == null && b.GetComponent<CreatePoster>() == null) {
				b.gameObject.AddComponent<ButtonClickSound>();
			}
		}
	}

	// A menu canvas under the manager, each at its own place for the camera to move to.
	static MenuCanvas MenuCanvas(NewMenuManager menu, string name, bool toggled) {
		var c = Add<MenuCanvas>(name, menu.transform);
		c.raycaster = c.gameObject.AddComponent<GraphicRaycaster>();
		// Canvas and RectTransform are looked up, not added, so they must already be on the object
		// Add creates; otherwise these fields are null.
		c.canvas = c.GetComponent<Canvas>();
		c.rectTransform = c.GetComponent<RectTransform>();
		c.toggled = toggled;
		// The count includes the canvas just added, so the first canvas lands at x = 10, the
		// second at x = 20 and so on; only canvases are parented to the manager, so each gets a
		// distinct slot.
		c.transform.localPosition = new Vector3(10f * menu.transform.childCount, 0f, 0f);
		return c;
	}

	// The song posters' prefabs, one a band scene (11-14), under an inactive holder; a click shows the next poster.
	static GameObject[] PosterPrefabs(Transform parent) {
		// The holder is made inactive before any poster is added, so the prefab posters never show
		// or run in the menu itself.
		var prefabs = Blank("PosterPrefabs", parent);
		prefabs.SetActive(false);
		var posters = new GameObject[4];
		for (int i = 0; i < posters.Length; i++) {
			// Names run Poster 11 to Poster 14, matching i + 11 for band scenes 11 to 14.
			var poster = Add<CreatePoster>("Poster " + (11 + i), prefabs.transform);
			poster.songNameLabel = Add<Text>("SongName", poster.transform);
			poster.LoopsNum = Add<Text>("Loops", poster.transform);
			poster.PuzzlesNum = Add<Text>("Puzzles", poster.transform);
			poster.artistNameText = Add<Text>("Artist", poster.transform);
			Button(poster.gameObject, poster.OnClick);
			posters[i] = poster.gameObject;
		}
		return posters;
	}

	/// <summary>
	/// Returns the navigation component so callers can add more listeners to its button or store
	/// it.
	/// </summary>
	static MenuNavigationButton Nav(MenuCanvas parent, string name, Menu to) {
		var nav = Add<MenuNavigationButton>(name, parent.transform);
		nav.button = nav.gameObject.AddComponent<Button>();
		nav.navigateToMenu = to;
		UnityEventTools.AddPersistentListener(nav.button.onClick, nav.OnClickEvent);
		return nav;
	}

	/// <summary>
	/// Joining the group lets only one band toggle be on at a time.
	/// </summary>
	static Toggle BandToggle(ToggleGroup group, string name) {
		var t = Add<Toggle>(name, group.transform);
		t.group = group;
		return t;
	}

	/// <summary>
	/// Minimum stays at the slider's default of 0, so max sets the number of steps: max 2 gives
	/// three positions.
	/// </summary>
	static Slider WholeSlider(string name, Transform parent, float max) {
		var s = Add<Slider>(name, parent);
		s.wholeNumbers = true;
		s.maxValue = max;
		return s;
	}

	/// <summary>
	/// Overloads the older menu's ClearButton; this one takes a MenuCanvas first and builds
	/// NewClearDataButton, so the argument types pick the version. No click listener is added here;
	/// the component only receives its Button.
	/// </summary>
	static void ClearButton(MenuCanvas parent, string name, DataToClear what) {
		var b = Add<NewClearDataButton>(name, parent.transform);
		b.dataToClear = what;
		b.button = b.gameObject.AddComponent<Button>();
	}
}
