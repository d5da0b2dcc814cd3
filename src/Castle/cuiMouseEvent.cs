using Castle.Units;

namespace Castle {
	/// <summary>
	/// The mouse in one frame: the state of each button and the position in castle space (top-left origin).
	/// </summary>
	public class cuiMouseEvent : cuiInputEvent {
		public enum MouseState { NONE, PRESS, DOWN, RELEASE }

		private readonly MouseState[] buttons;
		private readonly Vector2i pos;

		/// <summary>
		/// Set by the topmost window under a press, so windows below do not take the focus too.
		/// </summary>
		internal bool focusTaken = false;

		public cuiMouseEvent(MouseState[] buttons, Vector2i pos) {
			this.buttons = buttons;
			this.pos = pos;
		}

		public Vector2i Pos {
			get { return pos; }
		}

		public MouseState button(int index) {
			return buttons[index];
		}
	}
}
