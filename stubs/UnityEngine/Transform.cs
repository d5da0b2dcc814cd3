// Stand-in for UnityEngine.Transform (engine absent): the hierarchy with local and world position, rotation and
// scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Keeps a parent, ordered children and local position, rotation and scale, and works out world
	/// values by walking up through the parents.
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position {
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// World scale here is the per-axis product of the scales up the chain, with rotation
		/// ignored; Unity's lossyScale takes rotated parents into account.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		/// <summary>
		/// up can only be read in this stub; Unity's Transform.up can also be set.
		/// </summary>
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 r = lp + lr * Vector3.Scale(ls, p);
			return parentT == null ? r : parentT.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == null) p = null; // a destroyed parent counts as none
			if (ReferenceEquals(p, parentT)) return;
			for (var x = p; x != null; x = x.parentT)
				if (x == this) { Debug.LogError("Cannot set the parent of " + name + " to one of its children."); return; }
			var go = gameObject;
			bool was = go.Live;
			var sd = go.SceneData;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this); else go.scene = sd;
			if (worldPositionStays) {
				position = wp; rotation = wr;
				Vector3 s = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			go.Changed(was);
		}
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		// A direct child by name, or a path "a/b" below this transform.
		public Transform Find(string name) {
			var t = this;
			foreach (var part in name.Split('/')) {
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public void SetSiblingIndex(int index) {
			// A root transform keeps its order here, while Unity reorders it among the scene's
			// root objects.
			if (parentT == null) return;
			var l = parentT.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		// Walks by index like Unity's enumerator, so removing the current child while iterating skips one.
		public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) lr = lr * q; else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
	}

	public class UnityException : System.Exception {
		public UnityException(string message) : base(message) { }
	}
	public class MissingReferenceException : System.SystemException { }
}
