/*
 * Samples the engine's mouse and keyboard once per collect call and stores the results in fields,
 * which the getters return until the next collect. Collect must therefore run before the getters
 * in each frame. Each collect builds a new mouse array and a new key dictionary instead of
 * refilling the old ones.
 */
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// Reads the engine's Input: three mouse buttons, presses of the arrow keys and the typed characters.
	/// </summary>
	public class cuiInputCollector_Unity : cuiInputCollector {
		private cuiMouseEvent.MouseState[] mouse = new cuiMouseEvent.MouseState[3];
		private Vector3 mousePosition;
		private Dictionary<Defines.Keycode, cuiKeyEvent.KeyState> keys = new Dictionary<Defines.Keycode, cuiKeyEvent.KeyState>();
		private string rawKeyStroke = string.Empty;

		public cuiInputCollector_Unity() { }

		public override void collect() {
			// When a button goes down and up within one frame, GetMouseButtonDown is checked
			// first, so PRESS wins over RELEASE.
			mouse = new cuiMouseEvent.MouseState[3];
			for (int i = 0; i < mouse.Length; i++) {
				if (Input.GetMouseButtonDown(i)) mouse[i] = cuiMouseEvent.MouseState.PRESS;
				else if (Input.GetMouseButtonUp(i)) mouse[i] = cuiMouseEvent.MouseState.RELEASE;
				else if (Input.GetMouseButton(i)) mouse[i] = cuiMouseEvent.MouseState.DOWN;
				else mouse[i] = cuiMouseEvent.MouseState.NONE;
			}
			mousePosition = Input.mousePosition;

			keys = new Dictionary<Defines.Keycode, cuiKeyEvent.KeyState>();
			// GetKeyDown is true only in the frame a key goes down, so a held arrow key reads
			// PRESS once and NONE after that.
			keys[Defines.Keycode.UP] = keyState(KeyCode.UpArrow);
			keys[Defines.Keycode.DOWN] = keyState(KeyCode.DownArrow);
			keys[Defines.Keycode.LEFT] = keyState(KeyCode.LeftArrow);
			keys[Defines.Keycode.RIGHT] = keyState(KeyCode.RightArrow);
			rawKeyStroke = Input.inputString ?? string.Empty;
		}

		private static cuiKeyEvent.KeyState keyState(KeyCode key) {
			return Input.GetKeyDown(key) ? cuiKeyEvent.KeyState.PRESS : cuiKeyEvent.KeyState.NONE;
		}

		public override cuiTouchGroupEvent getTouchEvents() {
			// Every call returns a new, empty touch group.
			return new cuiTouchGroupEvent();
		}

		public override cuiMouseEvent.MouseState[] getMouseEvents() {
			return mouse;
		}

		/// <summary>
		/// The engine's mouse position (bottom-left origin) in the viewport's castle space.
		/// </summary>
		public override Vector2i getMousePos(cuiViewport viewport) {
			// The stored position is converted when this is called, using the viewport given, so
			// one frame's position can be mapped into different viewports.
			return viewport.transformUnityInputToCastleSpace(new Vector2i(mousePosition.x, mousePosition.y));
		}

		public override Dictionary<Defines.Keycode, cuiKeyEvent.KeyState> getKeyEvents() {
			return keys;
		}

		public override string getRawKeyStroke() {
			return rawKeyStroke;
		}
	}
}
