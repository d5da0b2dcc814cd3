// The start: plays Unity's part when the game is launched. Builds the scenes (GameStart), leaves the command line
// as it is (GameManager reads `song FILE` / `loop FILE`) and runs frames until Application.Quit(), or for
// GAME_FRAMES frames when that environment variable is set.
using System;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		GameStart.Setup();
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
