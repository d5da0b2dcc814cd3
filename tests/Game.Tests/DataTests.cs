/*
 * Drives the creative song menus, the campaign save and the data menu's clear buttons through UI
 * clicks and GameManager calls, then checks the song XML files, the save files and the in-memory
 * game data after each step. Each test first boots the game with TestGame.Boot. The helpers find
 * buttons by their child path under a MenuCanvas and click them through the EventSystem, so a
 * renamed child object breaks the lookup. Songs are saved as XML under GameManager.songDataPath
 * and shown as posters by NewCreateSongMenu, while creative and campaign progress go to separate
 * save files.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;
using Menu = NewMenuManager.Menu;

public class DataTests {
	/// <summary>
	/// Full path of a song's XML file, the same path that the save, rename and delete checks below
	/// test for.
	/// </summary>
	static string SongFile(string name) => GlobalUtils.GetXMLSavePath(GameManager.songDataPath + name);

	static void BackToMenu() {
		GameManager.singleton.LoadMenu();
		// Loading the menu takes frames, so the test waits for the main menu before it shows any
		// other menu.
		TestGame.RunUntil(TestGame.MainMenuShown, "menu not shown");
	}

	static NewMenuManager Menus => NewMenuManager.singleton;
	static NewCreateSongMenu Songs => NewCreateSongMenu.singleton;

	static void Click(MenuCanvas canvas, string path) {
		// Transform.Find takes a slash-separated child path, as in "SongOptions/Play"; a missing
		// child gives null, and the click then throws.
		EventSystem.Click(canvas.transform.Find(path).gameObject);
	}

	// Names the song on the song settings and saves it, as its field and Save button do.
	static void SaveSong(string name) {
		NewSongSettings.singleton.input.text = name;
		// For a new song, the Save click also starts loading the studio, so callers wait for that
		// scene before going on.
		Click(Menus.songSettingsMenu, "Save");
	}

	[Fact]
	public void CreativeSongCreatedListedRenamedPlayedAndDeleted() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		Click(Menus.mainMenu, "Create");
		Click(Menus.creativeMenu, "Songs");
		// With no creative songs yet, the Songs button opens the song settings to create one
		// instead of a song list.
		Assert.Equal(Menu.SongSettings, Menus.currentMenuType);
		NewSongSettings.singleton.clubToggle.isOn = true;
		SaveSong("My Song");
		// The club toggle picks the stage scene that loads beside the studio for this song.
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && TestGame.IsLoaded(Scenes.Club), "new song not in the studio");
		Assert.Equal(GameModes.create, gm.currentGameMode);
		Assert.True(File.Exists(SongFile("My Song")));
		// A first save writes both the song's own XML file and the creative save file.
		Assert.True(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));

		BackToMenu();
		Menus.ShowMenu(Menu.CreativeSongSelectionMenu);
		Assert.Equal("My Song", Songs.GetTopPosterName());
		// The poster reports the stage as a band scene number, here 12 after the club toggle.
		Assert.Equal(12, Songs.GetTopPosterBandScene());

		Click(Menus.creativeSongSelectionMenu, "Settings");
		Assert.Equal("My Song", NewSongSettings.singleton.input.text);
		NewSongSettings.singleton.arenaToggle.isOn = true;
		SaveSong("Renamed");
		// Saving under a new name removes the old file rather than leaving a copy beside it, and
		// renames the key in the creative data.
		Assert.False(File.Exists(SongFile("My Song")));
		Assert.Equal(13, GlobalUtils.DeserializeTextAssetFromPath<SongData>(SongFile("Renamed")).bandScene);
		Assert.Equal(new[] { "Renamed" }, gm.creativeGameData.songData.Keys.ToArray());
		Assert.Equal("Renamed", Songs.GetTopPosterName());

		// New Song after a song's settings creates a song beside it.
		Click(Menus.creativeMenu, "NewSong");
		SaveSong("Fresh Tune");
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio), "second song not in the studio");
		// The keys are sorted so that the check does not depend on the dictionary's order.
		Assert.Equal(new[] { "Fresh Tune", "Renamed" }, gm.creativeGameData.songData.Keys.OrderBy(k => k).ToArray());
		BackToMenu();
		Menus.ShowMenu(Menu.CreativeSongSelectionMenu);
		// A click on the top poster shows the next one.
		string top = Songs.GetTopPosterName();
		TestGame.ClickPoster(Songs.posterParent, top);
		string next = Songs.GetTopPosterName();
		Assert.NotEqual(top, next);

		// (the posters' order is the files' write times, which two saves a few milliseconds apart may share)
		Click(Menus.creativeSongSelectionMenu, "SongOptions/Play");
		// bandScene holds a Scenes value, so this cast gives the stage scene that the play must
		// load.
		var stage = (Scenes)gm.creativeGameData.songData[next].bandScene;
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && TestGame.IsLoaded(stage), "song not played");
		Assert.True(GameManager.playingCreativeSong);
		Assert.Equal(next, gm.currentSongName);

		BackToMenu();
		Menus.ShowMenu(Menu.CreativeSongSelectionMenu);
		string edited = Songs.GetTopPosterName();
		// The empty slot of brain 0 is marked done by hand so that clearing play progress has
		// something to reset.
		var level = gm.creativeGameData.songData[edited].brainData[0].levels[GameManager.empty];
		level.complete = level.unlocked = true;
		Click(Menus.creativeSongSelectionMenu, "Settings");
		// (its button is for songs with puzzles done; this one has none, so its handler is called)
		NewSongSettings.singleton.ClearPlayProgressClick();
		Click(Menus.confirmSongMenu, "Confirm");
		// The same level object is checked, so the clear resets it in place rather than swapping
		// in a new one.
		Assert.False(level.complete || level.unlocked);

		Click(Menus.creativeSongSelectionMenu, "Settings");
		Click(Menus.songSettingsMenu, "DeleteSong");
		Assert.Equal(Menu.ConfirmSongMenu, Menus.currentMenuType);
		Click(Menus.confirmSongMenu, "Confirm");
		Assert.False(File.Exists(SongFile(edited)));
		// Only the song that was not deleted remains, whichever of the two was on top.
		Assert.Equal(new[] { "Fresh Tune", "Renamed" }.Where(n => n != edited), gm.creativeGameData.songData.Keys.ToArray());
		Assert.Equal(Menu.CreativeSongSelectionMenu, Menus.currentMenuType);
	}

	// The profanity filter refuses a name with a bad word at the start of a word, nothing else.
	[Theory]
	[InlineData("Holy SHITSTORM", false)]
	[InlineData("Scunthorpe Nights", true)]
	public void SongNameWithBadWordIsRefused(string name, bool created) {
		TestGame.Boot();
		NewMenuManager.singleton.ShowMenu(Menu.SongSettings);
		var settings = NewSongSettings.singleton;
		settings.input.text = name;
		settings.OnSaveClick();
		Assert.Equal(created ? name : "", settings.input.text);
		Assert.Equal(created ? GameModes.create : GameModes.campaign, GameManager.singleton.currentGameMode);
	}

	[Fact]
	public void CampaignProgressSavedAndLoadedBack() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		gm.LoadCampaignData();
		gm.SaveGame();
		Assert.False(GlobalUtils.XMLFileExists(GameManager.campaignSaveFileName)); // not during the first play

		var campaign = TestGame.PlayedCampaign();
		campaign.money = 42;
		campaign.songData[GameManager.campaignSong2Name].complete = true;
		gm.SaveGame();
		// With the data set to null, the values below can only come from the save file that
		// LoadCampaignData reads.
		gm.campaignGameData = null;
		gm.LoadCampaignData();
		campaign = (CampaignGameData)gm.campaignGameData;
		Assert.Equal(42, campaign.money);
		Assert.True(campaign.songData[GameManager.campaignSong2Name].complete);
		// The reload still holds all four campaign songs.
		Assert.Equal(4, campaign.songData.Count);

		// The sign-in data store hands the campaign back as the text SaveGame sends it.
		SableHelper.singleton.dataStoreString = GlobalUtils.ProtoBufToString<GameData>(campaign);
		gm.campaignGameData = null;
		// LoadFromDataStoreString parses dataStoreString back into campaignGameData; IsType also
		// proves that the GameData base comes back as the CampaignGameData subtype.
		SableHelper.singleton.LoadFromDataStoreString();
		var back = Assert.IsType<CampaignGameData>(gm.campaignGameData);
		Assert.Equal(42, back.money);
		// firstTimePlaying comes back false, as it was in the played campaign, so the round trip
		// keeps this flag as well as money and completion.
		Assert.False(back.firstTimePlaying);
		Assert.True(back.songData[GameManager.campaignSong2Name].complete);
	}

	[Fact]
	public void ClearCampaignAndCreativeDataWithConfirmation() {
		TestGame.Boot();
		var buttons = Object.FindObjectsOfType<NewClearDataButton>().OrderBy(b => b.dataToClear).ToArray();
		// Before any save exists, both clear buttons are disabled.
		Assert.All(buttons, b => Assert.False(b.button.interactable));

		TestGame.PlayedCampaign();
		TestGame.CompleteSong(GameManager.campaignSong1Name);
		GameManager.singleton.LoadGameMode(GameModes.create, "Song", false);
		ModularRobotsManager.singleton.SaveRobot(new CustomModRobData("Bot"));
		BackToMenu();
		var robots = ModularRobotsManager.singleton.robotSaveFullPath;
		// A completed campaign song and a saved robot give both the campaign and the creative
		// clear something to remove.
		Assert.True(GlobalUtils.XMLFileExists(GameManager.campaignSaveFileName) && GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		NewStoryMenu.singleton.UnlockPosters();
		Assert.False(NewStoryMenu.singleton.posters[1].locked);

		NewMenuManager.singleton.ShowMenu(Menu.DataMenu);
		buttons = Object.FindObjectsOfType<NewClearDataButton>().OrderBy(b => b.dataToClear).ToArray();
		// Sorting by the enum puts campaign first and creative second, the order the button
		// indexes below rely on.
		Assert.Equal(new[] { DataToClear.Campaign, DataToClear.Creative }, buttons.Select(b => b.dataToClear));
		Assert.All(buttons, b => Assert.True(b.button.interactable));

		// Each clear goes through the confirm menu, whose delete button is found by its type.
		EventSystem.Click(buttons[0].gameObject);
		Assert.Equal(Menu.ConfirmDataMenu, NewMenuManager.singleton.currentMenuType);
		EventSystem.Click(Object.FindObjectOfType<NewConfirmDelete>().gameObject);
		Assert.False(GlobalUtils.XMLFileExists(GameManager.campaignSaveFileName));
		Assert.True(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		// Clearing the campaign locks the story posters again and leaves the creative save
		// untouched.
		Assert.True(NewStoryMenu.singleton.posters[1].locked);
		Assert.Equal(Menu.DataMenu, NewMenuManager.singleton.currentMenuType);

		EventSystem.Click(buttons[1].gameObject);
		EventSystem.Click(Object.FindObjectOfType<NewConfirmDelete>().gameObject);
		Assert.False(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		// Clearing creative data also removes the song folder and the saved robots' folder, not
		// only the save file.
		Assert.False(Directory.Exists(GameManager.singleton.creativeModeSongPath));
		Assert.False(Directory.Exists(robots));
	}
}
