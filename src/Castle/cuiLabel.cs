using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A text control that shows its text with its font.
	/// </summary>
	public class cuiLabel : cuiTextControl {
		protected cuiLabel(cuiWindow parent, string val, string name) : base(parent, val, name) { }

		public static cuiLabel makeLabel(cuiWindow parent, string val, string name) {
			return new cuiLabel(parent, val, name);
		}

		protected override void drawThis() {
			Vector2i s = getScreenPos();
			GUI.Label(new Rect(s.x, s.y, Size.x, Size.y), Value, getRenderStyle());
			base.drawThis();
		}
	}
}
