// SABLE sign-in, cloud save and metrics (job 28) against the portal stand-in (stubs/SablePortal), which
// the game finds through server.conf in its data folder. The sign-in menu is driven as its buttons would.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Castle;
using SablePortal;
using UnityEngine;
using Xunit;

public class SableTests : IDisposable {
	const string Email = "student@example.org", Password = "band";
	readonly PortalServer portal;

	public SableTests() {
		string accounts = Path.Combine(TestGame.TempDir(), "accounts.json");
		File.WriteAllText(accounts, "{\"accounts\":[{\"email\":\"" + Email + "\",\"password\":\"" + Password + "\",\"course_sections\":[{\"id\":\"7\",\"name\":\"Music\"}]}]}");
		portal = new PortalServer(accounts);
		portal.Start();
	}

	public void Dispose() {
		portal.Stop();
	}

	// Boots with a server.conf naming the stand-in, then opens the sign-in menu as the options menu's button does.
	NewSableUIMenu BootToSignIn() {
		TestGame.Boot(false);
		cmConfiguration.Write(cmFactory.getLocalAppDataLocation(), new cmConfiguration {
			Server = cmConfiguration.ServerType.SABLEv2, AuthenticationURL = portal.AuthenticationURL, AssignmentURL = portal.AssignmentURL,
			MetricURL = portal.MetricURL, ForgotPasswordURL = portal.ForgotPasswordURL, DataSaveURL = portal.DataSaveURL });
		TestGame.RunUntil(TestGame.MainMenuShown, "main menu not shown");
		NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.SableMenu);
		Player.Frame();
		return NewSableUIMenu.singleton;
	}

	static cmWebConnectionInterface Connection {
		get { return CastleSetup.get().castleConnection; }
	}

	// Runs frames until the condition holds; replies come from the network, so this waits in real time.
	static void Await(Func<bool> cond, string what) {
		var clock = Stopwatch.StartNew();
		while (!cond()) {
			Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), what);
			Player.Frame();
			Thread.Sleep(1);
		}
	}

	static void SignIn(NewSableUIMenu menu, string email, string password) {
		menu.email.text = email;
		menu.password.text = password;
		menu.LoginButtonSelected();
		Assert.Equal(cmWebConnectionState.ATTEMPT_AUTH, Connection.AuthenticationStatus);
		Await(() => Connection.AuthenticationStatus != cmWebConnectionState.ATTEMPT_AUTH, "no sign-in reply");
		Player.Frame();
	}

	[Theory]
	[InlineData(true, "wrong", cmWebConnectionState.AUTH_FAILED, "login failed")]
	[InlineData(false, Password, cmWebConnectionState.CANNOT_FIND_SERVER, "Could not connect to server\n Check Internet")]
	public void FailedSignInIsShown(bool serverUp, string password, cmWebConnectionState state, string shown) {
		var menu = BootToSignIn();
		if (!serverUp) portal.Stop();
		SignIn(menu, Email, password);
		Assert.Equal(state, Connection.AuthenticationStatus);
		Assert.Contains(shown, menu.retryStatusText.text);
		Assert.True(menu.loginControlsParent.activeSelf);
		Assert.False(SableHelper.singleton.LoggedInToSable());
	}

	[Fact]
	public void BlankFieldsAreRejectedWithoutARequest() {
		var menu = BootToSignIn();
		menu.email.text = Email;
		menu.password.text = "  ";
		menu.LoginButtonSelected();
		Assert.Equal(cmWebConnectionState.NOT_AUTHENTICATED, Connection.AuthenticationStatus);
		Assert.Contains("login failed", menu.retryStatusText.text);
	}

	[Fact]
	public void CampaignIsSavedToThePortalAndComesBackAfterSigningInAgain() {
		var menu = BootToSignIn();
		var game = GameManager.singleton;
		var posters = NewStoryMenu.singleton.posters;
		Assert.True(posters[1].locked);
		SignIn(menu, Email, Password);
		Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, Connection.AuthenticationStatus);
		Assert.Equal("logged in as\n" + Email, menu.statusText.text);
		Assert.Equal("7", Connection.CourseSectionID);
		Await(() => NewMenuManager.singleton.currentMenuType == NewMenuManager.Menu.MainMenu, "data store list not loaded");

		// Starting a campaign song asks the portal for an assignment attempt.
		game.LoadCampaignData();
		string song = NewMenuManager.singleton.GetSongNameAtIndex(0, game.campaignGameData);
		game.LoadGameMode(GameModes.campaign, song, false);
		Await(() => SableHelper.singleton.HasAssignmentID() && !Connection.AssignmentID.StartsWith("New"), "no assignment attempt");
		string attempt = Connection.AssignmentID;

		// The first song complete, then saved to the portal instead of the local file.
		TestGame.PlayedCampaign().money = 123;
		TestGame.CompleteSong(song);
		game.SaveGame();
		Await(() => portal.StoredData(attempt) != null, "campaign not stored");
		Assert.False(File.Exists(Utils.GlobalUtils.GetXMLSavePath(GameManager.campaignSaveFileName)));

		// The options menu's Sable button tells who is signed in; the sign-in menu offers to log out.
		NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.OptionsMenu);
		Player.Frame();
		Assert.Equal("logged in as\n" + Email, UnityEngine.Object.FindObjectOfType<SableLoginStateUILabel>().text.text);
		NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.SableMenu);
		Player.Frame();
		Assert.True(menu.logoutControlsParent.activeSelf);
		menu.LogoutButtonSelected();
		Assert.False(SableHelper.singleton.LoggedInToSable());
		Assert.Null(game.campaignGameData);
		Assert.True(menu.loginControlsParent.activeSelf);

		SignIn(menu, Email, Password);
		Await(() => game.campaignGameData != null && ((CampaignGameData)game.campaignGameData).money == 123, "campaign not loaded back");
		Assert.False(((CampaignGameData)game.campaignGameData).firstTimePlaying);
		Assert.False(posters[1].locked);
		Assert.True(posters[2].locked);
		Await(() => NewMenuManager.singleton.currentMenuType == NewMenuManager.Menu.MainMenu, "menu not back");
	}

	// Plays a campaign song as the story menu does and waits for its assignment attempt.
	static string PlayCampaignSong(string song) {
		GameManager.singleton.LoadGameMode(GameModes.campaign, song, false);
		Await(() => SableHelper.singleton.HasAssignmentID() && !Connection.AssignmentID.StartsWith("New"), "no assignment attempt");
		return Connection.AssignmentID;
	}

	[Fact]
	public void EachSongHasItsOwnAttemptWhereItsPuzzleAnswersGo() {
		var menu = BootToSignIn();
		SignIn(menu, Email, Password);
		Await(() => NewMenuManager.singleton.currentMenuType == NewMenuManager.Menu.MainMenu, "data store list not loaded");
		// An event before there is an assignment attempt waits for one.
		string early = "early" + Guid.NewGuid().ToString("N");
		cmManager.AddEvent(early, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, string.Empty, "x");
		GameManager.singleton.LoadCampaignData();
		string first = PlayCampaignSong(GameManager.campaignSong1Name);
		Await(() => portal.Metrics.Any(m => m.AttemptId == first && (string)m.Metric["id"] == early), "waiting metric not sent");

		// The next song gets its own attempt, under its own rubric (the start's site is production).
		string attempt = PlayCampaignSong(GameManager.campaignSong2Name);
		Assert.NotEqual(first, attempt);
		var sable = SableHelper.singleton;
		Assert.Equal(CastleSetup.cogentSite.PRODUCTION, CastleSetup.get().site);
		Assert.Contains(portal.Attempts, a => a.Id == first && a.Email == Email && a.RubricVersionId == sable.song1ProductionRubricVersionID);
		Assert.Contains(portal.Attempts, a => a.Id == attempt && a.Email == Email && a.RubricVersionId == sable.song2ProductionRubricVersionID);

		// Two puzzles of the song, each retried as the restart button does, answer into the song's attempt.
		foreach (int loop in new[] { 0, 1 }) {
			TestGame.LoadPuzzle(TestGame.SelectLoop(loop));
			PuzzleManager.singleton.ReloadPuzzle();
		}
		Func<string[]> retried = () => portal.Metrics.Where(m => m.AttemptId == attempt && (string)m.Metric["value"] == "retry").Select(m => (string)m.Metric["id"]).Distinct().ToArray();
		Await(() => retried().Length == 2, "no metric per puzzle");
		Assert.All(retried(), id => Assert.StartsWith("CydedorS2P", id));
	}

	// A click on the Castle window at a castle-space point (top-left origin), then the typed text to the focused window.
	static void ClickAndType(int x, int y, string text = "") {
		TestGame.CastleMouse(x, y, true);
		Input.SetMouseButton(0, false);
		Input.SetInputString(text);
		Player.Run(2);
	}

	[Fact]
	public void CastleLoginWindowSignsInAndLoadsTheNextLevel() {
		BootToSignIn();
		SableAuthStartup startup = null;
		Player.Build(() => {
			startup = new GameObject("SableAuthStartup").AddComponent<SableAuthStartup>();
			startup.windowMgr = cuiWindowManager_Unity.get();
			startup.setup = CastleSetup.get();
		});
		Player.Frame();
		Assert.Same(startup.windowMgr.getTopWindow(), cuiWindowManager_Unity.get().getTopWindow());
		var login = startup.windowMgr.getTopWindow().getWindowByName("Login");
		var status = (cuiTextControl)login.getWindowByName("Status");
		int x = login.ScreenPos.x, y = login.ScreenPos.y;
		int level = Application.loadedLevel;

		ClickAndType(x + 110, y + 15, Email);
		ClickAndType(x + 110, y + 45, "wrong");
		ClickAndType(x + 220, y + 105);
		Await(() => status.Value.StartsWith("Sign-in failed"), "no failure shown");
		Assert.Equal(level, Application.loadedLevel);

		ClickAndType(x + 110, y + 45, "\b\b\b\b\b" + Password);
		ClickAndType(x + 220, y + 105);
		Await(() => login.Parent == null, "login window not closed");
		Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, Connection.AuthenticationStatus);
		TestGame.RunUntil(() => Application.loadedLevel == level + 1, "next level not loaded");
	}

	[Fact]
	public void ForgotPasswordOpensThePortalPage() {
		var menu = BootToSignIn();
		Assert.Contains("OpenURL: " + portal.ForgotPasswordURL, TestGame.ConsoleOf(menu.ForgotPasswordSelected));
	}
}
