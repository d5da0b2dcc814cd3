namespace Castle {
	/// <summary>
	/// The touches in one frame; the window manager hands it on, no window reads touches.
	/// </summary>
	public class cuiTouchGroupEvent : cuiInputEvent {
	}
}
