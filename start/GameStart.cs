// The start's scene table: what each build index holds, as Unity's scenes would. Only the managers the code
// reaches, with the inspector references their code dereferences, as blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameStart {
	// Scene builders by build index; the partial files under Scenes/ add theirs.
	static readonly Dictionary<int, Action<Scene>> builders = new Dictionary<int, Action<Scene>>();

	// Scenes in no build that the editor opens beside the persistent scene (start -- scene NAME), by name.
	public static readonly Dictionary<string, Action<Scene>> editorScenes = new Dictionary<string, Action<Scene>> {
		{ "Speech", BuildSpeechScene },
		{ "VoiceRecorder", BuildVoiceRecorderScene },
		{ "VoiceGenerator", BuildVoiceGeneratorScene },
		{ "OldMenu", BuildOldMenuScene },
	};

	// Resets the engine, registers every scene and queues the persistent scene (index 0), which loads on the
	// first frame, as the player does at launch. With an editor scene's name, that scene loads beside it and
	// Application.isEditor is true, as when the editor plays the two.
	public static void Setup(string editorScene = null) {
		Player.Reset();
		builders.Clear();
		RegisterScenes();
		Application.isEditor = editorScene != null;
		SceneManager.Register(0, "Loading", BuildPersistentScene);
		foreach (Scenes s in Enum.GetValues(typeof(Scenes))) {
			Action<Scene> build;
			builders.TryGetValue((int)s, out build);
			SceneManager.Register((int)s, s.ToString(), build);
		}
		SceneManager.LoadSceneAsync(0);
		if (editorScene != null) {
			SceneManager.OpenInEditor(editorScene, editorScenes[editorScene]);
		}
	}

	// Each scene file under Scenes/ adds its builder here.
	static void RegisterScenes() {
		RegisterPuzzle();
		RegisterLoopEditor();
		RegisterStudio();
		RegisterBrain();
		RegisterBands();
		RegisterCreativeUI();
		RegisterMenu();
		RegisterCutscene();
		RegisterRobotEditor(); // keep last: adds the robot editor to the menu scene's builder
	}

	// A new object with one component, in the scene being built.
	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return Blank(name, parent).AddComponent<T>();
	}

	// A button on the object whose click calls the handler, as the inspector wires it.
	public static void Button(GameObject go, UnityEngine.Events.UnityAction onClick) {
		UnityEditor.Events.UnityEventTools.AddPersistentListener(go.AddComponent<UnityEngine.UI.Button>().onClick, onClick);
	}

	// A blank placeholder object.
	public static GameObject Blank(string name, Transform parent = null) {
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	// Sets a private [SerializeField] (declared on the type or a base type), as Unity's serializer does.
	public static void SetSerialized(object target, string field, object value) {
		for (var t = target.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) {
				f.SetValue(target, value);
				return;
			}
		}
	}
}
