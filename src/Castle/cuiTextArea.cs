/*
 * Draws an editable text control as an engine GUI box over its area, with key editing inherited
 * from cuiTextControlDynamic.
 */
using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A multiline editable text box.
	/// </summary>
	public class cuiTextArea : cuiTextControlDynamic {
		protected cuiTextArea(cuiWindow parent, string name) : base(parent, name) { }

		public static cuiTextArea makeTextArea(cuiWindow parent) {
			return new cuiTextArea(parent, string.Empty);
		}

		protected override void drawThis() {
			Vector2i s = getScreenPos();
			GUI.Box(new Rect(s.x, s.y, Size.x, Size.y), Value, getRenderStyle());
			// Base drawing runs after the box, so anything it paints lands on top.
			base.drawThis();
		}
	}
}
