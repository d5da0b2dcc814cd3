// The robot editor's pieces. Persistent scene: ModularRobotsManager with its assets (one body type "toon" with two
// styles, part data, blank body/part prefabs, the default robots from Resources/DefaultRobots). Menu scene: the lab
// robots (ModularRobotLoader) and the RobotEditor canvas objects ModularRobotCustomizeUI references.
using System.Collections.Generic;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	const string robotBodyType = "toon";
	static readonly string[] robotStyles = { "classic", "chrome" };
	// Each part (child) and the body parent it goes under.
	static readonly string[][] robotParts = {
		new[] { "head", "character_Head" }, new[] { "torso", "character_Spine" },
		new[] { "arm_L", "character_LeftArm" }, new[] { "arm_R", "character_RightArm" } };
	// The customizable parts and the parents each one changes.
	static readonly string[][] robotCustomParts = {
		new[] { "Head", "character_Head" }, new[] { "Arms", "character_LeftArm", "character_RightArm" } };
	static readonly string[] defaultRobotNames = { "Bolt", "Widget", "Sprocket", "Gizmo", "Rivet" };

	// The menu scene gets the robot editor after its own content (call after RegisterMenu).
	static void RegisterRobotEditor() {
		System.Action<Scene> menu;
		builders.TryGetValue((int)Scenes.Menu, out menu);
		builders[(int)Scenes.Menu] = scene => {
			if (menu != null) {
				menu(scene);
			}
			BuildRobotEditor(scene);
		};
	}

	// Persistent scene: the manager and the robot assets.
	static void AddModularRobotsManager() {
		var manager = Add<ModularRobotsManager>("ModularRobotsManager");
		// Prefabs the pools clone, kept inactive.
		var prefabs = Blank("Prefabs", manager.transform);
		prefabs.SetActive(false);

		// The body: its part parents (the skeleton, named modRob_<type>_<parent>) under the spine.
		var body = Blank("modRob_" + robotBodyType, prefabs.transform);
		var bodyScript = body.AddComponent<ModularRobotBody>();
		body.AddComponent<Animator>();
		var parentTransforms = new List<PartParentTransforms>();
		Transform spine = null;
		foreach (var part in robotParts.OrderBy(p => p[1] != "character_Spine")) {
			var t = Blank("modRob_" + robotBodyType + "_" + part[1], spine ?? body.transform).transform;
			spine = spine ?? t;
			parentTransforms.Add(new PartParentTransforms { name = t.name, transform = t });
		}
		bodyScript.partParentTransforms = parentTransforms.ToArray();

		var structs = ScriptableObject.CreateInstance<BodyTypeStructs>();
		structs.bodyTypes = new List<BodyType> { new BodyType {
			name = robotBodyType, styles = robotStyles.ToList(), defaultStyle = robotStyles[0], prefab = body } };
		SetSerialized(manager, "bodyTypeStructs", structs);

		var customParts = ScriptableObject.CreateInstance<ModRobCustomizableParts>();
		customParts.parts = robotCustomParts.Select(p => new ModRobCustomizableParts.customizableParts {
			name = p[0], partParentsToChange = p.Skip(1).ToArray() }).ToArray();
		SetSerialized(manager, "customizablePartData", customParts);

		manager.parentData = ScriptableObject.CreateInstance<ModRobParentData>();
		manager.parentData.pairs = robotParts.Select(p => new ModRobParentData.childParentPair {
			childName = p[0], parentName = p[1] }).ToArray();

		// One blank part prefab per style and part, where ModularRobot loads it.
		foreach (var style in robotStyles) {
			foreach (var part in robotParts) {
				string name = style + "_" + part[0];
				Resources.Register("ModRobParts/" + robotBodyType + "/" + part[0] + "/" + name, new GameObject(name));
			}
		}

		manager.modRobPrefab = Blank("modRob", prefabs.transform);
		manager.modRobPrefab.AddComponent<ModularRobot>();
		manager.defaultModRobots = defaultRobotNames.Select(n => Resources.Load<TextAsset>("DefaultRobots/" + n)).ToArray();
	}

	// Menu scene: the five lab robots and the robot editor.
	static void BuildRobotEditor(Scene scene) {
		var lab = Blank("RobotLab");
		var positions = new GameObject[5];
		var robots = new List<ModularRobot>();
		for (int i = 0; i < 5; i++) {
			positions[i] = Blank("RobotPosition " + i, lab.transform);
			robots.Add(Add<ModularRobot>("LabRobot " + i, lab.transform));
		}
		var loader = Add<ModularRobotLoader>("ModularRobotLoader", lab.transform);
		SetSerialized(loader, "modRobData", new CustomModRobData[5]);
		loader.robotPositions = positions;
		loader.modRobs = robots;

		var ui = Add<ModularRobotCustomizeUI>("RobotEditor");
		ui.canvas = Blank("RobotEditorCanvas", ui.transform);
		var canvas = ui.canvas.transform;
		ui.hsvPicker = Add<HSVPicker>("ColorPicker", canvas);
		ui.backButton = Blank("BackButton", canvas);
		Button(ui.backButton, ui.PrevStep);
		ui.nextButton = Blank("NextButton", canvas);
		Button(ui.nextButton, ui.NextStep);
		ui.switchRobotButtons = Blank("SwitchRobotButtons", canvas);
		StepButtons(ui.switchRobotButtons.transform, "Robot", ui.NextRobotIndex, ui.PrevRobotIndex);
		ui.robotIndexName = Add<Text>("RobotName", canvas);
		ui.stepUIParents = new[] { Blank("Step0", canvas), Blank("Step1", canvas), Blank("Step2", canvas) };
		var step0 = ui.stepUIParents[0].transform;
		var step1 = ui.stepUIParents[1].transform;
		var step2 = ui.stepUIParents[2].transform;
		ui.bodyTypeText = Add<Text>("BodyType", step0);
		ui.bodyStyleText = Add<Text>("BodyStyle", step0);
		StepButtons(step0, "BodyType", ui.NextBodyType, ui.PrevBodyType);
		StepButtons(step0, "BodyStyle", ui.NextBodyStyle, ui.PrevBodyStyle);
		ui.bodyPartText = Add<Text>("BodyPart", step1);
		ui.bodyPartStyleText = Add<Text>("BodyPartStyle", step1);
		StepButtons(step1, "BodyPart", ui.NextPart, ui.PrevPart);
		StepButtons(step1, "BodyPartStyle", ui.NextPartStyle, ui.PrevPartStyle);
		Button(Blank("Randomize", step1), ui.RandomizeRobotParts);

		// The clickable parts of the one body type, named as the customizable parts.
		var partParent = Add<ModularPartParentUI>("ClickableParts_" + robotBodyType, lab.transform);
		partParent.partUIs = robotCustomParts.Select(p => {
			var partUI = Add<ModularPartUI>(p[0], partParent.transform);
			partUI.partParent = partParent;
			return partUI;
		}).ToArray();
		ui.clickableBodyParts = new[] { partParent.gameObject };
		ui.clickableUIParents = new[] { partParent };

		ui.nameInputField = Add<InputField>("NameInput", step2);
		var toggle = Add<RectTransform>("SavedRobotToggle", ui.transform).gameObject;
		toggle.SetActive(false);
		var savedToggle = toggle.AddComponent<SavedRobotToggle>();
		savedToggle.toggle = toggle.AddComponent<Toggle>();
		UnityEventTools.AddVoidPersistentListener(savedToggle.toggle.onValueChanged, ui.LoadRobot);
		savedToggle.label = Add<Text>("Label", toggle.transform);
		ui.savedRobotTogglePrefab = toggle;
		ui.loadRobotScrollPanel = Blank("LoadRobotList", step2).transform;
		ui.loadRobotToggleGroup = Add<ToggleGroup>("LoadRobotGroup", step2);
		Button(Blank("Save", step2), ui.SaveRobot);
		ui.deleteButton = Blank("DeleteButton", step2);
		Button(ui.deleteButton, ui.DeleteButton);
		ui.confirmParent = Blank("ConfirmDelete", step2);
		ui.confirmText = Add<Text>("ConfirmText", ui.confirmParent.transform);
		Button(Blank("Confirm", ui.confirmParent.transform), ui.ActuallyDelete);
		Button(Blank("Cancel", ui.confirmParent.transform), ui.CancelDelete);
		ClickSounds(ui.transform);
	}

	// A step's next and previous buttons.
	static void StepButtons(Transform parent, string name, UnityAction next, UnityAction previous) {
		Button(Blank("Next" + name, parent), next);
		Button(Blank("Previous" + name, parent), previous);
	}
}
