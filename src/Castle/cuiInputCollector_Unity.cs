using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// Reads the engine's Input: three mouse buttons, the arrow keys, the typed characters and the touches.
	/// </summary>
	public class cuiInputCollector_Unity : cuiInputCollector {
		private cuiMouseEvent.MouseState[] mouse = new cuiMouseEvent.MouseState[3];
		private Vector3 mousePosition;
		private Dictionary<Defines.Keycode, cuiKeyEvent.KeyState> keys = new Dictionary<Defines.Keycode, cuiKeyEvent.KeyState>();
		private string rawKeyStroke = string.Empty;
		private List<cuiTouchGroupEvent.TouchPoint> touches = new List<cuiTouchGroupEvent.TouchPoint>();

		public cuiInputCollector_Unity() { }

		public override void collect() {
			mouse = new cuiMouseEvent.MouseState[3];
			for (int i = 0; i < mouse.Length; i++) {
				if (Input.GetMouseButtonDown(i)) mouse[i] = cuiMouseEvent.MouseState.PRESS;
				else if (Input.GetMouseButtonUp(i)) mouse[i] = cuiMouseEvent.MouseState.RELEASE;
				else if (Input.GetMouseButton(i)) mouse[i] = cuiMouseEvent.MouseState.DOWN;
				else mouse[i] = cuiMouseEvent.MouseState.NONE;
			}
			mousePosition = Input.mousePosition;

			keys = new Dictionary<Defines.Keycode, cuiKeyEvent.KeyState>();
			keys[Defines.Keycode.UP] = keyState(KeyCode.UpArrow);
			keys[Defines.Keycode.DOWN] = keyState(KeyCode.DownArrow);
			keys[Defines.Keycode.LEFT] = keyState(KeyCode.LeftArrow);
			keys[Defines.Keycode.RIGHT] = keyState(KeyCode.RightArrow);
			rawKeyStroke = Input.inputString ?? string.Empty;

			touches = new List<cuiTouchGroupEvent.TouchPoint>();
			for (int i = 0; i < Input.touchCount; i++) {
				Touch t = Input.GetTouch(i);
				cuiTouchGroupEvent.TouchPoint p = new cuiTouchGroupEvent.TouchPoint();
				p.Pos = new Vector2i(t.position.x, t.position.y);
				if (t.phase == TouchPhase.Began) p.State = cuiMouseEvent.MouseState.PRESS;
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) p.State = cuiMouseEvent.MouseState.RELEASE;
				else p.State = cuiMouseEvent.MouseState.DOWN;
				touches.Add(p);
			}
		}

		private static cuiKeyEvent.KeyState keyState(KeyCode key) {
			if (Input.GetKeyDown(key)) return cuiKeyEvent.KeyState.PRESS;
			if (Input.GetKeyUp(key)) return cuiKeyEvent.KeyState.RELEASE;
			if (Input.GetKey(key)) return cuiKeyEvent.KeyState.DOWN;
			return cuiKeyEvent.KeyState.NONE;
		}

		public override cuiTouchGroupEvent getTouchEvents() {
			return new cuiTouchGroupEvent(touches);
		}

		public override cuiMouseEvent.MouseState[] getMouseEvents() {
			return mouse;
		}

		/// <summary>
		/// The engine's mouse position (bottom-left origin) in the viewport's castle space.
		/// </summary>
		public override Vector2i getMousePos(cuiViewport viewport) {
			Vector2i input = new Vector2i(mousePosition.x, mousePosition.y);
			if (viewport == null) return new Vector2i(input.x, Screen.height - input.y);
			return viewport.transformUnityInputToCastleSpace(input);
		}

		public override Dictionary<Defines.Keycode, cuiKeyEvent.KeyState> getKeyEvents() {
			return keys;
		}

		public override string getRawKeyStroke() {
			return rawKeyStroke;
		}
	}
}
