using Castle.Units;

namespace Castle {
	/// <summary>
	/// A graphic window that shows a texture stretched over its area.
	/// </summary>
	public abstract class cuiTexturedWindow : cuiGraphicControl {
		protected cuiTexturedWindow(cuiWindow parent, string name) : base(parent, name) { }

		/// <summary>
		/// The texture's own size in pixels.
		/// </summary>
		public abstract Vector2i getNativeSize();
	}
}
