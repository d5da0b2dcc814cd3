// Stand-in for UnityEngine (engine absent): Animator, legacy Animation and curves. They keep what is set on them; no pose is computed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AvatarIKGoal { LeftHand = 2, RightHand = 3 }

	public class RuntimeAnimatorController : Object {
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class AnimationClip : Object {
		public float length;
	}

	public class StateMachineBehaviour : ScriptableObject {
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
	}

	public struct AnimatorStateInfo {
		internal int nameHash;
		internal float len;
		public int shortNameHash => nameHash;
		public float length => len;
		public bool IsName(string name) => Animator.StringToHash(name) == nameHash;
		// No controller here gives its states tags.
		public bool IsTag(string tag) => false;
	}

	// Holds parameters, IK goals and the state last played per layer. States are known once played.
	public class Animator : Behaviour {
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, int> layerStates = new Dictionary<int, int>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		readonly Vector3[] ikPos = new Vector3[4];
		readonly Quaternion[] ikRot = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
		readonly float[] ikPosW = new float[4], ikRotW = new float[4];
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
		/// <summary>
		/// Unity reports the controller's own layers; here the count is one more than the highest
		/// layer played or weighted, and 0 without a controller.
		/// </summary>
		public int layerCount => runtimeAnimatorController != null ? 1 + Math.Max(0, MaxLayer()) : 0;
		int MaxLayer() { int m = 0; foreach (var k in layerStates.Keys) m = Math.Max(m, k); foreach (var k in layerWeights.Keys) m = Math.Max(m, k); return m; }

		public static int StringToHash(string name) {
			uint crc = 0xFFFFFFFF;
			foreach (char ch in name) { crc ^= (byte)ch; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
			return (int)~crc;
		}

		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		/// <summary>
		/// A trigger stays set until ResetTrigger, since no transition here consumes it as Unity's
		/// does.
		/// </summary>
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) { parameters[id] = false; }
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
		public void SetFloat(int id, float v) { parameters[id] = v; }
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
		public void SetInteger(string name, int v) => SetInteger(StringToHash(name), v);
		public void SetInteger(int id, int v) { parameters[id] = v; }

		public void Play(int hash, int layer, float normalizedTime) {
			// A negative layer is stored as layer 0 and normalizedTime is ignored, whereas Unity
			// looks for the layer that holds the state.
			layerStates[layer < 0 ? 0 : layer] = hash;
			knownStates.Add(hash);
		}
		readonly HashSet<int> knownStates = new HashSet<int>();
		public bool HasState(int layerIndex, int stateID) => knownStates.Contains(stateID);
		/// <summary>
		/// No time passes here: IsInTransition is always false and Update moves nothing, where
		/// Unity evaluates the controller.
		/// </summary>
		public bool IsInTransition(int layerIndex) => false;
		public void Update(float deltaTime) { }
		public void SetLayerWeight(int layer, float w) { layerWeights[layer] = w; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
			var info = new AnimatorStateInfo { len = 1f };
			if (layerStates.TryGetValue(layer, out int hash)) {
				info.nameHash = hash;
				if (runtimeAnimatorController != null)
					foreach (var c in runtimeAnimatorController.animationClips)
						if (c != null && StringToHash(c.name) == hash) info.len = c.length;
			}
			return info;
		}

		public void SetIKPosition(AvatarIKGoal g, Vector3 p) { ikPos[(int)g] = p; }
		public Vector3 GetIKPosition(AvatarIKGoal g) => ikPos[(int)g];
		public void SetIKRotation(AvatarIKGoal g, Quaternion q) { ikRot[(int)g] = q; }
		public Quaternion GetIKRotation(AvatarIKGoal g) => ikRot[(int)g];
		public void SetIKPositionWeight(AvatarIKGoal g, float w) { ikPosW[(int)g] = Mathf.Clamp01(w); }
		public void SetIKRotationWeight(AvatarIKGoal g, float w) { ikRotW[(int)g] = Mathf.Clamp01(w); }
	}

	public class AnimationState {
		public AnimationClip clip;
		public string name;
		public float time;
		public bool enabled;
		public float length => clip != null ? clip.length : 0f;
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
	}

	// Legacy Animation: keeps clips by name and which is playing.
	public class Animation : Behaviour, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public AnimationState this[string name] { get { foreach (var s in states) if (s.name == name) return s; return null; } }
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public void AddClip(AnimationClip c, string newName) {
			var s = this[newName];
			if (s == null) { s = new AnimationState { name = newName }; states.Add(s); }
			s.clip = c;
		}
		public bool Play() {
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}
		public bool Play(string name) {
			var st = this[name];
			if (st == null) return false;
			foreach (var s in states) if (s != st) s.enabled = false;
			st.enabled = true;
			return true;
		}
		public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0f; } }
		public IEnumerator GetEnumerator() => states.GetEnumerator();
	}

	public struct Keyframe {
		public float time, value, inTangent, outTangent;
	}

	public class AnimationCurve {
		/// <summary>
		/// Nothing here adds keys, so every curve stays empty and Evaluate returns 0, unlike Unity
		/// curves, which take keys from their constructor or AddKey.
		/// </summary>
		Keyframe[] k = new Keyframe[0];
		public Keyframe[] keys => (Keyframe[])k.Clone();
		public int length => k.Length;
		// Cubic Hermite between keys with their tangents; clamped outside the key range.
		public float Evaluate(float t) {
			if (k.Length == 0) return 0f;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 0;
			while (t > k[i + 1].time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
