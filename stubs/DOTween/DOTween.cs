// Stand-in for DOTween (Demigiant, absent): the DOTween entry class, enums, delegates, ease curves and the
// manager that advances the playing tweens once a frame on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }
	public enum Ease {
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	public static class DOTween {
		public static bool useSafeMode = true;
		public static Ease defaultEaseType = Ease.OutQuad;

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

		// Kills the tweens whose target is targetOrId (tweens nested in a Sequence are not reached).
		public static int Kill(object targetOrId, bool complete = false) {
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (var t in TweenManager.Snapshot())
				if (t.active && ReferenceEquals(t.target, targetOrId)) { t.DoKill(complete); n++; }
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
		static float InOutPow(float t, int n) => t < 0.5f ? Pow(2, n - 1) * Pow(t, n) : 1 - Pow(-2 * t + 2, n) / 2;
		static float OutBounce(float t) {
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		}
		static float Elastic(float t, float p) => -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));

		internal static float Evaluate(Ease e, float t) {
			if (e == Ease.Unset) e = DOTween.defaultEaseType;
			switch (e) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
				case Ease.InQuad: return Pow(t, 2);
				case Ease.OutQuad: return 1 - Pow(1 - t, 2);
				case Ease.InOutQuad: return InOutPow(t, 2);
				case Ease.InCubic: return Pow(t, 3);
				case Ease.OutCubic: return 1 - Pow(1 - t, 3);
				case Ease.InOutCubic: return InOutPow(t, 3);
				case Ease.InQuart: return Pow(t, 4);
				case Ease.OutQuart: return 1 - Pow(1 - t, 4);
				case Ease.InOutQuart: return InOutPow(t, 4);
				case Ease.InQuint: return Pow(t, 5);
				case Ease.OutQuint: return 1 - Pow(1 - t, 5);
				case Ease.InOutQuint: return InOutPow(t, 5);
				case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
				case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1 - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1 - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
				case Ease.InElastic: return t <= 0 || t >= 1 ? t : Elastic(t, 0.3f);
				case Ease.OutElastic: return t <= 0 || t >= 1 ? t : 1 - Elastic(1 - t, 0.3f);
				case Ease.InOutElastic: return t <= 0 || t >= 1 ? t : t < 0.5f ? 0.5f * Elastic(2 * t, 0.45f) : 1 - 0.5f * Elastic(2 - 2 * t, 0.45f);
				case Ease.InBack: return t * t * ((Back + 1) * t - Back);
				case Ease.OutBack: { float u = t - 1; return u * u * ((Back + 1) * u + Back) + 1; }
				case Ease.InOutBack: {
					const float s = Back * 1.525f;
					float u = 2 * t;
					if (u < 1) return 0.5f * u * u * ((s + 1) * u - s);
					u -= 2; return 0.5f * (u * u * ((s + 1) * u + s) + 2);
				}
				case Ease.InBounce: return 1 - OutBounce(1 - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1 - OutBounce(1 - 2 * t)) : 0.5f * OutBounce(2 * t - 1) + 0.5f;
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
