// The puzzle scene (Scenes.Puzzle): the grid, the chip tray with its prefabs and pools, the playhead, the score,
// win and lose panels and the tutorial window. Prefabs are blank placeholders carrying the components the code
// looks for; the camera (tagged MainCamera) is what PuzzleManager zooms and InputScript casts rays from.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	static partial void RegisterPuzzle();
	static partial void RegisterPuzzle() { builders[(int)Scenes.Puzzle] = BuildPuzzleScene; }

	// The grid lies 14 units in front of the camera's zoomed-in position, the tray below it, so both are in view.
	static readonly Vector3 puzzleGridPosition = new Vector3(0f, 0f, 14f);

	static void BuildPuzzleScene(Scene scene) {
		var cam = Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		// The pools keep their objects under this one, found by name, so they go when the scene unloads.
		Blank("Pool Parent");
		Add<LightLookAt>("LightLookAt");
		Add<TimerBar>("TimerBar");

		// The grid's own Chip is the placeholder for the inner columns of wide chips. Its collider gives the board's
		// bounds; it ignores raycasts, so a touch finds the chips on it.
		var grid = Add<Grid>("Grid");
		grid.transform.position = puzzleGridPosition;
		grid.gameObject.layer = 2;
		grid.gameObject.AddComponent<BoxCollider>().size = new Vector3(Grid.horizontalSlots, Grid.verticalSlots, 1f);
		grid.gameObject.AddComponent<Chip>();

		var label = Add<ChipDescriptionLabel>("ChipDescriptionLabel");
		label.label = label.gameObject.AddComponent<Text>();

		var puzzle = Add<PuzzleManager>("PuzzleManager");
		puzzle.cam = cam;
		puzzle.scoreUI = Blank("Score", puzzle.transform);
		puzzle.scoreUI.AddComponent<Text>();
		puzzle.coinAnim = puzzle.scoreUI.AddComponent<Animation>();
		puzzle.playCanvasGroup = Add<CanvasGroup>("Play", puzzle.transform);
		// Mid-play: restart the puzzle, or back to the brain without winning (winUI false).
		var restart = Add<RestartPuzzleButton>("Restart", puzzle.playCanvasGroup.transform);
		Button(restart.gameObject, restart.OnClick);
		var brain = Add<YouWinButton>("Brain", puzzle.playCanvasGroup.transform);
		Button(brain.gameObject, brain.OnClickLoadBrain);
		puzzle.loseUI = Blank("LosePanel", puzzle.transform);
		var retry = Add<RestartPuzzleButton>("Retry", puzzle.loseUI.transform);
		Button(retry.gameObject, retry.OnClick);

		var win = Add<WinPanelUI>("WinPanel", puzzle.transform);
		puzzle.winUI = win.gameObject;
		puzzle.winUIScript = win;
		win.activeStarSprite = new Sprite { name = "Star" };
		win.inactiveStarSprite = new Sprite { name = "Star Off" };
		win.stars = new Image[3];
		win.starFlashs = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			win.stars[i] = Add<Image>("Star " + i, win.transform);
			win.starFlashs[i] = Blank("Flash", win.stars[i].transform);
		}
		win.scorePanel = Blank("ScorePanel", win.transform);
		win.bankPanel = Blank("BankPanel", win.transform);
		win.finalScore = Add<Text>("FinalScore", win.scorePanel.transform);
		win.bestScore = Add<Text>("BestScore", win.scorePanel.transform);
		win.newHighScore = Add<Text>("NewHighScore", win.scorePanel.transform);
		win.bankScore = Add<Text>("Bank", win.bankPanel.transform);
		puzzle.winUIButtons = Add<CanvasGroup>("WinButtons", puzzle.transform).gameObject;
		var next = Add<YouWinButton>("Continue", puzzle.winUIButtons.transform);
		next.winUI = true;
		Button(next.gameObject, next.OnClickLoadBrain);
		var replay = Add<RestartPuzzleButton>("Replay", puzzle.winUIButtons.transform);
		Button(replay.gameObject, replay.OnClick);

		// Tutorial pages: a group for each puzzle of the tutorial song (song name and puzzle number), the loop
		// editor's, and the explanations of a burst chip. Shown one page at a time; Next pages on, Close shuts it.
		puzzle.tutorialCanvasGroup = Add<CanvasGroup>("Tutorial", puzzle.transform);
		var tutorial = Add<TutorialWindowCampaign>("TutorialWindow", puzzle.tutorialCanvasGroup.transform);
		tutorial.myGameObject = tutorial.gameObject;
		tutorial.pagesParent = Blank("Pages", tutorial.transform).transform;
		var groups = new System.Collections.Generic.List<string> { "LoopEditor", "OverStimulated", "UnderStimulated" };
		for (int i = 0; i < 10; i++) {
			groups.Add(GameManager.campaignSong1Name + " " + i);
		}
		foreach (string g in groups) {
			Blank("Page", Blank(g, tutorial.pagesParent).transform);
		}
		Button(Blank("Next", tutorial.transform), tutorial.NextPage);
		Button(Blank("Close", tutorial.transform), tutorial.Close);
		tutorial.gameObject.SetActive(false);
		puzzle.tutorialWindow = tutorial;

		BuildChipSpawner();
	}

	// The tray and the prefabs its pools instantiate. The prefabs sit under an inactive holder, as assets would.
	static void BuildChipSpawner() {
		var spawner = Add<ChipSpawner>("ChipSpawner");
		spawner.transform.position = puzzleGridPosition + new Vector3(0f, -6f, 0f);
		spawner.ChangeSignalTypeButtons = Blank("ChangeSignalTypeButtons", spawner.transform);
		var holder = Blank("Prefabs").transform;
		holder.gameObject.SetActive(false);

		spawner.sixteenthNoteChipPrefab = spawner.sixteenthNoteChipPrePlacedPrefab = ChipPrefab<SixteenthNoteChip>(holder, 1);
		spawner.eightNoteChipPrefab = spawner.eightNoteChipPrePlacedPrefab = ChipPrefab<EighthNoteChip>(holder, 1);
		spawner.quarterNoteChipPrefab = spawner.quarterNoteChipPrePlacedPrefab = ChipPrefab<QuarterNoteChip>(holder, 2);
		spawner.halfNoteChipPrefab = spawner.halfNoteChipPrePlacedPrefab = ChipPrefab<HalfNoteChip>(holder, 4);
		spawner.wholeNoteChipPrefab = spawner.wholeNoteChipPrePlacedPrefab = ChipPrefab<WholeNoteChip>(holder, 8);
		spawner.stimulusChipPrefab = spawner.stimulusChipPrePlacedPrefab = ChipPrefab<StimulusChip>(holder, 1);
		spawner.relayChipPrefab = spawner.relayChipPrePlacedPrefab = ChipPrefab<RelayChip>(holder, 1);
		spawner.excitatoryChipPrefab = spawner.excitatoryChipPrePlacedPrefab = ChipPrefab<ExcitatoryChip>(holder, 1);
		spawner.inhibitoryChipPrefab = spawner.inhibitoryChipPrePlacedPrefab = ChipPrefab<InhibitoryChip>(holder, 1);
		spawner.glialScarChipPrePlacedPrefab = ChipPrefab<GlialScarChip>(holder, 1);
		spawner.horizontalReceptorChipPrefab = spawner.horizontalReceptorChipPrePlacedPrefab = ChipPrefab<HorizontalReceptorChip>(holder, 1);
		spawner.verticalReceptorChipPrefab = spawner.verticalReceptorChipPrePlacedPrefab = ChipPrefab<VerticalReceptorChip>(holder, 1);

		var top = Add<ChipTop>("ChipTop", holder);
		top.explosionAnim = top.gameObject.AddComponent<SingleAnimationPlayable>();
		top.topGO = Blank("Top", top.transform);
		top.explosionGO = Blank("Explosion", top.transform);
		spawner.chipTopCirclePrefab = spawner.chipTopSquarePrefab = spawner.chipTopDiamondPrefab = spawner.chipTopStarPrefab = top.gameObject;
		spawner.chipTopCirclePreplacedPrefab = spawner.chipTopSquarePreplacedPrefab = spawner.chipTopDiamondPreplacedPrefab = spawner.chipTopStarPreplacedPrefab = top.gameObject;
		var shape = Blank("ReceptorShape", holder);
		spawner.receptorShapeCircle = spawner.receptorShapeSquare = spawner.receptorShapeDiamond = spawner.receptorShapeStar = shape;

		// Every cutout and arrow overlay is the same blank marker.
		var overlay = Blank("Overlay", holder);
		foreach (var f in typeof(ChipSpawner).GetFields()) {
			if (f.FieldType == typeof(GameObject) && (f.Name.StartsWith("chipConnectionOverlay") || f.Name.StartsWith("arrowOverlay"))) {
				f.SetValue(spawner, overlay);
			}
		}

		var quad = Add<Quad>("Quad", holder).gameObject;
		spawner.wrongNoteQuadPrefab = spawner.membraneCornerQuadPrefab = spawner.membraneEdgeQuadPrefab = quad;
		spawner.chipCostLabelPrefab = Add<Text>("ChipCost", holder).gameObject;

		var goal = Add<GoalNote>("GoalNote", holder);
		goal.spriteRenderer = goal.gameObject.AddComponent<SpriteRenderer>();
		goal.statusQuad = Add<Quad>("Status Quad", goal.transform);
		spawner.goalNotePrefab = goal.gameObject;

		// A connection draws a wire, a lightning bolt and a travelling particle.
		var connection = Add<Connection>("Connection", holder);
		connection.wire = Add<WireConnection>("Wire", connection.transform);
		connection.wire.quad = connection.wire.gameObject.AddComponent<Quad>();
		connection.wire.thisRenderer = connection.wire.GetComponent<Renderer>();
		connection.lightning = Add<LightningConnectionSprite>("Lightning", connection.transform);
		connection.particle = Add<ParticleConnectionSprite>("Particle", connection.transform);
		foreach (ConnectionSprite sprite in new ConnectionSprite[] { connection.lightning, connection.particle }) {
			sprite.gameObject.AddComponent<SpriteRenderer>();
			sprite.gameObject.AddComponent<Animator>();
		}
		spawner.connectionPrefab = connection.gameObject;
	}

	// A chip of the given width: its collider, model, decal, neuron and burst models, the anchor of its top shape,
	// four threshold indicators and, for wide chips, a contact point over each column.
	static GameObject ChipPrefab<T>(Transform holder, int width) where T : Chip {
		var chip = Add<T>(typeof(T).Name, holder);
		chip.gameObject.AddComponent<BoxCollider>().size = new Vector3(width, 1f, 1f);
		chip.chipModel = Blank("Model", chip.transform);
		chip.decalPlane = Blank("Decal", chip.transform);
		chip.neuronModel = Blank("Neuron", chip.transform);
		var explosion = Add<ChipExplosion>("Burst", chip.transform);
		explosion.chip = chip;
		explosion.anim = explosion.gameObject.AddComponent<SingleAnimationPlayable>();
		chip.chipExplosionAnimationModel = explosion.gameObject;
		chip.chipTopShapeParent = Blank("TopShape", chip.transform).transform;
		chip.thresholdIndicators = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++) {
			chip.thresholdIndicators[i] = Add<SpriteRenderer>("Threshold " + i, chip.transform);
		}
		if (width > 1) {
			chip.contactPoints = new GameObject[width];
			for (int i = 0; i < width; i++) {
				chip.contactPoints[i] = Blank("Contact " + i, chip.transform);
				chip.contactPoints[i].transform.localPosition = new Vector3(i - (width - 1) / 2f, 0f, 0f);
			}
		}
		var hr = chip as HorizontalReceptorChip;
		if (hr != null) {
			hr.leftShapeParent = Blank("Left", chip.transform).transform;
			hr.rightShapeParent = Blank("Right", chip.transform).transform;
		}
		var vr = chip as VerticalReceptorChip;
		if (vr != null) {
			vr.topShapeParent = Blank("Top", chip.transform).transform;
			vr.bottomShapeParent = Blank("Bottom", chip.transform).transform;
		}
		return chip.gameObject;
	}
}
