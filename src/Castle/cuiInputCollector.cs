using System.Collections.Generic;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// Reads the input devices once a frame (collect) and hands the result to the window manager.
	/// </summary>
	public abstract class cuiInputCollector {
		public abstract void collect();
		public abstract cuiTouchGroupEvent getTouchEvents();
		public abstract cuiMouseEvent.MouseState[] getMouseEvents();
		public abstract Vector2i getMousePos(cuiViewport viewport);
		public abstract Dictionary<Defines.Keycode, cuiKeyEvent.KeyState> getKeyEvents();
		public abstract string getRawKeyStroke();
	}
}
