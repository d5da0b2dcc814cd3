// The boot, menus, story, data, options, expo mode and the older menu.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;
using Menu = NewMenuManager.Menu;

/// <summary>
/// Each test boots the game or opens the older menu scene, then drives it with clicks, key presses
/// and frames through TestGame and Player, and asserts on the current menu, the loaded scenes and
/// the save files.
/// </summary>
public class MenuTests {
	static NewMenuManager Menus => NewMenuManager.singleton;
	static GameManager Game => GameManager.singleton;
	static CampaignPoster[] Posters => NewStoryMenu.singleton.posters;

	static void Click(MenuCanvas canvas, string path) {
		EventSystem.Click(canvas.transform.Find(path).gameObject);
	}

	[Fact]
	public void StartLoadsMenuSceneAndItsEnvironment() {
		TestGame.Boot();
		Assert.Equal(GameModes.campaign, Game.currentGameMode);
		Assert.False(Game.loadingScreen.activeSelf);
		Assert.Equal("version 1.0.0", Menus.mainMenu.transform.Find("Version").GetComponent<Text>().text);
		// The shipped game text holds every chip description the puzzle asks for.
		Assert.All(new[] { "Stimulus", "16th", "8th", "Quarter", "Half", "Whole", "Relay", "Excitatory", "Inhibitory", "Broken", "Receptor" },
			chip => Assert.NotEmpty(GameTextManager.singleton.GetGameText("chipClick" + chip)));
	}

	[Fact]
	public void NavigationButtonShowsMenuAndEscapeGoesBackThenQuits() {
		TestGame.Boot();
		Click(Menus.mainMenu, "Options");
		Assert.Equal(Menu.OptionsMenu, Menus.currentMenuType);
		// Showing a menu both activates its canvas object and marks it as the active menu, and the
		// previous menu loses its active flag.
		Assert.True(Menus.optionsMenu.gameObject.activeSelf && Menus.optionsMenu.activeMenu);
		Assert.False(Menus.mainMenu.activeMenu);
		var camera = MenuCameraController.singleton.transform;
		// The camera glides toward the shown menu over several frames, so the test waits until it
		// is within 0.1 units on x.
		TestGame.RunUntil(() => Mathf.Abs(camera.position.x - Menus.optionsMenu.transform.position.x) < 0.1f, "camera did not move to the options");

		// Escape from a submenu returns to the main menu and hides the submenu; a second Escape on
		// the main menu quits.
		TestGame.PressKey(KeyCode.Escape);
		Assert.Equal(Menu.MainMenu, Menus.currentMenuType);
		Assert.False(Menus.optionsMenu.gameObject.activeSelf);
		TestGame.PressKey(KeyCode.Escape);
		Assert.True(Player.Quitting);
	}

	[Fact]
	public void PauseFocusLossAndQuitSaveAndEscapeLeavesTheStudio() {
		TestGame.Boot();
		TestGame.PlayedCampaign();
		string file = GlobalUtils.GetXMLSavePath(GameManager.campaignSaveFileName);
		// Pausing saves the campaign; the file is deleted before the focus loss so that save is
		// seen on its own.
		Player.Pause(true);
		Assert.True(File.Exists(file));
		File.Delete(file);
		Player.Focus(false);
		Assert.True(File.Exists(file));

		Game.LoadGameMode(GameModes.campaign, GameManager.campaignSong1Name);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "studio did not load");
		// Escape in the studio goes back to the menu; the later Escape on the main menu quits, and
		// the quit writes the deleted save again.
		TestGame.PressKey(KeyCode.Escape);
		TestGame.RunUntil(TestGame.MainMenuShown, "menu did not come back");
		File.Delete(file);
		TestGame.PressKey(KeyCode.Escape);
		Assert.True(Player.Quitting);
		Assert.True(File.Exists(file));
	}

	[Fact]
	public void CreativeSongListWithoutSongsGoesToSongSettingsThenBack() {
		TestGame.Boot();
		Menus.ShowMenu(Menu.CreativeSongSelectionMenu);
		// With no creative songs, asking for the song list opens the song settings to create one;
		// asking again from there returns to the creative menu.
		Assert.Equal(Menu.SongSettings, Menus.currentMenuType);
		Assert.Equal("Create Song", NewSongSettings.singleton.saveButtonLabel.text);
		Assert.False(Menus.creativeSongSelectionMenu.gameObject.activeSelf);
		Menus.ShowMenu(Menu.CreativeSongSelectionMenu);
		Assert.Equal(Menu.CreativeMenu, Menus.currentMenuType);
		Assert.False(Menus.songSettingsMenu.gameObject.activeSelf);
	}

	[Fact]
	public void FreshCampaignOpensFirstPosterAndCompletingSongOneOpensTheSecond() {
		TestGame.Boot();
		Assert.False(Posters[0].locked);
		Assert.All(Posters.Skip(1), p => Assert.True(p.locked));
		// A locked poster shows the word locked in place of its completion percent.
		Assert.Equal("locked", Posters[1].completionPercentLabel.text);

		TestGame.CompleteSong(GameManager.campaignSong1Name);
		// UnlockPosters is called by hand so the posters read the completed song.
		NewStoryMenu.singleton.UnlockPosters();
		Assert.False(Posters[1].locked);
		Assert.True(Posters[2].locked);
		Assert.Equal("100% complete", Posters[0].completionPercentLabel.text);

		// The story menu selects the last open poster; a locked one is only looked at, an open one plays.
		Menus.ShowMenu(Menu.StorySongSeclectionMenu);
		// A click on a locked poster loads nothing, so the loading screen stays off.
		EventSystem.Click(Posters[2].gameObject);
		Assert.False(Game.loadingScreen.activeSelf);
		// After the look at poster 2, poster 1 takes one click to be selected again and a second
		// click to play.
		EventSystem.Click(Posters[1].gameObject);
		EventSystem.Click(Posters[1].gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "studio did not load");
		Assert.Equal(GameManager.campaignSong2Name, Game.currentSongName);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PlayStartsCutsceneZeroUntilTheFirstPuzzleIsSolved(bool firstPuzzleSolved) {
		TestGame.Boot();
		if (firstPuzzleSolved) {
			TestGame.CompleteSong(GameManager.campaignSong1Name);
		}
		EventSystem.Click(Menus.mainMenu.transform.Find("Play").gameObject);
		// firstTimePlaying stays true until song 1 is complete, and it decides whether Play starts
		// the cutscene or shows the story list.
		Assert.Equal(!firstPuzzleSolved, ((CampaignGameData)Game.campaignGameData).firstTimePlaying);
		if (firstPuzzleSolved) {
			Assert.Equal(Menu.StorySongSeclectionMenu, Menus.currentMenuType);
		} else {
			TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Cutscene), "cutscene did not load");
			// The cutscene replaces the menu scene rather than loading beside it.
			Assert.False(TestGame.IsLoaded(Scenes.Menu));
		}
	}

	[Fact]
	public void QualityAndResolutionSlidersApplyTheirLevels() {
		TestGame.Boot();
		Menus.ShowMenu(Menu.QualityMenu);
		var quality = Menus.qualityMenu.GetComponentInChildren<QualitySlider>();
		Assert.StartsWith("Fantastic (current)", quality.qualityText.text);
		// The slider values are indexes: quality 1 is named Fast, and frame rate 0 is applied as a
		// 30 fps target with a vSync count of 2.
		quality.qualitySlider.value = 1;
		quality.frameRateSlider.value = 0;
		Assert.Equal("Fast", quality.qualityText.text);
		// The label follows the slider at once but gains "(current)" only after ApplyQuality sets
		// the level.
		quality.ApplyQuality();
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(2, QualitySettings.vSyncCount);
		Assert.Equal("Fast (current)", quality.qualityText.text);
		// Applying the level also sets ScionQuality's antialiasing samples to 0.
		Assert.Equal(0, ScionQuality.singleton.antialiasing.samples);

		Menus.ShowMenu(Menu.ResolutionSettings);
		var resolution = Menus.resolutionMenu.GetComponentInChildren<ResolutionSlider>();
		Assert.Equal("1920 x 1080 (16:9) (native) (current)", resolution.text.text);
		// Slider index 0 is the smallest listed resolution, 800 x 600, and the toggle turned off
		// leaves full screen.
		resolution.slider.value = 0;
		resolution.toggle.isOn = false;
		resolution.ApplyResolution();
		// The screen size changes only after frames, so two frames run before the checks.
		Player.Run(2);
		Assert.Equal(800, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Equal("800 x 600 (4:3) (current)", resolution.text.text);
		// The next menu load sets the largest resolution, full screen, again.
		Game.LoadMenu();
		TestGame.RunUntil(() => Screen.width == 1920 && Screen.fullScreen, "AutoSetResolution did not reset the screen");
	}

	[Fact]
	public void F12TakesAScreenshotAtEachResolutionWhenActive() {
		TestGame.Boot();
		string dir = Path.Combine(Application.persistentDataPath, "Screenshots");
		// While the toggle is off, F12 creates no screenshot folder.
		TestGame.PressKey(KeyCode.F12);
		Assert.False(Directory.Exists(dir));
		Menus.ShowMenu(Menu.OptionsMenu);
		var toggles = Menus.optionsMenu.GetComponentInChildren<ScreenshotToggles>();
		try {
			toggles.screenshotsActive.isOn = true;
			Assert.True(toggles.hideUI.interactable);
			TestGame.PressKey(KeyCode.F12);
			// During the shots every canvas is disabled so the UI stays out of the pictures, and
			// each one is enabled again afterwards.
			Assert.All(Object.FindObjectsOfType<Canvas>(), c => Assert.False(c.enabled));
			Player.Run(30);
			// Six PNG files are counted anywhere under the folder, and the screen width and time
			// scale are back to normal afterwards.
			Assert.Equal(6, Directory.GetFiles(dir, "*.png", SearchOption.AllDirectories).Length);
			Assert.All(Object.FindObjectsOfType<Canvas>(), c => Assert.True(c.enabled));
			Assert.Equal(1920, Screen.width);
			Assert.Equal(1f, Time.timeScale);
		} finally {
			// active is static, so it is reset in finally to keep later tests from taking
			// screenshots.
			HiResScreenShots.active = false;
		}
	}

	[Fact]
	public void ExpoModeStartsACampaignSongAfterIdleAndAKeyReturnsToTheMenu() {
		TestGame.Boot();
		Menus.ShowMenu(Menu.OptionsMenu);
		// The first Toggle in the options turns on expo mode, which also hides the quit button.
		Menus.optionsMenu.GetComponentInChildren<Toggle>().isOn = true;
		Assert.True(Game.GetExpoMode());
		Assert.False(Menus.quitButton.activeSelf);
		// Expo starts only after the player has been idle for over 180 seconds, so the wait allows
		// up to 60 * 185 frames.
		TestGame.RunUntil(() => Game.currentGameMode == GameModes.expo, "expo did not start", 60 * 185);
		Assert.True(Time.realtimeSinceStartup > 180f);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && StudioManager.singleton.isPlaying, "studio did not play");
		// Expo plays a campaign song, whose name starts with 00.
		Assert.StartsWith("00", Game.currentSongName);

		// A key press ends expo at once, setting the mode back to campaign before the menu
		// reloads; the quit button stays hidden after the return.
		TestGame.PressKey(KeyCode.Space);
		Assert.Equal(GameModes.campaign, Game.currentGameMode);
		TestGame.RunUntil(() => TestGame.MainMenuShown() && !TestGame.IsLoaded(Scenes.Studio), "menu did not come back");
		Assert.False(Menus.quitButton.activeSelf);
	}

	// The older menu as the start opens it (scene OldMenu), with its main page shown, the menu song loaded and the lab
	// robots in; the open logs no exception.
	static MenuManager OlderMenu() {
		string log = TestGame.ConsoleOf(() => {
			// The older menu scene loads the robot lab beside itself; console output during the
			// load is collected to check it for exceptions.
			TestGame.OpenScene("OldMenu");
			TestGame.RunUntil(() => SceneManager.GetSceneByName("RobotLab").isLoaded, "the lab did not load");
		});
		Assert.DoesNotContain("Exception", log);
		var menu = MenuManager.singleton;
		// The menu song loads after the scene does, so the test waits for it separately.
		TestGame.RunUntil(() => Game.currentSongName == "menu", "the menu song did not load");
		Assert.Equal(MenuManager.Menu.MainMenu, menu.currentMenu);
		// The older menu runs without the newer menu scene.
		Assert.False(TestGame.IsLoaded(Scenes.Menu));
		return menu;
	}

	// A returning player's Play lists the campaign songs; a song's button plays it.
	[Fact]
	public void OlderMenuListsTheCampaignSongsAndPlaysOne() {
		var menu = OlderMenu();
		// A played campaign makes Play list the songs; the next test, without it, gets song 1
		// started at once.
		TestGame.PlayedCampaign();
		EventSystem.Click(menu.mainMenu.transform.Find("Play").gameObject);
		Assert.Equal(MenuManager.Menu.SongSelectionMenu, menu.currentMenu);
		var songs = menu.playSongScrollPanel.GetComponentsInChildren<SongMenuButton>();
		// The buttons follow the campaign data's key order.
		Assert.Equal(Game.campaignGameData.songData.Keys, songs.Select(b => b.songName));
		EventSystem.Click(songs[1].gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "studio did not load");
		Assert.Equal(songs[1].songName, Game.currentSongName);
	}

	[Fact]
	public void OlderMenuPlayStartsTheFirstCampaignSong() {
		var menu = OlderMenu();
		EventSystem.Click(menu.mainMenu.transform.Find("Play").gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "studio did not load");
		Assert.Equal(GameManager.campaignSong1Name, Game.currentSongName);
		Assert.Equal(GameModes.campaign, Game.currentGameMode);
		// The older menu's singleton is gone once the studio loads.
		Assert.False(MenuManager.SingletonExists());
	}

	[Fact]
	public void OlderMenuNewCreativeSongAsksForANameThenOpensTheStudio() {
		var menu = OlderMenu();
		// Without creative songs the creative list sends the player back to the main page.
		menu.ShowMenu(MenuManager.Menu.CreativeSelectionMenu);
		Assert.Equal(MenuManager.Menu.MainMenu, menu.currentMenu);
		EventSystem.Click(menu.mainMenu.transform.Find("Create").gameObject);
		Assert.Equal(MenuManager.Menu.InputMenu, menu.currentMenu);
		var input = menu.inputMenu.GetComponentInChildren<MenuInputButton>();
		Assert.Equal("Create", input.buttonLabel.text);
		// Create with an empty name keeps the input menu open.
		EventSystem.Click(input.gameObject);
		Assert.Equal(MenuManager.Menu.InputMenu, menu.currentMenu);
		input.input.text = "Night Drive";
		EventSystem.Click(input.gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "studio did not load");
		Assert.Equal(GameModes.create, Game.currentGameMode);
		// The five brains take the five lab robots' colours.
		var colours = Game.creativeGameData.songData["Night Drive"].brainData.Select(b => b.color);
		// Each default robot is stored as protobuf bytes, so its colour is read out of them to
		// compare with the brains' colours.
		var robots = ModularRobotsManager.singleton.defaultModRobots.Take(5).Select(r => GlobalUtils.ProtoBufFromByteArray<CustomModRobData>(r.bytes).color);
		Assert.Equal(robots, colours);
		// No two of the five colours are the same.
		Assert.Equal(5, colours.Distinct().Count());
	}

	// A returning player's Create lists the saved creative songs; one is renamed and one deleted through their buttons.
	[Fact]
	public void OlderMenuListsCreativeSongsToRenameAndDelete() {
		var menu = OlderMenu();
		var song = GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + GameManager.campaignSong2Name);
		// Both songs copy campaign song 2's data under creative names.
		TestGame.AddCreativeSong("First", song);
		TestGame.AddCreativeSong("Second", song);
		EventSystem.Click(menu.mainMenu.transform.Find("Create").gameObject);
		Assert.Equal(MenuManager.Menu.CreativeSelectionMenu, menu.currentMenu);
		Assert.Equal(new[] { "First", "Second" }, CreativeSongs(menu));

		// The rename toggle makes the next click on a song button open the input menu for that
		// song.
		menu.renameCreativeSongButton.toggle.isOn = true;
		EventSystem.Click(menu.createSongScrollPanel.Find("First Button").gameObject);
		var input = menu.inputMenu.GetComponentInChildren<MenuInputButton>();
		Assert.Equal("Rename", input.buttonLabel.text);
		input.input.text = "Renamed";
		EventSystem.Click(input.gameObject);
		// One frame runs before the list is read, and the names are sorted because only the set of
		// names is being checked.
		Player.Frame();
		Assert.Equal(new[] { "Renamed", "Second" }, CreativeSongs(menu).OrderBy(n => n));

		menu.renameCreativeSongButton.toggle.isOn = true;
		EventSystem.Click(menu.createSongScrollPanel.Find("Second Button").gameObject);
		EventSystem.Click(menu.inputMenu.transform.Find("Delete").gameObject);
		// Delete asks for confirmation on the options menu's Confirm/Yes button, then removes the
		// song from the list, the creative data and its XML file.
		EventSystem.Click(menu.optionsMenu.transform.Find("Confirm/Yes").gameObject);
		Player.Frame();
		Assert.Equal(new[] { "Renamed" }, CreativeSongs(menu));
		Assert.Equal(new[] { "Renamed" }, Game.creativeGameData.songData.Keys);
		Assert.False(File.Exists(GlobalUtils.GetXMLSavePath(GameManager.songDataPath + "Second")));
	}

	static string[] CreativeSongs(MenuManager menu) {
		// Reads the song names from the buttons under the scroll panel, in their hierarchy order.
		return menu.createSongScrollPanel.GetComponentsInChildren<SongMenuButton>().Select(b => b.songName).ToArray();
	}
}
