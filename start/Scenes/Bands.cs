// The band scenes (build indices 11-14: Basement, Club, Arena, Space), the environments the studio and cutscenes
// load: each holds the stage bounds the robots stand in (BandBounds).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameStart {
	static partial void RegisterBands();
	static partial void RegisterBands() {
		builders[(int)Scenes.Basement] = BuildBandScene;
		builders[(int)Scenes.Club] = BuildBandScene;
		builders[(int)Scenes.Arena] = BuildBandScene;
		builders[(int)Scenes.Space] = BuildBandScene;
	}

	// The arena's show (ArenaManager, ArenaEventHelper and their lights) is added by its own file.
	static partial void BuildArenaShow(Scene scene);

	static void BuildBandScene(Scene scene) {
		// The stage: the robots' slots must stay inside it (RobotSlot.CheckBounds) and stand on its floor.
		// Kept out of raycasts (layer 2), so clicks reach the robot slots inside it.
		var bounds = Add<BandBounds>("BandBounds");
		bounds.gameObject.layer = 2;
		bounds.transform.position = new Vector3(0.5f, 0f, 6.5f);
		bounds.collider = bounds.gameObject.AddComponent<BoxCollider>();
		bounds.collider.center = new Vector3(0f, 2f, 0f);
		bounds.collider.size = new Vector3(10f, 4f, 6f);
		if (scene.buildIndex == (int)Scenes.Arena) {
			BuildArenaShow(scene);
		}
	}
}
