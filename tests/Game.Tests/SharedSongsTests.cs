// Shared songs through the Firebase stand-in (job 29), Steam Workshop (job 30; achievements are in
// PuzzleTests), Everyplay (job 31).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;
using Menu = NewMenuManager.Menu;

public class SharedSongsTests {
	const string Host = "songs-app-00000.firebaseio.example";
	static CreativeGameData Creative => (CreativeGameData)GameManager.singleton.creativeGameData;

	// The shared database as its stand-in keeps it.
	static JObject Db() {
		string file = Path.Combine(Environment.GetEnvironmentVariable("FIREBASE_DIR"), Host + ".json");
		return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
	}

	// A new creative song with its band scene, once its studio has loaded, and a loop (so it can be published); then
	// back in the menu (which saves it), the creative songs menu. The posters go by the files' write times, which
	// the file system keeps in ticks of some milliseconds: the new song's saves come a user's pause after the last
	// song's.
	static void CreateSong(string name, int bandScene) {
		var gm = GameManager.singleton;
		gm.LoadGameMode(GameModes.create, name, true, bandScene);
		System.Threading.Thread.Sleep(50);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && !gm.loadingScreen.activeSelf, "studio did not load");
		// Its first slot's loop, as the loop editor stores a new one.
		var level = new GameLevelData("Loop 1", 0, 0) { data = new LevelData("Loop 1") };
		gm.currentGameData.brainData[0].levels.Add(level.name, level);
		gm.songData.channels[0].levels[0] = level.name;
		gm.LoadMenu();
		TestGame.RunUntil(TestGame.MainMenuShown, "menu not shown");
		NewMenuManager.singleton.ShowMenu(Menu.CreativeSongSelectionMenu);
	}

	// Publishes the top poster's song as its button does and waits until its data is up; gives its key.
	static string Publish() {
		string name = NewCreateSongMenu.singleton.GetTopPosterName();
		Click("Publish");
		TestGame.RunUntil(() => NewCreateSongMenu.singleton.publishButtonText.text == "Published", "song not published");
		return FirebaseHelper.singleton.GetSongKey(name);
	}

	// Clicks a button of the creative songs' options.
	static void Click(string name) {
		EventSystem.Click(NewCreateSongMenu.singleton.songOptionsParent.transform.Find(name).gameObject);
	}

	// Clicks the top poster of the creative songs, which shows the next one.
	static void ClickTopPoster() {
		TestGame.ClickPoster(NewCreateSongMenu.singleton.posterParent, NewCreateSongMenu.singleton.GetTopPosterName());
	}

	static string[] Shown() {
		return DownloadSongsFirebase.singleton.posterParent.GetComponentsInChildren<CreatePoster>().Select(p => p.songName).ToArray();
	}

	[Fact]
	public void PublishedSongIsListedDownloadedWithItsRobotAndDeleted() {
		TestGame.Boot();
		SteamManager.SetInitializedForTest(true, "Ada");
		try {
			ModularRobotsManager.singleton.SaveRobot(new CustomModRobData("Drummer"));
			Creative.labRobots[1] = "Drummer";
			CreateSong("Shared Song", 12);
			string key = Publish();
			Assert.Equal(key, Creative.publishedSongKeys["Shared Song"]);
			JObject db = Db();
			Assert.Equal("Shared Song", (string)db["songs"][key]["songName"]);
			Assert.Equal("Ada", (string)db["songs"][key]["userName"]);
			Assert.NotNull(db["songData"][key]);

			// Gone here, it comes back from the latest songs under its name, with its robot.
			GameManager.singleton.DeleteCreativeModeSong("Shared Song");
			ModularRobotsManager.singleton.DeleteRobot("Drummer");
			NewMenuManager.singleton.ShowMenu(Menu.CreativeMenu);
			EventSystem.Click(NewMenuManager.singleton.creativeMenu.transform.Find("SharedSongs").gameObject);
			TestGame.RunUntil(() => DownloadSongsFirebase.singleton.GetTopPosterName() == "Shared Song", "song not listed");
			Assert.Equal("By Ada", DownloadSongsFirebase.singleton.posterParent.GetComponentInChildren<CreatePoster>().artistNameText.text);
			EventSystem.Click(DownloadSongsFirebase.singleton.songOptionsParent.transform.Find("Download").gameObject);
			TestGame.RunUntil(() => NewMenuManager.singleton.currentMenuType == Menu.CreativeSongSelectionMenu, "song not downloaded");
			Assert.Equal("Shared Song", NewCreateSongMenu.singleton.GetTopPosterName());
			Assert.Equal(12, NewCreateSongMenu.singleton.GetTopPosterBandScene());
			Assert.True(File.Exists(GlobalUtils.GetXMLSavePath(GameManager.robotDataPath + "Drummer")));

			Click("DeletePublished");
			TestGame.RunUntil(() => !Creative.publishedSongKeys.ContainsKey("Shared Song"), "song not deleted");
			Assert.Null(Db()["songs"]?[key]);
			Assert.Null(Db()["songData"]?[key]);
		} finally {
			SteamManager.SetInitializedForTest(false);
		}
	}

	// Republishing uploads the poster's own song, not the one loaded last.
	[Fact]
	public void RepublishingUploadsThatSong() {
		TestGame.Boot();
		CreateSong("Club Song", 12);
		CreateSong("Arena Song", 13);
		ClickTopPoster();
		string club = Publish();
		ClickTopPoster();
		Publish();
		ClickTopPoster();
		Assert.Equal("Update published song", NewCreateSongMenu.singleton.publishButtonText.text);
		Assert.Equal(club, Publish());
		var uploaded = GlobalUtils.ProtoBufFromString<SongDataWithRobots>((string)Db()["songData"][club]);
		Assert.Equal(12, uploaded.songData.bandScene);
	}

	// Other players' songs, oldest first: 12 make three pages (5, 5, 2); song 5 is featured.
	[Fact]
	public void LatestSongsPageForwardAndBackAndFeaturedSongsShow() {
		TestGame.Boot();
		var songs = SimpleFirebaseUnity.Firebase.CreateNew(Host).Child("songs");
		for (int i = 1; i <= 12; i++) {
			var meta = new Dictionary<string, object> { { "songName", "Song " + i }, { "bandScene", 11 }, { "numLoops", 1 }, { "numPuzzles", 0 } };
			if (i == 5) {
				meta["featured"] = 1;
			}
			songs.Push(meta);
		}
		NewMenuManager.singleton.ShowMenu(Menu.DownloadSongs);
		var list = DownloadSongsFirebase.singleton;
		Action<string, int, int, int> page = (button, number, first, last) => {
			if (button != null) {
				EventSystem.Click(list.transform.Find(button).gameObject);
			}
			var names = Enumerable.Range(first, last - first + 1).Select(i => "Song " + i);
			TestGame.RunUntil(() => list.pageNumber.text == "page " + number && Shown().SequenceEqual(names), "page " + number + " not shown");
		};
		page(null, 1, 8, 12);
		Assert.False(list.previousButton.interactable);
		// A click on the top poster shows the next one.
		string top = list.GetTopPosterName();
		TestGame.ClickPoster(list.posterParent, top);
		Assert.NotEqual(top, list.GetTopPosterName());
		page("Next", 2, 3, 7);
		page("Next", 3, 1, 2);
		Assert.False(list.nextButton.interactable);
		page("Previous", 2, 3, 7);
		Assert.True(list.nextButton.interactable && list.previousButton.interactable);
		page("Previous", 1, 8, 12);

		list.transform.Find("Lists/Featured").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		TestGame.RunUntil(() => Shown().SequenceEqual(new[] { "Song 5" }), "featured song not shown");
	}

	// The creative songs' Workshop button: without Steam it creates and uploads nothing; with Steam an item is
	// created, then uploaded under the created id.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SteamWorkshopCreatesAndUploadsOnlyWithSteam(bool steam) {
		TestGame.Boot();
		SteamManager.SetInitializedForTest(steam);
		try {
			CreateSong("Workshop Song", 11);
			Click("Workshop");
			Player.Run(2);
			Assert.Equal(steam ? 1 : 0, SteamUGC.Items.Count);
			NewCreateSongMenu.singleton.songOptionsParent.GetComponentInChildren<SteamWorkshop>().UploadItem("Song", "A song", "content", "preview.png", "first");
			Player.Run(2);
			Assert.Equal(steam ? new[] { "Song first 1" } : new string[0],
				SteamUGC.Items.Values.Select(i => i.Title + " " + i.ChangeNote + " " + i.Submissions).ToArray());
		} finally {
			SteamManager.SetInitializedForTest(false);
		}
	}

	// Everyplay records a studio play and offers to share it, and shows the game's videos, only where supported.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EveryplayRecordsSharesAndShowsVideosOnlyWhereSupported(bool supported) {
		TestGame.Boot();
		var gm = GameManager.singleton;
		TestGame.PlayedCampaign();
		gm.LoadGameMode(GameModes.campaign, GameManager.campaignSong1Name);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && !gm.loadingScreen.activeSelf, "studio did not load");
		Everyplay.SetSupportedForTest(supported);
		try {
			StudioManager.singleton.PlaySong(true);
			Assert.Equal(supported, Everyplay.IsRecording());
			Player.Run(10);
			StudioManager.singleton.PlaySong(false);
			Assert.False(Everyplay.IsRecording());
			GameManager.singleton.LoadMenu();
			TestGame.RunUntil(TestGame.MainMenuShown, "menu not shown");
			EventSystem.Click(NewMenuManager.singleton.mainMenu.transform.Find("WatchVideos").gameObject);
			Assert.Equal(supported ? new[] { "sharing", "/feed/game" } : new string[0], Everyplay.Shown);
			Assert.Equal(supported ? GameManager.campaignSong1Name : null, Everyplay.Metadata.GetValueOrDefault("songName"));
		} finally {
			Everyplay.SetSupportedForTest(false);
		}
	}
}
