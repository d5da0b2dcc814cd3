using System.Collections.Generic;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// The touches in one frame, in the engine's input space (bottom-left origin).
	/// </summary>
	public class cuiTouchGroupEvent : cuiInputEvent {
		public struct TouchPoint {
			public Vector2i Pos;
			public cuiMouseEvent.MouseState State;
		}

		private readonly List<TouchPoint> touches;

		public cuiTouchGroupEvent(List<TouchPoint> touches) {
			this.touches = touches ?? new List<TouchPoint>();
		}

		public List<TouchPoint> Touches {
			get { return touches; }
		}
	}
}
