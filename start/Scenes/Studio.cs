// The Studio scene (build index 4): StudioManager with its five robot slots, studio camera, UI (play button,
// completion labels, timeline) and the robot managers; and the robot and instrument prefabs that Resources loads.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	/// <summary>
	/// Registers the Studio scene builder under its scene index and passes
	/// StudioParts.RegisterRobotPrefabs to Player.Build. BuildStudioScene lays out a camera tagged
	/// MainCamera and the two robot managers on one object. It then adds one RobotSlot and one
	/// ChannelCompletionLabel per UnitySynthTest.INSTRUMENTS channel, and a canvas whose UIParent
	/// holds the play button and the timeline. StudioParts keeps the robot and instrument names in
	/// one index order, so each name is both a manager entry and the end of the Resources path its
	/// prefab is registered under.
	/// </summary>
	static partial void RegisterStudio();
	static partial void RegisterStudio() {
		builders[(int)Scenes.Studio] = BuildStudioScene;
		Player.Build(StudioParts.RegisterRobotPrefabs);
	}

	static void BuildStudioScene(Scene scene) {
		var cam = Add<Camera>("Studio Camera");
		cam.gameObject.tag = "MainCamera";
		cam.transform.position = new Vector3(0.5f, 2f, -2f);

		var singles = Add<SingleInstrumentRobotsManager>("SingleInstrumentRobotsManager");
		singles.robotNames = StudioParts.singleRobotNames;
		// The multiple-instrument manager shares the singles' GameObject; both name arrays come
		// from StudioParts in the same index order.
		var multiples = singles.gameObject.AddComponent<MultipleInstrumentRobotManager>();
		multiples.instrumentNames = StudioParts.instrumentNames;

		var studio = Add<StudioManager>("StudioManager");
		studio.robots = new RobotSlot[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			// Each slot's robotIndex equals its position in studio.robots, from 0 to INSTRUMENTS -
			// 1.
			var slot = Add<RobotSlot>("RobotSlot " + i);
			slot.gameObject.AddComponent<BoxCollider>();
			slot.gameObject.AddComponent<SimpleProceduralCube>();
			slot.robotIndex = i;
			slot.detailMaskColorTexture = new Texture2D(1, 1);
			studio.robots[i] = slot;
		}

		// A 1920×1080 root; every channel label gets it as canvasRectTransform.
		var canvas = StudioParts.Rect("Canvas", null, new Vector2(1920, 1080));
		studio.UIParent = Blank("UIParent", canvas);
		studio.canvasGroup = studio.UIParent.AddComponent<CanvasGroup>();
		var play = Add<StudioPlaySongButton>("PlaySongButton", studio.UIParent.transform);
		play.label = Add<Text>("Label", play.transform);
		Button(play.gameObject, play.OnClick);

		// The not-playing labels sit directly under the canvas, outside UIParent, so the
		// CanvasGroup on UIParent does not affect them.
		studio.songNotPlayingUI = Blank("SongNotPlayingUI", canvas);
		studio.songCompletionLabel = Add<SongCompletionLabel>("SongCompletionLabel", studio.songNotPlayingUI.transform);
		studio.songCompletionLabel.label = studio.songCompletionLabel.gameObject.AddComponent<Text>();
		studio.channelCompletionlabels = new ChannelCompletionLabel[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			var label = Add<ChannelCompletionLabel>("ChannelCompletionLabel " + i, studio.songNotPlayingUI.transform);
			label.channel = i;
			label.label = label.gameObject.AddComponent<Text>();
			label.labelRectTranform = (RectTransform)label.transform;
			label.canvasRectTransform = canvas;
			studio.channelCompletionlabels[i] = label;
		}

		// The timeline is 1200×40 and lives under UIParent, so it follows that CanvasGroup.
		var timeLine = StudioParts.Rect("TimeLine", studio.UIParent.transform, new Vector2(1200, 40)).gameObject.AddComponent<StudioTimeLine>();
		studio.timeLine = timeLine;
		timeLine.thisGameObject = timeLine.gameObject;
		timeLine.slider = Add<Slider>("Playhead", timeLine.transform);
		timeLine.completionSlider = Add<Slider>("Completion", timeLine.transform);
		timeLine.dividerParent = StudioParts.Rect("Dividers", timeLine.transform, Vector2.zero);
		// The lone divider is switched off, so it does not show unless code turns it on.
		timeLine.divider = StudioParts.Rect("Divider", timeLine.transform, Vector2.zero).gameObject;
		timeLine.divider.SetActive(false);
	}
}

// Blank placeholders for the studio and its robots.
static class StudioParts {
	// SingleInstrumentRobotsManager.robotNames and MultipleInstrumentRobotManager.instrumentNames, by the bank's
	// `band` and `modular` indices (0 lead, 1 drums, 2 guitar, 3 keys, 4 bass).
	public static readonly string[] singleRobotNames = { "leadBot", "drumBot", "guitarBot", "keysBot", "bassBot" };
	/// <summary>
	/// Index i here matches index i in singleRobotNames: 0 keytar goes with leadBot, 1 eDrum goes
	/// with drumBot.
	/// </summary>
	public static readonly string[] instrumentNames = { "keytar", "eDrum", "guitar", "piano", "bass" };

	public static RectTransform Rect(string name, Transform parent, Vector2 size) {
		var rt = GameStart.Add<RectTransform>(name, parent);
		rt.sizeDelta = size;
		return rt;
	}

	// A box standing on the origin, as a robot's model.
	static void Model(Transform parent, Vector3 size) {
		var cube = GameStart.Add<SimpleProceduralCube>("Model", parent);
		// Raising the cube by half its height puts its base on the parent's origin: for a height
		// of 1.6 its centre is at 0.8 and it spans 0 to 1.6.
		cube.transform.localPosition = new Vector3(0f, size.y / 2, 0f);
		cube.gameObject.AddComponent<MeshRenderer>();
		// Rebuild gets the sizes in y, x, z order.
		cube.Rebuild(size.y, size.x, size.z);
	}

	/// <summary>
	/// Adds a Unity Animator on a new child, then the RobotAnimator subtype beside it, with "dance"
	/// as its only trigger.
	/// </summary>
	static T Animator<T>(string name, Transform parent) where T : RobotAnimator {
		var anim = GameStart.Add<Animator>(name, parent).gameObject.AddComponent<T>();
		anim.danceAnimationTriggers = new[] { "dance" };
		return anim;
	}

	// Instruments/Single/<robot name>: a robot with an animator per LOD and a zoom point; and
	// Instruments/Multiple/<instrument>: child 0 and 1 are the LOD0/LOD1 instrument models with their body animators.
	public static void RegisterRobotPrefabs() {
		for (int i = 0; i < singleRobotNames.Length; i++) {
			var robot = GameStart.Add<SingleInstrumentRobot>(singleRobotNames[i]);
			Model(robot.transform, new Vector3(0.8f, 1.6f, 0.8f));
			// Index 1 is drumBot, the only robot whose two LOD animators are DrummerAnimator.
			if (i == 1) {
				robot.robotAnimatorLOD0 = Animator<DrummerAnimator>("LOD0", robot.transform);
				robot.robotAnimatorLOD1 = Animator<DrummerAnimator>("LOD1", robot.transform);
			} else {
				robot.robotAnimatorLOD0 = Animator<RobotAnimator>("LOD0", robot.transform);
				robot.robotAnimatorLOD1 = Animator<RobotAnimator>("LOD1", robot.transform);
			}
			var zoom = GameStart.Blank("Zoom", robot.transform);
			zoom.transform.localPosition = new Vector3(0, 1.3f, 0);
			// Set by field name through SetSerialized; the zoom point is 1.3 above the robot's
			// base.
			GameStart.SetSerialized(robot, "zoomTransform", zoom.transform);
			Resources.Register("Instruments/Single/" + singleRobotNames[i], robot.gameObject);
		}
		for (int i = 0; i < instrumentNames.Length; i++) {
			var instrument = GameStart.Blank(instrumentNames[i]);
			// Adding LOD0 before LOD1 makes them child 0 and child 1 of the instrument.
			for (int lod = 0; lod < 2; lod++) {
				var body = GameStart.Add<ModularRobotBody>("LOD" + lod, instrument.transform);
				body.danceAnimationTriggers = new[] { "dance" };
				body.gameObject.AddComponent<Animator>();
				Model(body.transform, new Vector3(0.8f, 1.6f, 0.8f));
			}
			Resources.Register("Instruments/Multiple/" + instrumentNames[i], instrument);
		}
	}
}
