using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// The keys in one frame: the state of the keys the windows know and the characters typed.
	/// </summary>
	public class cuiKeyEvent : cuiInputEvent {
		public enum KeyState { NONE, PRESS, DOWN, RELEASE }

		private readonly Dictionary<Defines.Keycode, KeyState> keys;
		private readonly string rawKeyStroke;

		public cuiKeyEvent(Dictionary<Defines.Keycode, KeyState> keys, string rawKeyStroke) {
			this.keys = keys ?? new Dictionary<Defines.Keycode, KeyState>();
			this.rawKeyStroke = rawKeyStroke ?? string.Empty;
		}

		public bool isKey(Defines.Keycode key, KeyState state) {
			KeyState s;
			if (!keys.TryGetValue(key, out s)) s = KeyState.NONE;
			return s == state;
		}

		public string RawKeyStroke {
			get { return rawKeyStroke; }
		}
	}
}
