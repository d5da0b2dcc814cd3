// Cutscenes (job 15) and the arena show (job 16), from GameManager.LoadCutscene as the story menu's first play calls it.
using UnityEngine;
using Xunit;

public class CutsceneTests {
	static CutsceneSequenceManager StartIntro() {
		TestGame.Boot();
		GameManager.singleton.LoadCutscene(0);
		TestGame.RunUntil(() => CutsceneSequenceManager.SingletonExists() && TestGame.IsLoaded(Scenes.Arena), "the intro and its arena did not load");
		return CutsceneSequenceManager.singleton;
	}

	// Song 1's brain 0 loads and, on the first play, opens its first loop's puzzle; leaving the brain logs nothing.
	static void AssertInSong1Brain() {
		string log = TestGame.ConsoleOf(() => {
			TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !TestGame.IsLoaded(Scenes.Cutscene), "song 1's brain did not load");
			Assert.Equal(GameModes.campaign, GameManager.singleton.currentGameMode);
			Assert.Equal(GameManager.campaignSong1Name, GameManager.singleton.currentSongName);
			Assert.Equal(0, GameManager.singleton.currentBrainIndex);
			TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Puzzle) && !TestGame.IsLoaded(Scenes.Brain) && !GameManager.singleton.loadingScreen.activeSelf, "the first loop did not open");
		});
		Assert.Equal(0, PuzzleManager.singleton.loadedLevel.levelIndex);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void Cutscene0StepsThroughItsStepsToSong1Brain() {
		var sequence = StartIntro();
		Assert.Equal(0, sequence.currentStep);
		// The line is read out in full, then the step waits for the reader's end before moving on.
		TestGame.RunUntil(() => TTSReader.singleton.currentWords == GameStart.IntroLine1, "line 1 was not read");
		Assert.Equal(0, sequence.currentStep);
		TestGame.RunUntil(() => sequence.currentStep == 1, "reading done did not advance");
		TestGame.RunUntil(() => sequence.currentStep == 2, "the show did not end");
		TestGame.RunUntil(() => TTSReader.singleton.currentWords == GameStart.IntroLine2, "line 2 was not read");
		AssertInSong1Brain();
	}

	// Skip ends the cutscene at once in song 1's brain, back goes to the menu; either restores time when paused.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SkipOrBackWhilePausedLeavesTheCutscene(bool skip) {
		StartIntro();
		var controls = Object.FindObjectOfType<CutsceneControls>();
		controls.TogglePaused();
		Assert.Equal(0f, Time.timeScale);
		if (skip) {
			controls.SkipCutscene();
			Assert.Equal(GameManager.campaignSong1Name, GameManager.singleton.currentSongName);
		} else {
			controls.BackToMenu();
		}
		Assert.Equal(1f, Time.timeScale);
		if (skip) {
			AssertInSong1Brain();
		} else {
			TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Menu) && !TestGame.IsLoaded(Scenes.Cutscene), "the menu did not load");
		}
	}

	// Quitting mid-cutscene takes the scene's objects down before the managers they use.
	[Fact]
	public void QuittingDuringTheCutsceneLogsNoException() {
		StartIntro();
		string log = TestGame.ConsoleOf(Application.Quit);
		Assert.True(Player.Quitting);
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void ArenaShowPlaysItsSongWithLightsLasersFlaresAndCrowd() {
		var sequence = StartIntro();
		TestGame.RunUntil(() => sequence.currentStep == 1, "the show did not start");
		Assert.True(TestGame.PlaysSound(SFXManager.SFX.m1CutsceneCrowd));
		var show = ArenaEventHelper.singleton;
		var arena = ArenaManager.singleton;
		Assert.True(show.isPlaying);
		Assert.All(arena.laserManager.lasers, l => Assert.True(l.activeSelf));
		Assert.All(arena.stageFlares, f => Assert.True(f.isPlaying));
		var aim = arena.stageLights[0].transform.rotation;
		// The song starts after the robots' wind-up, and the robots get its notes.
		TestGame.RunUntil(() => UnitySynthTest.singleton.timerAudioSource.isPlaying, "the song did not start");
		TestGame.RunUntil(() => show.robots[0].robotAnimator.anim.GetFloat("noteSpeed") > 0, "the robots got no notes");
		Assert.NotEqual(aim, arena.stageLights[0].transform.rotation);
		TestGame.RunUntil(() => !arena.stageFlares[0].isPlaying && !arena.stageFlares[1].isPlaying, "the flares did not stop");
		TestGame.RunUntil(() => sequence.currentStep == 2, "the show did not end");
		Assert.All(arena.laserManager.lasers, l => Assert.False(l.activeSelf));
	}

	// In the studio, the arena's lasers, smoke and stage lights follow the song's play and stop.
	[Fact]
	public void StudioPlayInTheArenaFiresLightsAndLasers() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		gm.LoadGameMode(GameModes.campaign, GameManager.campaignSong1Name, false);
		gm.songData.bandScene = (int)Scenes.Arena;
		gm.LoadStudio();
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && ArenaManager.SingletonExists() && !gm.loadingScreen.activeSelf, "the studio did not load in the arena");
		var arena = ArenaManager.singleton;
		var aim = arena.stageLights[1].transform.rotation;
		StudioManager.singleton.PlaySong(true);
		Assert.All(arena.laserManager.lasers, l => Assert.True(l.activeSelf));
		Assert.True(arena.stageSmoke[0].isPlaying);
		Player.Run(30);
		Assert.NotEqual(aim, arena.stageLights[1].transform.rotation);
		StudioManager.singleton.PlaySong(false);
		Assert.All(arena.laserManager.lasers, l => Assert.False(l.activeSelf));
		Assert.False(arena.stageSmoke[0].isPlaying);
		Assert.All(arena.spotLights, l => Assert.False(l.transform.GetChild(0).gameObject.activeSelf));
	}
}
