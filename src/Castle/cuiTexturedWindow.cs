namespace Castle {
	/// <summary>
	/// A graphic window that shows a texture stretched over its area.
	/// </summary>
	public abstract class cuiTexturedWindow : cuiGraphicControl {
		protected cuiTexturedWindow(cuiWindow parent, string name) : base(parent, name) { }
	}
}
