// Stand-in for DOTween (Demigiant, absent): the DOTween entry class, enums, delegates, ease curves and the
// manager that advances the playing tweens once a frame on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();
	/// <summary>
	/// Only these members exist in the stub. DOTween's LoopType also has Incremental, its
	/// RotateMode also has FastBeyond360 and LocalAxisAdd, and its LogBehaviour also has Default
	/// and Verbose.
	/// </summary>
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, WorldAxisAdd }
	public enum LogBehaviour { ErrorsOnly }
	/// <summary>
	/// Only eight curves exist here. Any other DOTween ease name, such as InSine, OutBounce or the
	/// Flash eases, does not compile against this stub.
	/// </summary>
	public enum Ease { Linear, OutQuad, InOutQuad, InOutSine, InQuint, OutQuint, OutCirc, OutBack }

	public static class DOTween {
		public static bool useSafeMode = true;

		// Recycling only pools tween objects in DOTween, here every tween is new; errors kept by safe mode are always logged.
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) {
			if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
			=> TweenManager.Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, null, Ops.V3);

		public static TweenerCore<string, string, StringOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
			=> TweenManager.Make<string, string, StringOptions>(getter, setter, endValue, duration, null, Ops.Str);

		public static Sequence Sequence() {
			var s = new Sequence();
			TweenManager.Add(s);
			return s;
		}

		// Kills the tweens whose target or id is targetOrId (tweens nested in a Sequence are not reached).
		public static int Kill(object targetOrId, bool complete = false) {
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (var t in TweenManager.Snapshot())
				if (t.active && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))) { t.DoKill(complete); n++; }
			return n;
		}

		public static int KillAll(bool complete = false) {
			int n = 0;
			foreach (var t in TweenManager.Snapshot())
				if (t.active) { t.DoKill(complete); n++; }
			return n;
		}
	}

	internal static class TweenManager {
		static readonly List<Tween> active = new List<Tween>();
		static bool hooked;

		internal static void Add(Tween t) {
			// Every tween here is advanced by Update below, which is hooked to Player.OnFrame when
			// the first tween is made. DOTween instead drives tweens from its own component and
			// can run them in normal, late, fixed or manual updates.
			if (!hooked) { hooked = true; Player.OnFrame += Update; }
			active.Add(t);
		}
		internal static void Remove(Tween t) => active.Remove(t);
		internal static Tween[] Snapshot() => active.ToArray();

		internal static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, object target, Ops<T2> ops) where TO : struct {
			var t = new TweenerCore<T1, T2, TO> { getter = getter, setter = setter, endValue = endValue, duration = duration, target = target, ops = ops };
			t.read = v => (T2)(object)v;
			t.write = v => (T1)(object)v;
			Add(t);
			return t;
		}

		// One frame: tweens made during this pass (e.g. in a callback) start on the next frame.
		static void Update() {
			float dt = Time.deltaTime;
			foreach (var t in Snapshot()) {
				if (!t.active || !t.isPlaying) continue;
				float d = dt;
				if (!t.delayComplete) {
					t.elapsedDelay += d;
					if (t.elapsedDelay < t.delay) continue;
					d = t.elapsedDelay - t.delay;
					t.delayComplete = true;
				}
				bool kill = t.Goto(t.fullPos + d, true);
				if (t.active && (kill || t.isComplete && t.autoKill)) t.DoKill(false);
			}
		}

		internal static void Fire(TweenCallback c) {
			if (c == null) return;
			if (!DOTween.useSafeMode) { c(); return; }
			try { c(); } catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
		}
	}

	internal static class EaseCurve {
		const float Back = 1.70158f;
		static float Pow(float t, int n) => (float)Math.Pow(t, n);

		internal static float Evaluate(Ease e, float t) {
			switch (e) {
				case Ease.OutQuad: return 1 - Pow(1 - t, 2);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Pow(-2 * t + 2, 2) / 2;
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
				case Ease.InQuint: return Pow(t, 5);
				case Ease.OutQuint: return 1 - Pow(1 - t, 5);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.OutBack: { float u = t - 1; return u * u * ((Back + 1) * u + Back) + 1; }
				default: return t;
			}
		}
	}
}

namespace DG.Tweening.Core {
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options {
	public struct VectorOptions { }
	public struct FloatOptions { }
	public struct QuaternionOptions { }
	public struct StringOptions { }
}
