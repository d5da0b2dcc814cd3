using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;
using Menu = NewMenuManager.Menu;

public class DataTests {
	static string SongFile(string name) => GlobalUtils.GetXMLSavePath(GameManager.songDataPath + name);

	static void BackToMenu() {
		GameManager.singleton.LoadMenu();
		TestGame.RunUntil(TestGame.MainMenuShown, "menu not shown");
	}

	[Fact]
	public void CreativeSongCreatedListedRenamedPlayedAndDeleted() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		NewMenuManager.singleton.ShowMenu(Menu.CreativeSongSelectionMenu);
		Assert.Equal(Menu.SongSettings, NewMenuManager.singleton.currentMenuType);
		var settings = NewSongSettings.singleton;
		settings.input.text = "My Song";
		settings.clubToggle.isOn = true;
		settings.OnSaveClick();
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && TestGame.IsLoaded(Scenes.Club), "new song not in the studio");
		Assert.Equal(GameModes.create, gm.currentGameMode);
		Assert.True(File.Exists(SongFile("My Song")));
		Assert.True(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));

		BackToMenu();
		NewMenuManager.singleton.ShowMenu(Menu.CreativeSongSelectionMenu);
		var songs = NewCreateSongMenu.singleton;
		Assert.Equal("My Song", songs.GetTopPosterName());
		Assert.Equal(12, songs.GetTopPosterBandScene());

		NewMenuManager.singleton.ShowMenu(Menu.SongSettings);
		settings = NewSongSettings.singleton;
		settings.SetEditExisting(true);
		settings.input.text = "Renamed";
		settings.arenaToggle.isOn = true;
		settings.OnSaveClick();
		Assert.False(File.Exists(SongFile("My Song")));
		Assert.Equal(13, GlobalUtils.DeserializeTextAssetFromPath<SongData>(SongFile("Renamed")).bandScene);
		Assert.Equal(new[] { "Renamed" }, gm.creativeGameData.songData.Keys.ToArray());
		Assert.Equal("Renamed", songs.GetTopPosterName());

		songs.LoadTopPosterToPlay();
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && TestGame.IsLoaded(Scenes.Arena), "song not played");
		Assert.True(GameManager.playingCreativeSong);
		Assert.Equal("Renamed", gm.currentSongName);

		BackToMenu();
		NewMenuManager.singleton.ShowMenu(Menu.CreativeSongSelectionMenu);
		NewMenuManager.singleton.ShowMenu(Menu.SongSettings);
		settings = NewSongSettings.singleton;
		settings.SetEditExisting(true);
		var level = gm.creativeGameData.songData["Renamed"].brainData[0].levels[GameManager.empty];
		level.complete = level.unlocked = true;
		settings.ClearPlayProgressClick();
		settings.ActuallyDelete();
		Assert.False(level.complete || level.unlocked);

		NewMenuManager.singleton.ShowMenu(Menu.SongSettings);
		settings.SetEditExisting(true);
		settings.DeleteSongClick();
		Assert.Equal(Menu.ConfirmSongMenu, NewMenuManager.singleton.currentMenuType);
		settings.ActuallyDelete();
		Assert.False(File.Exists(SongFile("Renamed")));
		Assert.Empty(gm.creativeGameData.songData);
		Assert.False(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		Assert.Equal(Menu.CreativeMenu, NewMenuManager.singleton.currentMenuType);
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
		gm.campaignGameData = null;
		gm.LoadCampaignData();
		campaign = (CampaignGameData)gm.campaignGameData;
		Assert.Equal(42, campaign.money);
		Assert.True(campaign.songData[GameManager.campaignSong2Name].complete);
		Assert.Equal(4, campaign.songData.Count);

		// The sign-in data store hands the campaign back as the text SaveGame sends it.
		SableHelper.singleton.dataStoreString = GlobalUtils.ProtoBufToString<GameData>(campaign);
		gm.campaignGameData = null;
		SableHelper.singleton.LoadFromDataStoreString();
		var back = Assert.IsType<CampaignGameData>(gm.campaignGameData);
		Assert.Equal(42, back.money);
		Assert.False(back.firstTimePlaying);
		Assert.True(back.songData[GameManager.campaignSong2Name].complete);
	}

	[Fact]
	public void ClearCampaignAndCreativeDataWithConfirmation() {
		TestGame.Boot();
		var buttons = Object.FindObjectsOfType<NewClearDataButton>().OrderBy(b => b.dataToClear).ToArray();
		Assert.All(buttons, b => Assert.False(b.button.interactable));

		TestGame.PlayedCampaign();
		TestGame.CompleteSong(GameManager.campaignSong1Name);
		GameManager.singleton.LoadGameMode(GameModes.create, "Song", false);
		ModularRobotsManager.singleton.SaveRobot(new CustomModRobData("Bot"));
		BackToMenu();
		var robots = ModularRobotsManager.singleton.robotSaveFullPath;
		Assert.True(GlobalUtils.XMLFileExists(GameManager.campaignSaveFileName) && GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		NewStoryMenu.singleton.UnlockPosters();
		Assert.False(NewStoryMenu.singleton.posters[1].locked);

		NewMenuManager.singleton.ShowMenu(Menu.DataMenu);
		buttons = Object.FindObjectsOfType<NewClearDataButton>().OrderBy(b => b.dataToClear).ToArray();
		Assert.Equal(new[] { DataToClear.Campaign, DataToClear.Creative }, buttons.Select(b => b.dataToClear));
		Assert.All(buttons, b => Assert.True(b.button.interactable));

		EventSystem.Click(buttons[0].gameObject);
		Assert.Equal(Menu.ConfirmDataMenu, NewMenuManager.singleton.currentMenuType);
		EventSystem.Click(Object.FindObjectOfType<NewConfirmDelete>().gameObject);
		Assert.False(GlobalUtils.XMLFileExists(GameManager.campaignSaveFileName));
		Assert.True(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		Assert.True(NewStoryMenu.singleton.posters[1].locked);
		Assert.Equal(Menu.DataMenu, NewMenuManager.singleton.currentMenuType);

		EventSystem.Click(buttons[1].gameObject);
		EventSystem.Click(Object.FindObjectOfType<NewConfirmDelete>().gameObject);
		Assert.False(GlobalUtils.XMLFileExists(GameManager.creativeSaveFileName));
		Assert.False(Directory.Exists(GameManager.singleton.creativeModeSongPath));
		Assert.False(Directory.Exists(robots));
	}
}
