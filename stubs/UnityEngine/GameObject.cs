// Stand-in for UnityEngine.GameObject (engine absent): holds components, active state, tag and layer, belongs to a
// scene (or to no scene when it is a registered asset).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool self = true;
		internal SceneData scene; // meaningful on roots; null for assets

		/// <summary>
		/// Any string is stored here, and CompareTag just compares strings; Unity rejects setting a
		/// tag that is not defined in the project and reports an error for one in CompareTag.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public GameObject(string name) : this(name, typeof(Transform), SceneManager.TargetScene()) { }
		public GameObject(string name, params Type[] components) : this(name) {
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, Type transformType, SceneData scene) {
			this.name = name;
			this.scene = scene;
			Attach((Component)Activator.CreateInstance(transformType, true));
			Player.gameObjects.Add(this);
		}

		public Transform transform => tr;
		public bool activeSelf => self;
		// Every ancestor is active (assets included).
		public bool activeInHierarchy => !destroyed && self && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
		internal SceneData SceneData => tr.root.gameObject.scene;
		// Active, in a loaded scene: gets messages and is found by Find/FindObjectOfType.
		internal bool Live => activeInHierarchy && SceneData != null;
		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value) {
			if (self == value) return;
			bool was = Live;
			self = value;
			Changed(was);
		}

		internal void Changed(bool wasLive) {
			bool now = Live;
			if (now && !wasLive) Player.ActivateTree(this);
			else if (!now && wasLive) Player.DeactivateTree(this);
		}

		internal void PlaceRoot(SceneData sd) {
			bool was = Live;
			scene = sd;
			Changed(was);
		}

		internal void Attach(Component c) {
			c.go = this;
			if (c is Transform t) {
				if (tr != null) {
					t.lp = tr.lp; t.lr = tr.lr; t.ls = tr.ls; t.parentT = tr.parentT;
					if (tr.parentT != null) tr.parentT.children[tr.parentT.children.IndexOf(tr)] = t;
					t.children.AddRange(tr.children);
					foreach (var ch in t.children) ch.parentT = t;
					comps.Remove(tr);
					tr.destroyed = true;
				}
				tr = t;
				comps.Insert(0, t);
				return;
			}
			comps.Add(c);
			if (c is Behaviour b) Player.behaviours.Add(b);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (!type.IsInstanceOfType(tr)) Attach((Component)Activator.CreateInstance(type, true));
				return tr;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			Serial.Init(c);
			Attach(c);
			if (c is Behaviour b && Live) Player.Activate(b);
			return c;
		}

		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

		IEnumerable<GameObject> Tree(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in tr.children.ToArray())
				foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();

		// An active GameObject by name, or by path "a/b" ("/a/b" from a root).
		public static GameObject Find(string name) {
			string[] path = name.Split('/');
			foreach (var go in Player.gameObjects.ToArray()) {
				if (!go.Live || go.name != path[path.Length - 1]) continue;
				var t = go.tr;
				int i = path.Length - 2;
				for (; i >= 0 && path[i].Length > 0; i--) {
					t = t.parent;
					if (t == null || t.name != path[i]) break;
				}
				if (i < 0 || path[i].Length == 0 && i == 0 && t.parent == null) return go;
			}
			return null;
		}

		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, src.tr.GetType(), (SceneData)null) { self = src.self, tag = src.tag, layer = src.layer };
			map[src] = go;
			map[src.tr] = go.tr;
			go.tr.lp = src.tr.lp; go.tr.lr = src.tr.lr; go.tr.ls = src.tr.ls;
			foreach (var c in src.comps) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			foreach (var ch in src.tr.children) {
				var cc = CloneTree(ch.gameObject, map);
				cc.tr.parentT = go.tr;
				go.tr.children.Add(cc.tr);
			}
			return go;
		}
	}
}
