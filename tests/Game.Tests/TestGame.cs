// Starts the game as the start does, in a fresh data folder, and runs its frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame {
	// A fresh persistent data folder, then the start's setup; frames run until the menu has loaded and shows.
	public static void Boot(bool toMenu = true) {
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		Environment.SetEnvironmentVariable("FIREBASE_DIR", Path.Combine(dir, "firebase"));
		DG.Tweening.DOTween.KillAll();
		ClearStaticEvents();
		GameStart.Setup();
		if (toMenu) {
			RunUntil(() => IsLoaded(Scenes.Menu) && IsLoaded(Scenes.VUNav) && !GameManager.singleton.loadingScreen.activeSelf, "menu did not load");
		}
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

	// Runs frames until the condition holds, failing after maxFrames.
	public static void RunUntil(Func<bool> cond, string what, int maxFrames = 1200) {
		Assert.True(Player.RunUntil(cond, maxFrames), what);
	}
}
