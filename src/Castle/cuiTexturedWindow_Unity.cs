using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A textured window holding an engine texture.
	/// </summary>
	public class cuiTexturedWindow_Unity : cuiTexturedWindow {
		protected Texture texture;

		protected cuiTexturedWindow_Unity(cuiWindow parent, Texture texture, string name) : base(parent, name) {
			this.texture = texture;
		}

		public Texture getTexture() {
			return texture;
		}

		/// <summary>
		/// The texture's own size in pixels.
		/// </summary>
		public Vector2i getNativeSize() {
			return new Vector2i(texture.width, texture.height);
		}
	}
}
