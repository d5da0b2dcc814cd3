// Stand-in for DOTween (Demigiant, absent): Tween, Tweener, TweenerCore and Sequence with their timing,
// loops, ease and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening {
	public abstract class Tween {
		internal object target, id;
		internal float duration, delay, elapsedDelay, fullPos;
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease easeType;
		internal bool isRelative, autoKill = true, active = true, isPlaying = true, isComplete;
		internal bool startupDone, delayComplete = true;
		internal Sequence parent;
		internal float seqStart;
		internal TweenCallback onComplete, onUpdate, onStepComplete;

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
		internal float SeqEnd => seqStart + FullDuration;
		internal abstract void Startup();
		internal abstract bool Apply(int cycle, float pos, bool fire);

		internal bool TargetGone() => target is UnityEngine.Object o && o == null;

		// Moves to a position of the whole tween (loops included); true when the tween must be killed.
		internal bool Goto(float to, bool fire, bool rewind = false) {
			if (TargetGone()) return true;
			try {
				if (!startupDone) { startupDone = true; Startup(); }
			} catch (Exception e) when (DOTween.useSafeMode) {
				Debug.LogWarning("DOTween: tween killed at startup: " + e.Message);
				return true;
			}
			int prevLoops = completedLoops;
			bool wasComplete = isComplete;
			int cycle; float pos;
			fullPos = Math.Max(0, Math.Min(to, FullDuration));
			if (duration <= 0) {
				isComplete = !rewind;
				completedLoops = isComplete ? Math.Max(loops, 1) : 0;
				cycle = Math.Max(completedLoops - 1, 0); pos = 0;
			} else if (loops >= 0 && fullPos >= FullDuration) {
				isComplete = true; completedLoops = loops; cycle = loops - 1; pos = duration;
			} else {
				isComplete = false;
				completedLoops = (int)(fullPos / duration);
				cycle = completedLoops; pos = fullPos - completedLoops * duration;
			}
			if (Apply(cycle, pos, fire)) return true;
			if (isComplete) isPlaying = false;
			if (!fire || !active) return false;
			TweenManager.Fire(onUpdate);
			for (int i = prevLoops; i < completedLoops && active; i++) TweenManager.Fire(onStepComplete);
			if (isComplete && !wasComplete && active) TweenManager.Fire(onComplete);
			return false;
		}

		internal float Eased(int cycle, float pos) {
			if (loopType == LoopType.Yoyo && cycle % 2 == 1) pos = duration - pos;
			return duration <= 0 ? (isComplete ? 1 : 0) : EaseCurve.Evaluate(easeType, pos / duration);
		}

		internal void DoKill(bool complete) {
			if (!active) return;
			if (complete && !isComplete && loops >= 0) {
				delayComplete = true;
				Goto(FullDuration, true);
				if (!active) return;
			}
			active = false; isPlaying = false;
			TweenManager.Remove(this);
			if (this is Sequence s) foreach (var t in s.items) { t.active = false; t.isPlaying = false; }
		}
	}

	/// <summary>
	/// Every tweener here starts with OutQuad, whatever the setting; DOTween instead takes
	/// DOTween.defaultEaseType, which is OutQuad unless changed.
	/// </summary>
	public abstract class Tweener : Tween {
		// OutQuad is DOTween's default ease.
		internal Tweener() { easeType = Ease.OutQuad; }
	}

	public sealed class Sequence : Tween {
		internal readonly List<Tween> items = new List<Tween>();
		internal float lastInsert, lastPos;
		int lastCycle;

		internal Sequence() { easeType = Ease.Linear; }

		/// <summary>
		/// DOTween's insert also sets the nested tween's autoKill to false and its delay to zero,
		/// and logs a warning when it turns infinite loops into one; here autoKill and delay are
		/// kept, and infinite loops become one loop without a warning.
		/// </summary>
		internal Sequence InsertTween(float at, Tween t) {
			if (startupDone || t == null || !t.active || t.parent != null || t == this) return this;
			TweenManager.Remove(t);
			t.parent = this;
			if (t.loops < 0) t.loops = 1;
			t.delayComplete = true;
			t.seqStart = lastInsert = at + t.delay;
			items.Add(t);
			duration = Math.Max(duration, t.SeqEnd);
			return this;
		}

		internal Sequence Prepend(float interval) {
			if (startupDone) return this;
			foreach (var t in items) t.seqStart += interval;
			duration += interval;
			return this;
		}

		internal override void Startup() => items.Sort((a, b) => a.seqStart.CompareTo(b.seqStart));

		bool Backward(int cycle) => loopType == LoopType.Yoyo && cycle % 2 == 1;

		internal override bool Apply(int cycle, float pos, bool fire) {
			if (cycle < lastCycle) {
				if (Run(lastPos, 0, false)) return true;
				lastCycle = cycle; lastPos = 0;
			}
			while (lastCycle < cycle) {
				float end = Backward(lastCycle) ? 0 : duration;
				if (Run(lastPos, end, fire)) return true;
				lastCycle++;
				lastPos = Backward(lastCycle) ? duration : 0;
				if (lastPos != end && Run(end, lastPos, false)) return true;
			}
			float to = Eased(cycle, pos) * duration;
			bool kill = Run(lastPos, to, fire);
			lastPos = to;
			return kill;
		}

		// Moves the nested tweens that the span from..to of one cycle passes over.
		bool Run(float from, float to, bool fire) {
			if (to >= from) {
				for (int i = 0; i < items.Count && active; i++) {
					var t = items[i];
					if (to >= t.seqStart && from <= t.SeqEnd && t.Goto(Math.Min(to - t.seqStart, t.FullDuration), fire)) return true;
				}
			} else {
				for (int i = items.Count - 1; i >= 0 && active; i--) {
					var t = items[i];
					if (t.startupDone && from >= t.seqStart && to <= t.SeqEnd && t.Goto(Math.Max(to - t.seqStart, 0), fire, to <= t.seqStart)) return true;
				}
			}
			return false;
		}
	}
}

namespace DG.Tweening.Core {
	internal sealed class Ops<T> {
		internal Func<T, T, T> plus, minus;
		internal Func<T, float, T> mul;
		internal Func<T, T, float, T> lerp;
	}

	internal static class Ops {
		internal static readonly Ops<float> F = new Ops<float> { plus = (a, b) => a + b, minus = (a, b) => a - b, mul = (a, f) => a * f };
		internal static readonly Ops<Vector2> V2 = new Ops<Vector2> { plus = (a, b) => a + b, minus = (a, b) => a - b, mul = (a, f) => a * f };
		internal static readonly Ops<Vector3> V3 = new Ops<Vector3> { plus = (a, b) => a + b, minus = (a, b) => a - b, mul = (a, f) => a * f };
		internal static readonly Ops<string> Str = new Ops<string> { plus = (a, b) => a + b, minus = (e, s) => e, lerp = Reveal };

		// DOTween's string tween: the end text replaces the start text from the left, char by char.
		static string Reveal(string start, string end, float f) {
			start = start ?? ""; end = end ?? "";
			int len = Math.Max(0, Math.Min(end.Length, (int)Math.Round(end.Length * f)));
			if (len >= end.Length || len >= start.Length) return end.Substring(0, len);
			int keep = start.Length > end.Length ? start.Length - (int)(start.Length * (float)len / end.Length) : start.Length - len;
			return end.Substring(0, len) + start.Substring(len, keep);
		}
	}

	public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
		internal DOGetter<T1> getter;
		internal DOSetter<T1> setter;
		internal T2 startValue, endValue, changeValue;
		internal Ops<T2> ops;
		internal Func<T1, T2> read;
		internal Func<T2, T1> write;
		internal Action onStartup;

		internal override void Startup() {
			startValue = read(getter());
			if (isRelative) endValue = ops.plus(startValue, endValue);
			onStartup?.Invoke();
			changeValue = ops.minus(endValue, startValue);
		}

		internal override bool Apply(int cycle, float pos, bool fire) {
			float f = Eased(cycle, pos);
			T2 v;
			if (ops.lerp != null) v = ops.lerp(startValue, changeValue, f);
			else v = ops.plus(startValue, ops.mul(changeValue, f));
			try {
				setter(write(v));
			} catch (Exception e) when (DOTween.useSafeMode) {
				Debug.LogWarning("DOTween: tween killed, its setter failed: " + e.Message);
				return true;
			}
			return false;
		}
	}
}
