// The start: plays Unity's part when the game is launched. Builds the scenes (GameStart), leaves the command line
// as it is (GameManager reads `song FILE` / `loop FILE`) and runs frames until Application.Quit(), or for
// GAME_FRAMES frames when that environment variable is set. `scene NAME` plays the persistent scene with the editor
// scene NAME, as the editor does.
using System;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		if (args.Length == 2 && args[0] == "scene") {
			if (!GameStart.editorScenes.ContainsKey(args[1])) {
				Console.Error.WriteLine("no scene " + args[1] + "; scenes: " + string.Join(", ", GameStart.editorScenes.Keys));
				return 1;
			}
			GameStart.Setup(args[1]);
		} else {
			GameStart.Setup();
		}
		string frames = Environment.GetEnvironmentVariable("GAME_FRAMES");
		if (!string.IsNullOrEmpty(frames)) {
			Player.Run(int.Parse(frames));
		} else {
			while (!Player.Quitting) {
				Player.Frame();
			}
		}
		return 0;
	}
}
