/*
 * Computes a target window's position and size as fractions of the viewport resolution,
 * implementing both the position and the size styler interfaces. The position is used only after
 * it has been set, by setPos or a ScreenPos attribute, and the same holds for the size with
 * setSize or ScreenSize. Every such setting re-applies the styler to its target at once.
 */
using System.Collections.Generic;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// Places and sizes its target as fractions of the screen (the viewport resolution), whatever its parent.
	/// </summary>
	public class cuiStylerScreenRelative : cuiStyler_Base, cuiWindowPositionStyler, cuiWindowSizeStyler {
		public enum RelativeOptions { WIDTHHEIGHT }

		private bool usePos = false;
		private bool useSize = false;
		private Vector2f relativePos = new Vector2f(0, 0);
		private Vector2f relativeSize = new Vector2f(0, 0);

		public cuiStylerScreenRelative() : base() { }

		public void setPos(RelativeOptions option, Vector2f pos) {
			usePos = true;
			relativePos = pos;
			apply();
		}

		public void setSize(RelativeOptions option, Vector2f size) {
			useSize = true;
			relativeSize = size;
			apply();
		}

		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
			newRegion = new WindowRegion(region);
			Vector2i screen;
			// Returns false, with an unchanged copy of the region, until a position is set, or
			// while the window has no manager or viewport.
			if (!usePos || !screenSize(window, out screen)) return false;
			Vector2i parentPos = window.Parent != null ? window.Parent.getScreenPos() : new Vector2i(0, 0);
			// The screen point is made local by subtracting the parent's screen position: at
			// 1920x1080 with relativePos 0.25,0.5 the point is 480,540, and a parent at 100,40
			// gives a local position of 380,500.
			newRegion.Pos = new Vector2i(relativePos.x * screen.x, relativePos.y * screen.y) - parentPos;
			newRegion.calculatePosFromWindow(window, cuiWindow.Coordinates.Local);
			return true;
		}

		public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
			newRegion = new WindowRegion(region);
			Vector2i screen;
			if (!useSize || !screenSize(window, out screen)) return false;
			// For example, relativeSize 0.5,0.25 at 1920x1080 gives 960x270, whatever the parent's
			// size.
			newRegion.Size = new Vector2i(relativeSize.x * screen.x, relativeSize.y * screen.y);
			newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
			return true;
		}

		private static bool screenSize(cuiWindow window, out Vector2i size) {
			size = new Vector2i(0, 0);
			if (window.WindowManager == null || window.WindowManager.getViewport() == null) return false;
			size = window.WindowManager.getViewport().Resolution;
			return true;
		}

		public override void apply() {
			base.apply();
			// Passing true also updates the target's children.
			if (Target != null) Target.updateWindowPose(true);
		}

		public override List<cuiAttributePair> getSerialAttributes() {
			List<cuiAttributePair> list = base.getSerialAttributes();
			if (usePos) list.Add(cuiFactory.makeAttr("ScreenPos", relativePos));
			if (useSize) list.Add(cuiFactory.makeAttr("ScreenSize", relativeSize));
			return list;
		}

		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
			// Base attributes are read first, so the apply calls made by setPos and setSize come
			// after them.
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair attr in attrList) {
				if (attr.Key == "ScreenPos") setPos(RelativeOptions.WIDTHHEIGHT, cuiFactory.parseVector2f(attr.Value));
				if (attr.Key == "ScreenSize") setSize(RelativeOptions.WIDTHHEIGHT, cuiFactory.parseVector2f(attr.Value));
			}
		}
	}
}
