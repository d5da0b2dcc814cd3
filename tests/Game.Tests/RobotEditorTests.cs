/*
 * Drives the creative menu's robot editor through its canvas buttons, the way a player would, and
 * checks the robots it produces. The editor is a three-step canvas: each NextButton click moves
 * one step on, so Step1 controls are reached after one click and Step2 (name, save, saved list,
 * delete) after two. Saving writes a robot file and records it in the creative data's lab slots,
 * and those slots then decide which robots a creative song's band uses. Each test boots the game
 * first, and the helpers below assume the editor canvas is already open.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RobotEditorTests {
	static CreativeGameData Creative => (CreativeGameData)GameManager.singleton.creativeGameData;
	/// <summary>
	/// Maps a robot name to its save path, so a test can check whether Save wrote or Delete removed
	/// that robot's file.
	/// </summary>
	static string RobotFile(string name) => Utils.GlobalUtils.GetXMLSavePath(GameManager.robotDataPath + name);

	// Opens the robot editor from the creative menu's button.
	static ModularRobotCustomizeUI OpenEditor() {
		NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.CreativeMenu);
		EventSystem.Click(NewMenuManager.singleton.creativeMenu.transform.Find("RobotEditor").gameObject);
		var ui = ModularRobotCustomizeUI.singleton;
		// The helpers below look up buttons under this canvas, so the editor has to be showing
		// before they run.
		Assert.True(ui.canvas.activeSelf);
		return ui;
	}

	// Clicks a button of the editor's canvas.
	static void Click(ModularRobotCustomizeUI ui, string path) {
		// The path is slash-separated and relative to the canvas; a wrong path finds nothing and
		// the test fails on the click.
		EventSystem.Click(ui.canvas.transform.Find(path).gameObject);
	}

	// Turns on the saved-robot toggle with that label (the step 2 list), as a click on it does.
	static void PickSaved(ModularRobotCustomizeUI ui, string name) {
		// Single fails when no toggle, or more than one, carries the label, so a duplicate saved
		// name fails the test.
		var t = ui.loadRobotScrollPanel.GetComponentsInChildren<SavedRobotToggle>().Single(s => s.label.text == name);
		EventSystem.Click(t.gameObject);
	}

	static bool HasPart(ModularRobot robot, string part) {
		// Looks for the part by object name among the robot's active transforms, the root
		// included.
		return robot.GetComponentsInChildren<Transform>().Any(t => t.name == part);
	}

	[Fact]
	public void EditSaveListLoadRandomizeAndDeleteRobot() {
		TestGame.Boot();
		// Creative data is written while it holds a song.
		GameManager.singleton.LoadGameMode(GameModes.create, "Lab Song", false);
		var ui = OpenEditor();
		var robot = ModularRobotLoader.singleton.modRobs[0];
		Assert.Equal("Bolt", robot.customData.robotName);

		Click(ui, "Step0/NextBodyStyle");
		Assert.Equal("chrome", ui.bodyStyleText.text);
		Assert.Equal("chrome", robot.customData.bodyStyle);
		ui.hsvPicker.AssignColor(Color.red);
		Assert.Equal((Color32)Color.red, robot.customData.color);

		Click(ui, "NextButton");
		Assert.Equal("Head", ui.bodyPartText.text);
		Click(ui, "Step1/NextBodyPartStyle");
		Assert.Equal("classic", ui.bodyPartStyleText.text);
		Assert.Equal("classic", robot.customData.partParentStyleDictionary["character_Head"]);
		Assert.True(HasPart(robot, "classic_head"));

		Click(ui, "NextButton");
		// The slash does not go into the file name: the file and lab slot are named Red_Bot, while
		// the robot keeps Red/Bot as its name.
		ui.nameInputField.text = "Red/Bot";
		Click(ui, "Step2/Save");
		Assert.True(File.Exists(RobotFile("Red_Bot")));
		// Throwing away the in-memory creative data and reloading it shows the lab slot was
		// written to disk.
		GameManager.singleton.creativeGameData = null;
		GameManager.singleton.LoadCreativeData();
		Assert.Equal("Red_Bot", Creative.labRobots[0]);
		TestGame.RunUntil(() => ui.loadRobotScrollPanel.childCount == 1, "saved robot not listed");
		// A second robot of one's own joins the list.
		ui.nameInputField.text = "Blue";
		Click(ui, "Step2/Save");
		TestGame.RunUntil(() => ui.loadRobotScrollPanel.childCount == 2, "second saved robot not listed");

		// Picking a saved robot loads it into the current lab slot.
		Click(ui, "SwitchRobotButtons/NextRobot");
		PickSaved(ui, "Red_Bot");
		var second = ModularRobotLoader.singleton.modRobs[1];
		Assert.Equal("Red/Bot", second.customData.robotName);
		Assert.Equal("chrome", second.customData.bodyStyle);
		Assert.Equal("Red_Bot", Creative.labRobots[1]);

		// The lab slots come back after a restart on the same data.
		GameStart.Setup();
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Menu) && ModularRobotLoader.SingletonExists(), "menu did not load again");
		second = ModularRobotLoader.singleton.modRobs[1];
		Assert.Equal("Red/Bot", second.customData.robotName);
		Assert.Equal((Color32)Color.red, second.customData.color);
		Assert.True(HasPart(second, "classic_head"));

		ui = OpenEditor();
		Click(ui, "NextButton");
		Click(ui, "Step1/Randomize");
		// Randomize clears the robot's name and gives it a full set of parts, here two arms.
		Assert.Equal("", ModularRobotLoader.singleton.modRobs[0].customData.robotName);
		Assert.Equal(2, ModularRobotLoader.singleton.modRobs[0].customData.partParentStyleDictionary.Count(p => p.Key.Contains("Arm")));

		Click(ui, "NextButton");
		TestGame.RunUntil(() => ui.loadRobotScrollPanel.childCount == 2, "saved robots not listed");
		PickSaved(ui, "Blue");
		Click(ui, "Step2/DeleteButton");
		Assert.Contains("Blue", ui.confirmText.text);
		Click(ui, "Step2/ConfirmDelete/Confirm");
		Assert.False(File.Exists(RobotFile("Blue")));
		Assert.True(File.Exists(RobotFile("Red_Bot")));
		TestGame.RunUntil(() => ui.loadRobotScrollPanel.childCount == 1, "deleted robot still listed");
	}

	[Fact]
	public void CreativeSongBandUsesLabRobots() {
		TestGame.Boot();
		var ui = OpenEditor();
		// The edits and the save below go to lab slot 1, which the band later shows as its second
		// robot.
		Click(ui, "SwitchRobotButtons/NextRobot");
		Click(ui, "Step0/NextBodyStyle");
		Click(ui, "NextButton");
		Click(ui, "NextButton");
		ui.nameInputField.text = "Drummer";
		Click(ui, "Step2/Save");

		GameManager.singleton.LoadGameMode(GameModes.create, "Band Song");
		TestGame.RunUntil(() => StudioManager.SingletonExists() && StudioManager.singleton.robots.All(r => r.robot != null), "band not loaded");
		var band = StudioManager.singleton.robots.Select(r => (ModularRobot)r.robot).ToArray();
		// Slots 0 and 4 were never edited, so they keep their default robots.
		Assert.Equal("Bolt", band[0].customData.robotName);
		Assert.Equal("Drummer", band[1].customData.robotName);
		Assert.Equal("classic", band[1].customData.bodyStyle);
		Assert.Equal("Rivet", band[4].customData.robotName);

		// Played from the menu (where channels without loops stand empty), the song keeps its lab robot.
		GameManager.singleton.songData.channels[1].levels.Add("loop");
		GameManager.singleton.LoadMenu();
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Menu), "menu did not load");
		GameManager.singleton.LoadCreativeSongToPlay("Band Song");
		TestGame.RunUntil(() => StudioManager.SingletonExists() && StudioManager.singleton.robots[1].robot != null, "song not played");
		Assert.Equal("Drummer", ((ModularRobot)StudioManager.singleton.robots[1].robot).customData.robotName);
	}
}
