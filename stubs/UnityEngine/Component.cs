// Stand-in for UnityEngine (engine absent): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		/// <summary>
		/// Unity's Component.name always reads and writes its GameObject's name; falling back to
		/// the object's own name when no GameObject is attached is this stub's own behaviour.
		/// </summary>
		public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);

		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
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
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
		public void StopCoroutine(IEnumerator routine) { foreach (var c in Player.coroutines) if (c.owner == this && c.root == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopAllCoroutines() => Player.StopCoroutines(this);

		public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.invokes.Add(new Player.Invocation { owner = this, method = methodName, at = Time.t + time, repeat = repeatRate, frame = Time.frames });
		public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
	}
}
