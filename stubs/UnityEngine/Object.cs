// Stand-in for UnityEngine (engine absent): the base class Object (identity, Unity's null semantics, Instantiate,
// Destroy, FindObjectsOfType) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine {
	/// <summary>
	/// Gives each Object an id from a shared atomic counter, and treats a destroyed Object like a
	/// null reference in ==, Equals and the bool conversion. Instantiate goes through Clone. An
	/// Object outside any GameObject is built by its constructor, or left uninitialized with a
	/// fresh id if it has none, and gets its fields from Serial.CopyObject. A GameObject or
	/// component has its whole tree cloned by GameObject.CloneTree inside a Player build, so any
	/// Behaviour activated meanwhile wakes only at EndBuild. The map from originals to clones lets
	/// Serial re-point references inside the tree to the copies. Destroy only queues the object
	/// with a due time for Player, and FindObjectsOfType walks Player.gameObjects.
	/// </summary>
	public class Object {
		static int lastId;
		internal int id = Interlocked.Increment(ref lastId);
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		// A destroyed Object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool an = Dead(a), bn = Dead(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static Object Instantiate(Object original) => Clone(original, null, true, null, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				Object copy;
				try { copy = (Object)Activator.CreateInstance(original.GetType(), true); }
				catch (MissingMethodException) { copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType()); copy.id = Interlocked.Increment(ref lastId); }
				map[original] = copy;
				Serial.CopyObject(original, copy, map);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { Player.Send(copy, "Awake"); Player.Send(copy, "OnEnable"); }
				return copy;
			}
			Player.BeginBuild();
			try {
				GameObject go = GameObject.CloneTree(src, map);
				go.name = src.name + "(Clone)";
				foreach (var kv in map) if (kv.Key is Component) Serial.CopyObject(kv.Key, kv.Value, map);
				Transform t = go.transform, st = src.transform;
				if (parent == null || worldStays) { t.lp = st.position; t.lr = st.rotation; t.ls = st.lossyScale; }
				if (parent != null) t.SetParent(parent, worldStays);
				else go.PlaceRoot(SceneManagement.SceneManager.TargetScene());
				if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
				return original is Component c ? map[c] : go;
			} finally { Player.EndBuild(); }
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		// Takes effect at the end of the frame (after t seconds).
		public static void Destroy(Object obj, float t) {
			if (obj == null) return;
			Player.destroyQueue.Add((obj, Time.t + t));
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			if (go.scene != null) go.scene = SceneManagement.SceneManager.ddol;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) {
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		// Objects on active GameObjects of loaded scenes; no assets.
		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			// Results follow the order of Player.gameObjects, each GameObject ahead of its own
			// components; Unity documents no order.
			foreach (var go in Player.gameObjects.ToArray()) {
				if (!go.Live) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.comps) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serial.Init(so);
			Player.Send(so, "Awake");
			Player.Send(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public interface ISerializationCallbackReceiver {
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	// Copies field values the way Unity's serializer does when it clones: serialized fields of the game's scripts
	// (public or [SerializeField], of serializable types), all fields of the stand-ins' own types; references to
	// Objects inside the cloned tree are re-pointed to their clones.
	static class Serial {
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly stubs = typeof(Object).Assembly;

		static bool Core(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
			|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ValueType);

		static FieldInfo[] Fields(Type t) {
			lock (cache) {
				if (cache.TryGetValue(t, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (var x = t; !Core(x); x = x.BaseType)
					foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (x.Assembly == stubs || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) list.Add(f);
					}
				return cache[t] = list.ToArray();
			}
		}

		static bool Serializable(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == stubs) return true;
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}

		// A new script's serialized fields as Unity's serializer leaves them: null strings, lists, arrays,
		// UnityEvents and serializable classes become empty values (nested classes up to a small depth).
		internal static void Init(object target, int depth = 0) {
			if (target.GetType().Assembly == stubs || depth > 6) return;
			foreach (var f in Fields(target.GetType())) {
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
				else if (!typeof(Object).IsAssignableFrom(t) && (t.Assembly != stubs || t.IsDefined(typeof(SerializableAttribute), false)) && t.GetConstructor(Type.EmptyTypes) != null) {
					var v = Activator.CreateInstance(t);
					Init(v, depth + 1);
					f.SetValue(target, v);
				}
			}
		}

		internal static void CopyObject(Object from, Object to, Dictionary<Object, Object> map) {
			(from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			if (from is Behaviour b) ((Behaviour)to).on = b.on;
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
			(to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null || v is string || v is Delegate) return v;
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
			if (v is Array a) {
				var et = t.GetElementType();
				if (a.Rank != 1 || et.IsPrimitive || et.IsEnum || et == typeof(string)) return a.Clone();
				var r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) l.Add(Copy(x, map, depth + 1));
				return l;
			}
			if (t.IsValueType && t.Assembly == stubs) return v;
			if (!t.IsValueType && t.Assembly != stubs && !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
			object c;
			try { c = Activator.CreateInstance(t, true); } catch (MissingMethodException) { c = RuntimeHelpers.GetUninitializedObject(t); }
			foreach (var f in Fields(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
			return c;
		}
	}
}
