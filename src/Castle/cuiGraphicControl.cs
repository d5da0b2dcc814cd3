namespace Castle {
	/// <summary>
	/// A window that shows a graphic, such as a button's background.
	/// </summary>
	public abstract class cuiGraphicControl : cuiWindow {
		protected cuiGraphicControl(cuiWindow parent, string name) : base(parent, name) { }
	}
}
