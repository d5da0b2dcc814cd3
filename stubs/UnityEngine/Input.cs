// Stand-in for UnityEngine.Input (engine absent): no devices; keys and buttons are up, axes 0 and no touches unless a
// test sets them with the setters of the stand-in's own (SetKey, SetMouseButton, SetTouches, mousePosition).
// Down/Up edges are computed at the start of each frame. KeyCode has Unity's values for the keys the code names.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Touch[] touchList = new Touch[0];
		static string typed = "", typedNow = "";

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static bool anyKey => held.Count > 0;
		// No device moves an axis.
		public static float GetAxis(string axisName) => 0f;
		public static Vector3 mousePosition { get; set; }
		// Characters typed during this frame.
		public static string inputString => typedNow;
		public static bool mousePresent => true;
		public static bool touchSupported { get; set; }
		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static Touch GetTouch(int index) => touchList[index];

		public static void SetKey(KeyCode key, bool pressed) { if (pressed) held.Add(key); else held.Remove(key); }
		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
		public static void SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];
		// Characters that inputString returns during the next frame only.
		public static void SetInputString(string text) => typed = text ?? "";

		internal static void NextFrame() {
			down.Clear(); up.Clear();
			down.UnionWith(held.Except(before));
			up.UnionWith(before.Except(held));
			before.Clear(); before.UnionWith(held);
			typedNow = typed; typed = "";
		}
		internal static void Reset() {
			held.Clear(); before.Clear(); down.Clear(); up.Clear();
			touchList = new Touch[0]; typed = typedNow = ""; mousePosition = Vector3.zero; touchSupported = false;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode {
		Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, LeftBracket = 91, RightBracket = 93,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F12 = 293, LeftShift = 304, Mouse0 = 323
	}
}
