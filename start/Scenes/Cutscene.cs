// The Cutscene scene (build index 7): CutsceneManager with its cutscene list, the reader that speaks the lines, the
// fade panel and the controls. Cutscene 0 has one scene, "Intro" (build index 15, loaded by name): its
// CutsceneSequenceManager sets the arena as the environment and steps through a line, the arena show and a line.
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	public const int IntroSceneIndex = 15;
	public const string IntroLine1 = "Welcome to the arena. Tonight the robots play their first show!";
	public const string IntroLine2 = "Every robot needs a brain. Build it chip by chip, and the band will play.";

	static partial void RegisterCutscene();
	static partial void RegisterCutscene() {
		builders[(int)Scenes.Cutscene] = BuildCutsceneScene;
		SceneManager.Register(IntroSceneIndex, "Intro", BuildIntroScene);
	}

	static void BuildCutsceneScene(Scene scene) {
		var manager = Add<CutsceneManager>("CutsceneManager");
		manager.cutScenes = new List<CutScene> { new CutScene { unityScenes = new List<SceneField> { SceneRef("Intro") } } };
		AddReader();

		var fade = Add<FadePanel>("FadePanel");
		fade.panel = Add<Image>("Panel", fade.transform);

		var controls = Add<CutsceneControls>("CutsceneControls");
		controls.canvasGroup = controls.gameObject.AddComponent<CanvasGroup>();
		controls.raycaster = controls.gameObject.AddComponent<GraphicRaycaster>();
		var pause = CutsceneButton(controls, "Pause", controls.TogglePaused);
		controls.pauseButtonText = Add<Text>("Label", pause.transform);
		controls.pauseButtonText.text = "pause";
		controls.buttons = new[] { pause, CutsceneButton(controls, "Skip", controls.SkipCutscene), CutsceneButton(controls, "Menu", controls.BackToMenu) };
	}

	static GameObject CutsceneButton(CutsceneControls controls, string name, UnityAction onClick) {
		var button = Add<Button>(name, controls.transform);
		UnityEventTools.AddPersistentListener(button.onClick, onClick);
		return button.gameObject;
	}

	// A scene reference as the inspector stores it: the scene's name.
	static SceneField SceneRef(string name) {
		var field = new SceneField();
		SetSerialized(field, "m_SceneName", name);
		return field;
	}

	static void BuildIntroScene(Scene scene) {
		var sequence = Add<CutsceneSequenceManager>("CutsceneSequenceManager");
		sequence.environmentScene = SceneRef(Scenes.Arena.ToString());
		var narrator = Add<TTSCharacterVoice>("Narrator");
		narrator.voice = KalVoice();

		// The show: the first campaign song played by five blank robots.
		var show = Add<ArenaEventHelper>("ArenaEventHelper");
		show.arenaSongName = GameManager.campaignSong1Name;
		show.robots = new Robot[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			show.robots[i] = Add<Robot>("Robot " + i, show.transform);
			show.robots[i].robotAnimatorLOD0 = show.robots[i].robotAnimatorLOD1 = show.robots[i].gameObject.AddComponent<RobotAnimator>();
			show.robots[i].gameObject.AddComponent<Animator>();
		}

		// The crowd, a sound made for Module 1, cheers as the show starts.
		var crowd = Add<PlaySFX>("CrowdSFX", show.transform);
		crowd.sfx = SFXManager.SFX.m1CutsceneCrowd;

		sequence.steps = new[] {
			CutsceneStep(sequence, "Welcome", CutsceneSequenceStep.NextStepEvents.TTSReaderDoneReading, () => {
				sequence.FadeIn(1f);
				narrator.StartSpeaking(IntroLine1);
			}),
			CutsceneStep(sequence, "Show", CutsceneSequenceStep.NextStepEvents.Other, () => {
				show.PlayArenaSong();
				crowd.Play();
				show.PlayLights(1f);
				show.ToggleLasers(true);
				show.FireFlares();
			}, 4f, () => {
				show.StopLights();
				show.ToggleLasers(false);
				sequence.NextStep();
			}),
			CutsceneStep(sequence, "Brain", CutsceneSequenceStep.NextStepEvents.TTSReaderDoneReading, () => narrator.StartSpeaking(IntroLine2)),
		};
	}

	// A step object (hidden until its turn) whose events run when it shows, and optionally after a delay.
	static GameObject CutsceneStep(CutsceneSequenceManager sequence, string name, CutsceneSequenceStep.NextStepEvents next, UnityAction events, float delay = 0f, UnityAction delayed = null) {
		var step = Add<CutsceneSequenceStep>(name, sequence.transform);
		step.goToNextStepOn = next;
		step.unityEvents = new UnityEvent();
		step.unityEvents.AddListener(events);
		if (delayed != null) {
			var later = new CutsceneSequenceStep.DelayedEvents { delay = delay, unityEvents = new UnityEvent() };
			later.unityEvents.AddListener(delayed);
			step.delayedEvents = new[] { later };
		}
		step.gameObject.SetActive(false);
		return step.gameObject;
	}
}
