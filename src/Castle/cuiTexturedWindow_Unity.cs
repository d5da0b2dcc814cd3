using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A textured window drawing an engine texture with GUI.DrawTexture.
	/// </summary>
	public class cuiTexturedWindow_Unity : cuiTexturedWindow {
		protected Texture texture;

		protected cuiTexturedWindow_Unity(cuiWindow parent, Texture texture, string name) : base(parent, name) {
			this.texture = texture;
		}

		public static cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent, Texture texture, string name = "") {
			return new cuiTexturedWindow_Unity(parent, texture, name);
		}

		public Texture getTexture() {
			return texture;
		}

		public override Vector2i getNativeSize() {
			if (texture == null) return new Vector2i(0, 0);
			return new Vector2i(texture.width, texture.height);
		}

		protected override void drawThis() {
			if (texture != null) {
				Vector2i s = getScreenPos();
				GUI.DrawTexture(new Rect(s.x, s.y, Size.x, Size.y), texture);
			}
			base.drawThis();
		}
	}
}
