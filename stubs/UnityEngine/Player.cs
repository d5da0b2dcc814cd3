// The stand-in's own frame loop (it plays the Unity player's part): MonoBehaviour messages by name,
// coroutines, Invoke, delayed Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>
	/// Drives the game by hand. Each call to Frame advances the clocks by one step, then runs in
	/// turn pending async operations, Start, as many FixedUpdate steps as the scaled clock has
	/// passed, Update, coroutines, Invoke, OnFrame handlers, LateUpdate, OnGUI, due destroys and
	/// end-of-frame coroutines. Messages are found by name through reflection on the script's own
	/// types and cached, and exceptions they throw are logged, not rethrown. Behaviours activated
	/// between BeginBuild and EndBuild wait in pendingWake and are woken only when the outermost
	/// build ends. Calling Frame inside a frame throws, and a Quit requested during a frame runs
	/// once the frame ends.
	/// </summary>
	public static class Player {
		// Seconds each frame advances the clocks by.
		public static float FrameStep = 1f / 60f;
		// The audio clock (AudioSettings.dspTime), unscaled seconds.
		public static double AudioTime;
		// Set once Application.Quit has run; Run and Frame stop.
		public static bool Quitting { get; private set; }
		// Called once per frame after Update and coroutines, before LateUpdate and OnGUI.
		public static event Action OnFrame;

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static readonly List<Behaviour> pendingWake = new List<Behaviour>();
		static int buildDepth, fixedSteps;
		static bool inFrame, quitRequested, endOfFrame;

		internal class Invocation { public MonoBehaviour owner; public string method; public double at, repeat; public int frame; }

		public static void Run(int frames) { for (int i = 0; i < frames && !Quitting; i++) Frame(); }
		// Runs frames until cond holds (checked before each frame); returns cond's last value.
		public static bool RunUntil(Func<bool> cond, int maxFrames) {
			for (int i = 0; i < maxFrames && !Quitting; i++) {
				if (cond()) return true;
				Frame();
			}
			return cond();
		}

		// Runs an action like a scene load: Awake/OnEnable of what it creates come after it returns.
		public static void Build(Action build) {
			BeginBuild();
			try { build(); } finally { EndBuild(); }
		}

		public static void Frame() {
			if (Quitting) return;
			if (inFrame) throw new InvalidOperationException("Player.Frame called inside a frame");
			inFrame = true;
			try {
				Time.frames++;
				// Every frame lasts exactly FrameStep, so runs repeat exactly; in Unity, deltaTime
				// follows the real time that has passed.
				Time.dt = FrameStep * Time.timeScale;
				Time.t += Time.dt;
				Time.ut += FrameStep;
				AudioTime += FrameStep;
				Screen.Apply();
				Input.NextFrame();
				RunOperations();
				RunStarts();
				Time.inFixed = true;
				while (Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-9) {
					Time.fixedT += Time.fixedDeltaTime;
					fixedSteps++;
					Message("FixedUpdate");
					foreach (var c in coroutines.ToArray()) if (!c.done && c.kind == Coroutine.Fixed && fixedSteps >= c.readyFixed) c.Step();
				}
				Time.inFixed = false;
				Message("Update");
				foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready()) c.Step();
				RunInvokes();
				if (OnFrame != null) foreach (Action a in OnFrame.GetInvocationList()) Guard(a);
				Message("LateUpdate");
				Message("OnGUI");
				RunDestroys();
				endOfFrame = true;
				foreach (var c in coroutines.ToArray()) if (!c.done && c.kind == Coroutine.EndOfFrame && Time.frames >= c.readyFrame) c.Step();
				endOfFrame = false;
				RunDestroys();
				coroutines.RemoveAll(c => c.done);
				behaviours.RemoveAll(b => b.destroyed);
				gameObjects.RemoveAll(g => g.destroyed);
			} finally { inFrame = false; Time.inFixed = false; endOfFrame = false; }
			if (quitRequested) Quit();
		}

		// Sends OnApplicationPause / OnApplicationFocus to every active behaviour, as the player does.
		public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void Focus(bool focused) => Broadcast("OnApplicationFocus", focused);

		// Destroys everything and resets time, scenes, registered assets, input and settings (between tests).
		public static void Reset() {
			foreach (var go in gameObjects.ToArray().Reverse()) if (go.tr.parent == null) Guard(() => DestroyNow(go));
			gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			operations.Clear(); pendingWake.Clear();
			buildDepth = 0; fixedSteps = 0; quitRequested = false; Quitting = false; AudioTime = 0;
			Time.Reset();
			SceneManager.Reset();
			Resources.Reset();
			Input.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			// Reseeds with 0 so each Reset starts the same random sequence; Unity seeds its
			// generator differently at each launch.
			Random.InitState(0);
			Cursor.visible = true;
			Application.targetFrameRate = -1;
		}

		internal static void Quit() {
			if (!inFrame) quitRequested = false;
			else { quitRequested = true; return; }
			if (Quitting) return;
			Broadcast("OnApplicationQuit");
			Quitting = true;
			// The loaded scenes' objects go before the persistent scene's managers they use: reverse creation order.
			foreach (var go in gameObjects.ToArray().Reverse()) if (!go.destroyed && go.tr.parent == null && go.SceneData != null) Guard(() => DestroyNow(go));
		}

		static void Broadcast(string msg, params object[] args) {
			foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.awoken && b.go.Live) Send(b, msg, args);
		}

		static void Guard(Action a) {
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool CoreType(Type t) => t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);

		// The most derived method of that name (public or not) taking argc parameters.
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			lock (methods) {
				if (methods.TryGetValue((type, name, argc), out var mi)) return mi;
				for (var t = type; mi == null && !CoreType(t); t = t.BaseType)
					mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
				return methods[(type, name, argc)] = mi;
			}
		}

		// Calls a message if the object has it; a thrown exception is logged. A returned IEnumerator runs as a coroutine.
		internal static void Send(Object target, string msg, params object[] args) {
			var mi = FindMethod(target.GetType(), msg, args.Length);
			if (mi == null && args.Length > 0) { mi = FindMethod(target.GetType(), msg, 0); args = null; }
			if (mi == null) return;
			try {
				var r = mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args != null && args.Length == 0 ? null : args, null);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			} catch (Exception e) { Debug.LogException(e, target); }
		}

		static void Message(string msg) {
			int n = behaviours.Count;
			for (int i = 0; i < n; i++) {
				var b = behaviours[i];
				if (b.destroyed || !b.enabledSent) continue;
				if (!b.started) { b.started = true; Send(b, "Start"); if (b.destroyed || !b.enabledSent) continue; }
				if (FindMethod(b.GetType(), msg, 0) != null) Send(b, msg);
			}
		}

		static void RunStarts() {
			int n = behaviours.Count;
			for (int i = 0; i < n; i++) {
				var b = behaviours[i];
				if (!b.destroyed && b.enabledSent && !b.started) { b.started = true; Send(b, "Start"); }
			}
		}

		// ---- activation ----
		internal static void BeginBuild() => buildDepth++;
		internal static void EndBuild() {
			if (--buildDepth > 0) return;
			while (pendingWake.Count > 0) {
				var list = pendingWake.ToArray();
				pendingWake.Clear();
				foreach (var b in list) Wake(b);
			}
		}
		internal static void Activate(Behaviour b) { if (buildDepth > 0) pendingWake.Add(b); else Wake(b); }

		// Awake once, then OnEnable if enabled, while the object is active in a scene.
		internal static void Wake(Behaviour b) {
			if (b.destroyed || !b.go.Live) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.destroyed || !b.go.Live || !b.on || b.enabledSent) return;
			b.enabledSent = true;
			Send(b, "OnEnable");
		}

		internal static void ActivateTree(GameObject go) {
			if (!go.Live) return;
			foreach (var c in go.comps.ToArray()) if (c is Behaviour b) Activate(b);
			foreach (var ch in go.tr.children.ToArray()) if (ch.gameObject.self) ActivateTree(ch.gameObject);
		}

		internal static void DeactivateTree(GameObject go) {
			foreach (var c in go.comps.ToArray()) {
				if (!(c is Behaviour b)) continue;
				if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
				if (b is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (var ch in go.tr.children.ToArray()) if (ch.gameObject.self) DeactivateTree(ch.gameObject);
		}

		// ---- destroy ----
		static void RunDestroys() {
			if (destroyQueue.Count == 0) return;
			var due = destroyQueue.Where(d => d.at <= Time.t + 1e-9).ToList();
			destroyQueue.RemoveAll(d => d.at <= Time.t + 1e-9);
			foreach (var d in due) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object o) {
			if (o == null) return;
			switch (o) {
				case GameObject go:
					if (go.Live) DeactivateTree(go);
					var tree = new List<GameObject>();
					Collect(go, tree);
					foreach (var g in tree) foreach (var c in g.comps.ToArray()) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
					foreach (var g in tree) {
						foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour mb) StopCoroutines(mb); }
						g.destroyed = true;
					}
					go.tr.parentT?.children.Remove(go.tr);
					go.tr.parentT = null;
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					if (c is Behaviour b2) {
						if (b2.enabledSent) { b2.enabledSent = false; Send(b2, "OnDisable"); }
						if (b2 is MonoBehaviour mb2) StopCoroutines(mb2);
						if (b2.awoken) Send(b2, "OnDestroy");
					}
					c.go?.comps.Remove(c);
					c.destroyed = true;
					break;
				case ScriptableObject so:
					Send(so, "OnDisable");
					Send(so, "OnDestroy");
					so.destroyed = true;
					break;
				default:
					o.destroyed = true;
					break;
			}
		}
		static void Collect(GameObject go, List<GameObject> into) {
			into.Add(go);
			foreach (var ch in go.tr.children) Collect(ch.gameObject, into);
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.go.Live) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == (object)mb) c.Stop(); }
		internal static bool EndOfFramePhase => endOfFrame;
		internal static int FixedSteps => fixedSteps;

		static void RunInvokes() {
			foreach (var i in invokes.ToArray()) {
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.frames <= i.frame || Time.t + 1e-9 < i.at) continue;
				i.at += i.repeat;
				Send(i.owner, i.method);
			}
		}

		static void RunOperations() {
			while (operations.Count > 0) {
				var op = operations[0];
				if (op.readyFrame > Time.frames) break;
				if (!op.allowSceneActivation) break;
				operations.RemoveAt(0);
				if (op.run != null) Guard(op.run);
				op.isDone = true;
				// As Unity does, the coroutines waiting on the operation resume as it completes, before the Start of
				// what a scene load made.
				foreach (var c in coroutines.ToArray()) if (c.WaitsOn(op)) c.Step();
			}
		}
	}
}
