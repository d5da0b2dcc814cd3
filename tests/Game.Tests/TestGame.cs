// Starts the game as the start does, in a fresh data folder, and runs its frames.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame {
	// A fresh persistent data folder, then the start's setup; frames run until the menu has loaded and shows its
	// main page.
	public static void Boot(bool toMenu = true, string editorScene = null) {
		string dir = TempDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Environment.SetEnvironmentVariable("FIREBASE_DIR", Path.Combine(dir, "firebase"));
		DG.Tweening.DOTween.KillAll();
		ClearStaticEvents();
		GameStart.Setup(editorScene);
		if (toMenu) {
			RunUntil(() => MainMenuShown() && IsLoaded(Scenes.VUNav) && !GameManager.singleton.loadingScreen.activeSelf, "menu did not load");
		}
	}

	// Opens the editor scene beside the persistent scene, as the start's `scene NAME` does; GameManager takes its
	// editor path (no menu).
	public static void OpenScene(string name) {
		Boot(false, name);
		RunUntil(() => SceneManager.GetSceneByName(name).isLoaded && GameManager.singleton.editorTest, name + " did not open");
	}

	// A new game process starts with no handlers on the game's (and the synth's) static events; the last test's
	// torn-down objects may not have unsubscribed theirs.
	static void ClearStaticEvents() {
		var types = typeof(GameManager).Assembly.GetTypes().Append(typeof(CSharpSynth.Sequencer.MidiSequencer));
		foreach (Type t in types) {
			foreach (var e in t.GetEvents(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				t.GetField(e.Name, BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
			}
		}
	}

	public static bool IsLoaded(Scenes scene) {
		return SceneManager.GetSceneByBuildIndex((int)scene).isLoaded;
	}

	public static bool MainMenuShown() {
		return IsLoaded(Scenes.Menu) && NewMenuManager.SingletonExists() && NewMenuManager.singleton.currentMenu == NewMenuManager.singleton.mainMenu;
	}

	// Runs frames until the condition holds, failing after maxFrames.
	public static void RunUntil(Func<bool> cond, string what, int maxFrames = 1200) {
		Assert.True(Player.RunUntil(cond, maxFrames), what);
	}

	public static string TempDir() {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Runs the start as its own process on a data folder for some frames; gives what it logged.
	public static string RunStart(string dataDir, int frames, params string[] args) {
		var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
		foreach (string a in args) {
			start.ArgumentList.Add(a);
		}
		start.Environment["GAME_DATA_DIR"] = dataDir;
		start.Environment["GAME_FRAMES"] = frames.ToString();
		using (var game = Process.Start(start)) {
			var errors = game.StandardError.ReadToEndAsync();
			string log = game.StandardOutput.ReadToEnd() + errors.Result;
			game.WaitForExit();
			Assert.True(game.ExitCode == 0, log);
			return log;
		}
	}

	// What the action writes to the console, where the engine stand-in logs.
	public static string ConsoleOf(Action action) {
		var console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public static bool HasSound(AudioClip clip) {
		return Samples(clip).Any(s => s != 0);
	}

	static float[] Samples(AudioClip clip) {
		var data = new float[clip.samples];
		clip.GetData(data, 0);
		return data;
	}

	// Whether one of SFXManager's players is playing that effect's sound (what a player makes of its parameters).
	public static bool PlaysSound(SFXManager.SFX sfx) {
		var reference = new GameObject("Reference").AddComponent<SfxrAudioPlayer>();
		reference.PlaySoundWithParameters(SFXManager.singleton.soundEffects[sfx]);
		float[] expected = Samples(reference.audioSource.clip);
		UnityEngine.Object.Destroy(reference.gameObject);
		return SFXManager.singleton.GetComponentsInChildren<SfxrAudioPlayer>().Any(p => p.audioSource.isPlaying && Samples(p.audioSource.clip).SequenceEqual(expected));
	}

	// Clicks the poster of that song among the posters under the parent.
	public static void ClickPoster(Transform posterParent, string songName) {
		UnityEngine.EventSystems.EventSystem.Click(posterParent.GetComponentsInChildren<CreatePoster>().Single(p => p.songName == songName).gameObject);
	}

	public static void PressKey(KeyCode key) {
		Input.SetKey(key, true);
		Player.Frame();
		Input.SetKey(key, false);
		Player.Frame();
	}

	// Presses the mouse at one screen point, moves to another and lets go, a frame each.
	public static void Drag(Vector3 from, Vector3 to) {
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		Player.Frame();
		Input.mousePosition = to;
		Player.Frame();
		Input.SetMouseButton(0, false);
		Player.Frame();
	}

	// Drags the tray's chip of that type onto the slot (its left column) of the puzzle grid.
	public static void DragFromTray(ChipTypes type, int x, int y) {
		Chip chip = ChipSpawner.singleton.trayChips[type];
		Camera cam = Camera.main;
		Drag(cam.WorldToScreenPoint(chip.transform.position), cam.WorldToScreenPoint(Grid.singleton.slots[x, y] + new Vector3((chip.width - 1) / 2f, 0f, 0f)));
		Player.Run(2);
	}

	// One frame with the left button held or not, the pointer at a Castle-space point (top-left origin).
	public static void CastleMouse(int x, int y, bool down) {
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		Input.SetMouseButton(0, down);
		Player.Frame();
	}

	// The campaign as after its first play, which goes through cutscene 0 and saves nothing.
	public static CampaignGameData PlayedCampaign() {
		GameManager.singleton.LoadCampaignData();
		var campaign = (CampaignGameData)GameManager.singleton.campaignGameData;
		campaign.firstTimePlaying = false;
		return campaign;
	}

	public static void CompleteSong(string song) {
		foreach (var brain in GameManager.singleton.campaignGameData.songData[song].brainData) {
			foreach (var level in brain.levels.Values) {
				level.complete = true;
			}
		}
	}

	// A saved creative song of that name holding the song data.
	public static void AddCreativeSong(string name, SongData sd) {
		GameManager.singleton.LoadCreativeData();
		Utils.GlobalUtils.SaveProtoBuf(sd, GameManager.songDataPath + name);
		GameManager.singleton.creativeGameData.songData.Add(name, new GameSongData(sd, name));
	}

	// Selects loop index of channel 0's brain of the current song, as the brain's loop button does.
	public static GameLevelData SelectLoop(int index) {
		var gm = GameManager.singleton;
		gm.currentBrainIndex = 0;
		gm.brainGD = gm.currentGameData.brainData[0];
		gm.brainSelectedIndex = index;
		return gm.brainGD.GetGameLevelData(index);
	}

	// Loads the loop as a puzzle and runs until it can be played: the camera's zoom (0.75 s) ends before the
	// cubes' (1 s), which shows the play UI.
	public static void LoadPuzzle(GameLevelData level) {
		var gm = GameManager.singleton;
		gm.LoadPuzzle(level);
		RunUntil(() => IsLoaded(Scenes.Puzzle) && PuzzleManager.singleton.loadedLevel == level && !WelrorioCubes.singleton.zoomingIn
			&& !gm.loadingScreen.activeSelf, "puzzle did not load");
	}
}
