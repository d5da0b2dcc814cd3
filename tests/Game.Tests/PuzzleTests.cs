// Puzzle (job 14) and the `loop FILE` mode (job 3): loops load as the brain loads them, through
// GameManager.LoadPuzzle, and chips go from the tray onto the grid through InputScript.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PuzzleTests {
	const string Song = GameManager.campaignSong2Name;

	// A puzzle loop from text: preplaced chips "Type@x,y" with an optional "#threshold", "<input" and ">output"
	// signal shape, membranes "Mx,y,x,y", goals "length@x,y".
	static LevelData Loop(string chips, string goals = "", int budget = 300) {
		var ld = new LevelData("test") { isPuzzle = true, budget = budget, prePlacedChipThresholds = new int[128] };
		foreach (string c in chips.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			int[] n = Numbers(c);
			if (c[0] == 'M') {
				ld.SetMembrane(new Membrane(new Vector2(n[0], n[1]), new Vector2(n[2], n[3])));
				continue;
			}
			ld.SetPrePlacedChip(n[0], n[1], Enum.Parse<ChipTypes>(c.Split('@')[0]));
			if (n.Length > 2) {
				ld.prePlacedChipThresholds[n[0] + n[1] * 16] = n[2];
			}
			ld.SetSignalType(n[0], n[1], Shape(c, '<'), Shape(c, '>'));
		}
		foreach (string g in goals.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			int[] n = Numbers(g);
			ld.SetGoalData(n[1], n[2], n[0]);
		}
		return ld;
	}

	static int[] Numbers(string text) {
		return Regex.Matches(text, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
	}

	static SignalShapes Shape(string chip, char mark) {
		Match m = Regex.Match(chip, mark + @"(\w+)");
		return m.Success ? Enum.Parse<SignalShapes>(m.Groups[1].Value) : SignalShapes.Circle;
	}

	// Boots, opens the campaign song and its first channel's brain, and loads loop index of it as the brain's
	// loop button does; a given loop replaces that loop of the song.
	static GameLevelData Load(LevelData loop = null, string song = Song, int index = 0) {
		TestGame.Boot();
		var gm = GameManager.singleton;
		TestGame.PlayedCampaign();
		gm.LoadGameMode(GameModes.campaign, song, false);
		GameLevelData level = TestGame.SelectLoop(index);
		if (loop != null) {
			loop.name = level.name;
			gm.songData.loops[level.name] = loop;
		}
		TestGame.LoadPuzzle(level);
		return level;
	}

	static Chip At(int x, int y) {
		return Grid.singleton.chips[x, y];
	}

	[Fact]
	public void DraggingChipsFromTheTraySolvesACampaignLoop() {
		GameLevelData level = Load();
		var gm = GameManager.singleton;
		int money = ((CampaignGameData)gm.campaignGameData).money;
		Assert.False(TestGame.HasSound(UnitySynthTest.singleton.GetAudioSource(level.channel).clip));
		foreach (var (x, y) in new[] { (1, 1), (5, 3), (9, 5) }) {
			TestGame.DragFromTray(ChipTypes.S, x - 1, y);
			TestGame.DragFromTray(ChipTypes.E, x, y);
			Assert.True(At(x, y).atThreshold);
		}
		Assert.True(PuzzleManager.singleton.complete);
		Assert.True(PuzzleManager.singleton.winUI.activeSelf);
		Assert.Equal(300 - 3 * 50 - 3 * 10, PuzzleManager.singleton.score);
		Assert.True(level.complete);
		Assert.Equal(money + 120, ((CampaignGameData)gm.campaignGameData).money);
		// The powered note chips wrote their notes into the loop, which plays them from the next loop on.
		TestGame.RunUntil(() => TestGame.HasSound(UnitySynthTest.singleton.GetAudioSource(level.channel).clip), "the loop plays no notes", 2000);
		UnityEngine.EventSystems.EventSystem.Click(PuzzleManager.singleton.winUIButtons.transform.Find("Continue").gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !TestGame.IsLoaded(Scenes.Puzzle), "the brain did not open");
	}

	// What reaches the eighth-note chip at 5,4 (a goal far off keeps the puzzle open): each kind's output, the
	// receptors passing on what they get, thresholds 1-4, overload at 5, link distance and the straight-line rule.
	[Theory]
	[InlineData("S@4,4", 1, 1, true)]
	[InlineData("S@3,4 R@4,4", 1, 1, true)]
	[InlineData("S@3,4 X@4,4", 2, 2, true)]
	[InlineData("S@3,4 I@4,4", 1, -1, false)]
	[InlineData("S@3,4 I@4,4 S@4,3 S@4,5", 2, 1, false)]
	[InlineData("S@2,4 X@3,4 HR@4,4 M4,3,8,6", 2, 2, true)]
	[InlineData("S@4,2 X@5,2 VR@5,3 M4,3,8,6", 2, 2, true)]
	[InlineData("S@4,4 S@4,3 S@4,5", 3, 3, true)]
	[InlineData("S@4,4 S@4,3 S@4,5", 4, 3, false)]
	[InlineData("S@4,4 S@4,3 S@4,5 S@5,6", 4, 4, true)]
	[InlineData("S@4,4 S@4,3 S@4,5 S@5,6 S@5,2", 4, 5, true)]
	[InlineData("S@3,4", 1, 1, true)]
	[InlineData("S@5,6", 1, 1, true)]
	[InlineData("S@2,4", 1, 0, false)]
	[InlineData("S@3,5", 1, 0, false)]
	[InlineData("S@3,4 G@4,4", 1, 0, false)]
	[InlineData("S@5,6 G@5,5", 1, 0, false)]
	public void ChipsFireByTheRules(string senders, int threshold, int input, bool fires) {
		Load(Loop(senders + " E@5,4#" + threshold, "1@15,7"));
		Chip e = At(5, 4);
		Assert.Equal(input, e.currentThresholdValue);
		Assert.Equal(fires, e.atThreshold);
		Assert.Equal(input >= 5, e.overloaded);
	}

	// A Sqiamond input takes Square and Diamond signals; other shapes must match.
	[Theory]
	[InlineData(SignalShapes.Square, SignalShapes.Square, 1)]
	[InlineData(SignalShapes.Square, SignalShapes.Circle, 0)]
	[InlineData(SignalShapes.Square, SignalShapes.Sqiamond, 1)]
	[InlineData(SignalShapes.Diamond, SignalShapes.Sqiamond, 1)]
	[InlineData(SignalShapes.Circle, SignalShapes.Sqiamond, 0)]
	[InlineData(SignalShapes.Sqiamond, SignalShapes.Square, 0)]
	public void SignalShapesMustMatch(SignalShapes sent, SignalShapes required, int input) {
		Load(Loop("S@4,4>" + sent + " E@5,4<" + required, "1@15,7"));
		Assert.Equal(input, At(5, 4).currentThresholdValue);
	}

	// The last chip dragged onto the goal at 5,4 wins only when every goal holds its note's chip, powered and not
	// overloaded, no other note chip plays, and every placed chip is powered.
	[Theory]
	[InlineData("S@4,4", "", false, true)]
	[InlineData("S@4,4", "1@9,6", false, false)]
	[InlineData("S@4,4 S@8,1 E@9,1", "", false, false)]
	[InlineData("S@4,4 S@8,1 E@9,1", "2@9,1", false, false)]
	[InlineData("S@4,4", "", true, false)]
	[InlineData("S@4,4 S@4,3 S@4,5 S@5,6 S@5,2", "", false, false)]
	public void WinConditions(string chips, string goals, bool unpoweredRelay, bool wins) {
		Load(Loop(chips, "1@5,4 " + goals));
		if (unpoweredRelay) {
			TestGame.DragFromTray(ChipTypes.R, 12, 6);
			Assert.NotNull(At(12, 6));
		}
		TestGame.DragFromTray(ChipTypes.E, 5, 4);
		Assert.Equal(wins, PuzzleManager.singleton.complete);
		Assert.Equal(wins, PuzzleManager.singleton.winUI.activeSelf);
	}

	// The score is the budget less the chips taken from the tray; a star for each 100 counted up from 0 to the score,
	// odd or even, money for the first win, and achievements from 200 on.
	[Theory]
	[InlineData(250, 3, "threeStars overachiever")]
	[InlineData(210, 3, "threeStars")]
	[InlineData(110, 2, "")]
	[InlineData(111, 2, "")]
	public void ScoreStarsMoneyAndAchievements(int budget, int stars, string achievements) {
		SteamManager.SetInitializedForTest(true);
		try {
			Load(Loop("S@0,0", "1@1,0", budget));
			var data = (CampaignGameData)GameManager.singleton.campaignGameData;
			int money = data.money;
			TestGame.DragFromTray(ChipTypes.E, 1, 0);
			int score = budget - 10;
			Assert.Equal(score, PuzzleManager.singleton.score);
			Assert.Equal(money + score, data.money);
			WinPanelUI win = PuzzleManager.singleton.winUIScript;
			TestGame.RunUntil(() => win.finalScore.text == score.ToString(), "score was not counted up");
			Assert.Equal(stars, win.stars.Count(s => s.sprite == win.activeStarSprite));
			Assert.Equal(achievements, string.Join(" ", Steamworks.SteamUserStats.Achievements));
		} finally {
			SteamManager.SetInitializedForTest(false);
		}
	}

	// Placing a stimulus that spends the whole budget leaves nothing affordable: the retry panel shows, and its
	// button reloads the loop with a full tray.
	[Fact]
	public void EmptyTrayLosesAndRetryReloads() {
		Load(Loop("", "1@1,0", 50));
		TestGame.DragFromTray(ChipTypes.S, 0, 0);
		Assert.Equal(0, PuzzleManager.singleton.score);
		Assert.Empty(ChipSpawner.singleton.trayChips);
		Assert.True(PuzzleManager.singleton.loseUI.activeSelf);
		UnityEngine.EventSystems.EventSystem.Click(PuzzleManager.singleton.loseUI.transform.Find("Retry").gameObject);
		Assert.False(PuzzleManager.singleton.loseUI.activeSelf);
		Assert.Equal(50, PuzzleManager.singleton.score);
		Assert.Null(At(0, 0));
		Assert.True(ChipSpawner.singleton.TrayContainsChipType(ChipTypes.S));
	}

	// Mid-play, the play panel's Restart reloads the loop with a full tray and its Brain button goes back to the brain.
	[Fact]
	public void PlayPanelRestartsAndGoesBackToTheBrain() {
		Load(Loop("", "1@1,0"));
		TestGame.DragFromTray(ChipTypes.S, 0, 0);
		Assert.Equal(250, PuzzleManager.singleton.score);
		Transform panel = PuzzleManager.singleton.playCanvasGroup.transform;
		UnityEngine.EventSystems.EventSystem.Click(panel.Find("Restart").gameObject);
		Assert.Equal(300, PuzzleManager.singleton.score);
		Assert.Null(At(0, 0));
		UnityEngine.EventSystems.EventSystem.Click(panel.Find("Brain").gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !TestGame.IsLoaded(Scenes.Puzzle), "the brain did not open");
	}

	// Unpowered placed chips and overloaded chips burst on the second loop; a placed one comes back to the tray.
	[Fact]
	public void UnderAndOverStimulatedChipsBurst() {
		SteamManager.SetInitializedForTest(true);
		try {
			Load(Loop("S@4,4 S@4,3 S@4,5 S@5,6 S@5,2 E@5,4", "1@15,7"));
			TestGame.DragFromTray(ChipTypes.R, 12, 6);
			Assert.False(ChipSpawner.singleton.TrayContainsChipType(ChipTypes.R));
			TestGame.RunUntil(() => At(12, 6) == null && At(5, 4) == null, "chips did not burst", 3000);
			Assert.True(ChipSpawner.singleton.TrayContainsChipType(ChipTypes.R));
			Assert.Contains("thatsOneWayToDoIt", Steamworks.SteamUserStats.Achievements);
		} finally {
			SteamManager.SetInitializedForTest(false);
		}
	}

	// The first song is the tutorial: its window opens on the loop's first page and holds back the grid until
	// it is closed, explains the first chip that bursts unpowered, and the win panel shows no score.
	[Fact]
	public void TutorialWindowHoldsInputUntilClosed() {
		Load(null, GameManager.campaignSong1Name);
		TutorialWindow window = PuzzleManager.singleton.tutorialWindow;
		TestGame.RunUntil(() => window.myGameObject.activeSelf, "tutorial did not open");
		Assert.True(window.pagesParent.Find(GameManager.campaignSong1Name + " 0").GetChild(0).gameObject.activeSelf);
		TestGame.DragFromTray(ChipTypes.E, 1, 0);
		Assert.Null(At(1, 0));
		UnityEngine.EventSystems.EventSystem.Click(window.transform.Find("Next").gameObject);
		Assert.False(window.myGameObject.activeSelf);
		TestGame.DragFromTray(ChipTypes.E, 12, 6);
		TestGame.RunUntil(() => window.myGameObject.activeSelf, "the burst was not explained", 1500);
		Assert.True(window.pagesParent.Find("UnderStimulated").GetChild(0).gameObject.activeSelf);
		Assert.True(((CampaignGameData)GameManager.singleton.campaignGameData).seenTutorialChipUnderStimulated);
		UnityEngine.EventSystems.EventSystem.Click(window.transform.Find("Close").gameObject);
		foreach (var (x, y) in new[] { (1, 0), (5, 2), (9, 4) }) {
			TestGame.DragFromTray(ChipTypes.E, x, y);
		}
		Assert.True(PuzzleManager.singleton.complete);
		Assert.False(PuzzleManager.singleton.winUIScript.scorePanel.activeSelf);
	}

	// `loop FILE` starts with the loop as the puzzle and plays it: the overloaded chip bursts on the second loop.
	[Fact]
	public void LoopModeLoadsAndPlaysTheFile() {
		string dir = TestGame.TempDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Utils.GlobalUtils.SaveProtoBuf(Loop("S@4,4 S@4,3 S@4,5 S@5,6 S@5,2 E@5,4", "1@5,4"), "loop");
		string log = TestGame.RunStart(dir, 1500, "loop", Path.Combine(dir, "loop.xml"));
		Assert.Contains("Level Loaded: PUZZLE", log);
		Assert.Contains("chip overloaded", log);
	}

	// In loop mode (what `loop FILE` sets: no campaign loaded, the file's loop the song's only puzzle) a three-star
	// win shows the win panel, whose button quits the game.
	[Fact]
	public void SolvedLoopInLoopModeQuitsFromTheWinPanel() {
		GameLevelData loop = Load(Loop("S@0,0", "1@1,0"));
		var gm = GameManager.singleton;
		foreach (GameLevelData other in gm.currentGameData.brainData.SelectMany(b => b.levels.Values).Where(l => l != loop)) {
			other.complete = true;
			other.score = 200;
		}
		gm.currentGameMode = GameModes.loopCommandLineTest;
		gm.campaignGameData = null;
		string log = TestGame.ConsoleOf(() => {
			TestGame.DragFromTray(ChipTypes.E, 1, 0);
			Assert.True(PuzzleManager.singleton.winUI.activeSelf);
			UnityEngine.EventSystems.EventSystem.Click(PuzzleManager.singleton.winUIButtons.transform.Find("Continue").gameObject);
			Player.Frame();
		});
		Assert.True(Player.Quitting);
		Assert.DoesNotContain("Exception", log);
		// The whole song won, the studio would play on load; a new game starts without it.
		StudioManager.playOnLoad = false;
	}
}
