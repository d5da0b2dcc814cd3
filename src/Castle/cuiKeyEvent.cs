using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// The keys in one frame: which of the keys the windows know were pressed, and the characters typed.
	/// </summary>
	public class cuiKeyEvent : cuiInputEvent {
		public enum KeyState { NONE, PRESS }

		private readonly Dictionary<Defines.Keycode, KeyState> keys;
		private readonly string rawKeyStroke;

		public cuiKeyEvent(Dictionary<Defines.Keycode, KeyState> keys, string rawKeyStroke) {
			this.keys = keys;
			this.rawKeyStroke = rawKeyStroke;
		}

		public bool isKey(Defines.Keycode key, KeyState state) {
			return keys[key] == state;
		}

		public string RawKeyStroke {
			get { return rawKeyStroke; }
		}
	}
}
