namespace Castle {
	/// <summary>
	/// The viewport on the engine's screen; the window manager sets its sizes from Screen each frame.
	/// </summary>
	public class cuiViewport_Unity : cuiViewport {
		public cuiViewport_Unity() : base() { }
	}
}
