// Stand-in for UnityEngine (engine absent): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
// Owned by the core engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
	}

	public class Behaviour : Component {
		internal bool on = true, awoken, enabledSent, started;

		// Toggling sends OnEnable/OnDisable while the object is active.
		public bool enabled {
			get => on;
			set {
				if (on == value) return;
				on = value;
				if (go == null || !awoken || !go.Live) return;
				if (value) Player.Wake(this);
				else if (enabledSent) { enabledSent = false; Player.Send(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) {
			var mi = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Player.FindMethod(GetType(), methodName, 1);
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)mi.Invoke(this, mi.GetParameters().Length == 0 ? null : new[] { value });
			return Player.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in Player.coroutines) if (c.owner == this && c.root == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in Player.coroutines) if (c.owner == this && c.method == methodName) c.Stop(); }
		public void StopAllCoroutines() => Player.StopCoroutines(this);

		public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Invocation { owner = this, method = methodName, at = Time.t + time, repeat = -1, frame = Time.frames });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.invokes.Add(new Player.Invocation { owner = this, method = methodName, at = Time.t + time, repeat = repeatRate, frame = Time.frames });
		public void CancelInvoke() => Player.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => Player.invokes.Exists(i => i.owner == this);
		public bool IsInvoking(string methodName) => Player.invokes.Exists(i => i.owner == this && i.method == methodName);
	}
}
