// Stand-in for UnityEngine.SceneManagement (engine absent): scenes by build index and name, and scenes in no build
// that the editor opens (OpenInEditor). What a scene holds is what the start registers (SceneManager.Register, the
// stand-in's own); objects made while it loads belong to it and go when it unloads. Loads finish at the start of the
// next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	internal class SceneData {
		internal string name;
		internal int buildIndex, handle;
		internal bool loaded, unloading;
	}

	public struct Scene {
		internal readonly SceneData d;
		internal Scene(SceneData d) { this.d = d; }
		public string name => d?.name;
		public int buildIndex => d?.buildIndex ?? -1;
		public bool isLoaded => d != null && d.loaded;
		public GameObject[] GetRootGameObjects() {
			var sd = d;
			return Player.gameObjects.Where(g => sd != null && !g.destroyed && g.transform.parent == null && g.scene == sd).ToArray();
		}
		public override bool Equals(object o) => o is Scene s && s.d == d;
		public override int GetHashCode() => d?.handle ?? 0;
	}

	public static class SceneManager {
		static readonly Dictionary<int, (string name, Action<Scene> build)> registry = new Dictionary<int, (string, Action<Scene>)>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static SceneData active, building;
		static int handles;
		// Objects kept by DontDestroyOnLoad, and those made while no scene is loaded.
		internal static SceneData ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		// The start says what a build index holds: build runs when the scene loads (may be null for an empty scene).
		public static void Register(int buildIndex, string name, Action<Scene> build) => registry[buildIndex] = (name, build);

		internal static SceneData TargetScene() => building ?? active ?? ddol;
		internal static void Reset() {
			registry.Clear(); loaded.Clear(); active = building = null;
			ddol = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
			sceneLoaded = null; sceneUnloaded = null;
		}

		public static int sceneCount => loaded.Count;
		public static Scene GetActiveScene() => new Scene(active);
		public static bool SetActiveScene(Scene scene) {
			if (scene.d == null || !loaded.Contains(scene.d)) return false;
			active = scene.d;
			return true;
		}
		public static Scene GetSceneAt(int index) {
			if (index < 0 || index >= loaded.Count) throw new ArgumentException("Invalid scene index " + index);
			return new Scene(loaded[index]);
		}
		public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
		public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

		static int IndexOf(string name) {
			foreach (var kv in registry) if (kv.Value.name == name) return kv.Key;
			return -1;
		}

		public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			int i = IndexOf(sceneName);
			if (i < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
			return LoadSceneAsync(i, mode);
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) {
			if (!registry.ContainsKey(sceneBuildIndex)) {
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation { run = () => Load(sceneBuildIndex, mode) };
			Player.operations.Add(op);
			return op;
		}

		// The stand-in's own: opens a scene that is in no build (build index -1) beside the loaded ones, as the editor
		// plays the scenes open in it; it loads with the next frame's loads.
		public static void OpenInEditor(string name, Action<Scene> build) {
			Player.operations.Add(new AsyncOperation { run = () => Load(-1, name, build, LoadSceneMode.Additive) });
		}

		static void Load(int index, LoadSceneMode mode) {
			var (name, build) = registry[index];
			Load(index, name, build, mode);
		}

		static void Load(int index, string name, Action<Scene> build, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
			var sd = new SceneData { name = name, buildIndex = index, handle = ++handles };
			loaded.Add(sd);
			if (mode == LoadSceneMode.Single || active == null) active = sd;
			Player.BeginBuild();
			var outer = building;
			building = sd;
			try { build?.Invoke(new Scene(sd)); }
			catch (Exception e) { Debug.LogException(e); }
			finally { building = outer; sd.loaded = true; Player.EndBuild(); }
			sceneLoaded?.Invoke(new Scene(sd), mode);
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		// Null when the scene is not loaded, already unloading, or the last one.
		public static AsyncOperation UnloadSceneAsync(Scene scene) {
			var sd = scene.d;
			if (sd == null || !loaded.Contains(sd) || sd.unloading || loaded.Count(s => !s.unloading) < 2) return null;
			sd.unloading = true;
			var op = new AsyncOperation { run = () => Unload(sd) };
			Player.operations.Add(op);
			return op;
		}
		public static bool UnloadScene(string sceneName) => UnloadScene(GetSceneByName(sceneName));
		public static bool UnloadScene(Scene scene) {
			var sd = scene.d;
			if (sd == null || !loaded.Contains(sd) || loaded.Count < 2) return false;
			Unload(sd);
			return true;
		}

		static void Unload(SceneData sd) {
			if (!loaded.Contains(sd)) return;
			// Reverse creation order, as at quit: objects go before the scene's managers they use.
			foreach (var go in new Scene(sd).GetRootGameObjects().Reverse()) Player.DestroyNow(go);
			loaded.Remove(sd);
			sd.loaded = false;
			if (active == sd) active = loaded.FirstOrDefault();
			sceneUnloaded?.Invoke(new Scene(sd));
		}
	}
}
