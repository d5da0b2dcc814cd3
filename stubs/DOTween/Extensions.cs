// Stand-in for DOTween (Demigiant, absent): the settings, control and shortcut extension methods the game calls,
// and the DOTween Pro path component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public static class TweenSettingsExtensions {
		static bool Open(Tween t) => t != null && t.active && !t.startupDone && t.parent == null;

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
			if (Open(t)) t.autoKill = autoKillOnCompletion;
			return t;
		}
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
			if (!Open(t)) return t;
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			if (t != null && t.active) t.easeType = ease;
			return t;
		}
		public static T SetId<T>(this T t, object id) where T : Tween {
			if (t != null && t.active) t.id = id;
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween {
			if (!Open(t)) return t;
			t.delay = delay; t.elapsedDelay = 0; t.delayComplete = delay <= 0;
			return t;
		}
		public static T SetRelative<T>(this T t) where T : Tween {
			if (Open(t)) t.isRelative = true;
			return t;
		}
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			if (t != null && t.active) t.onComplete = action;
			return t;
		}
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween {
			if (t != null && t.active) t.onUpdate = action;
			return t;
		}
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween {
			if (t != null && t.active) t.onStepComplete = action;
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t) => s == null || !s.active ? s : s.InsertTween(s.duration, t);
		public static Sequence Join(this Sequence s, Tween t) => s == null || !s.active ? s : s.InsertTween(s.lastInsert, t);
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s == null || !s.active ? s : s.InsertTween(atPosition, t);
		public static Sequence PrependInterval(this Sequence s, float interval) => s == null || !s.active ? s : s.Prepend(interval);
	}

	public static class TweenExtensions {
		static bool Valid(Tween t) => t != null && t.active && t.parent == null;

		public static void Kill(this Tween t, bool complete = false) {
			if (Valid(t)) t.DoKill(complete);
		}
		public static T Pause<T>(this T t) where T : Tween {
			if (Valid(t)) t.isPlaying = false;
			return t;
		}
		public static T Play<T>(this T t) where T : Tween {
			if (Valid(t) && !t.isComplete) t.isPlaying = true;
			return t;
		}
		/// <summary>
		/// Takes no arguments, unlike DOTween's Restart, which has optional includeDelay and
		/// changeDelayTo; the delay is always replayed here, as DOTween does by default.
		/// </summary>
		public static void Restart(this Tween t) {
			if (!Valid(t)) return;
			Rewind(t);
			if (t.active) t.isPlaying = true;
		}
		public static void Rewind(this Tween t) {
			if (!Valid(t)) return;
			t.elapsedDelay = 0; t.delayComplete = t.delay <= 0;
			t.isPlaying = false;
			if (t.startupDone && t.Goto(0, false, true)) t.DoKill(false);
		}
		// The full duration, loops included.
		public static float Duration(this Tween t) {
			return t == null || !t.active ? 0 : t.FullDuration;
		}
	}

	public static class ShortcutExtensions {
		internal static Tweener V3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) => TweenManager.Make<Vector3, Vector3, VectorOptions>(g, s, end, d, target, Ops.V3);
		internal static Tweener F(object target, DOGetter<float> g, DOSetter<float> s, float end, float d) => TweenManager.Make<float, float, FloatOptions>(g, s, end, d, target, Ops.F);

		/// <summary>
		/// DOMove and DOLocalMove here take no snapping argument, which DOTween's versions have.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) => V3(target, () => target.position, x => target.position = x, endValue, duration);
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 0, endValue, duration, snapping);
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 1, endValue, duration, snapping);
		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false) => MoveAxis(target, 2, endValue, duration, snapping);
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) => V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => V3(target, () => target.localScale, x => target.localScale = x, endValue, duration);
		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
			=> F(target, () => target.localScale.y, x => { Vector3 v = target.localScale; v.y = x; target.localScale = v; }, endValue, duration);

		static Tweener MoveAxis(Transform target, int axis, float endValue, float duration, bool snapping)
			=> F(target, () => target.position[axis], x => { Vector3 v = target.position; v[axis] = snapping ? (float)Math.Round(x) : x; target.position = v; }, endValue, duration);

		// Moves by byValue, adding only its own change each frame so other tweens on the position still apply.
		public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration) {
			Vector3 to = Vector3.zero;
			return V3(target, () => to, x => { Vector3 diff = x - to; to = x; target.position += diff; }, byValue, duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			var t = Rotation(target, endValue, duration);
			// Every mode other than Fast goes to the else branch and turns about the world axes
			// from the start rotation. In DOTween, FastBeyond360 goes to the given Euler angles
			// without taking the shortest way, and LocalAxisAdd turns about the object's own axes.
			if (mode == RotateMode.Fast) t.onStartup = () => t.endValue = Shortest(t.startValue, t.endValue);
			else {
				// WorldAxisAdd: turns by endValue about the world axes from where the rotation started.
				Quaternion q0 = Quaternion.identity;
				t.read = q => { q0 = q; return Vector3.zero; };
				t.write = v => Quaternion.Euler(v) * q0;
			}
			return t;
		}

		/// <summary>
		/// Has no axis constraint or up vector, which DOTween's DOLookAt takes as optional
		/// arguments; here the look rotation always uses the world up.
		/// </summary>
		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration) {
			var t = Rotation(target, Vector3.zero, duration);
			t.onStartup = () => {
				Vector3 dir = towards - target.position;
				t.endValue = dir == Vector3.zero ? t.startValue : Shortest(t.startValue, Quaternion.LookRotation(dir).eulerAngles);
			};
			return t;
		}

		static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotation(Transform target, Vector3 end, float duration) {
			var t = TweenManager.Make<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, x => target.rotation = x, end, duration, target, Ops.V3);
			t.read = q => q.eulerAngles;
			t.write = v => Quaternion.Euler(v);
			return t;
		}

		static Vector3 Shortest(Vector3 s, Vector3 e) => new Vector3(s.x + Delta(s.x, e.x), s.y + Delta(s.y, e.y), s.z + Delta(s.z, e.z));
		static float Delta(float a, float b) => ((b - a) % 360 + 540) % 360 - 180;

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
			=> F(target, () => target.volume, x => target.volume = x, Math.Max(0, Math.Min(1, endValue)), duration);
	}

	public static class ShortcutExtensions46 {
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
			=> ShortcutExtensions.F(target, () => target.alpha, x => target.alpha = x, endValue, duration);
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
			=> ShortcutExtensions.F(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
		/// <summary>
		/// Has no snapping argument, unlike DOTween's DOValue, which can round the value as it sets
		/// it.
		/// </summary>
		public static Tweener DOValue(this Slider target, float endValue, float duration)
			=> ShortcutExtensions.F(target, () => target.value, x => target.value = x, endValue, duration);
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
			=> TweenManager.Make<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, target, Ops.V2);
	}

	// DOTween Pro's path component; the game only looks it up.
	public class DOTweenPath : MonoBehaviour {
	}
}
