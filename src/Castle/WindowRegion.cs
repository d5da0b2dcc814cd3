using System;
using Castle.Units;

namespace Castle {
	/// <summary>
	/// Position and size of a window, in pixels (Local) and as fractions of the reference size
	/// (LocalRelative): the parent's size, or the viewport resolution for a window without parent.
	/// The *Coordinates say which of the two is leading.
	/// </summary>
	public class WindowRegion {
		public Vector2i Pos { get; set; }
		public Vector2f RelativePos { get; set; }
		public cuiWindow.Coordinates PosCoordinates { get; set; }
		public Vector2i Size { get; set; }
		public Vector2f RelativeSize { get; set; }
		public cuiWindow.Coordinates SizeCoordinates { get; set; }

		public WindowRegion() { }

		public WindowRegion(WindowRegion copy) {
			Pos = copy.Pos;
			RelativePos = copy.RelativePos;
			PosCoordinates = copy.PosCoordinates;
			Size = copy.Size;
			RelativeSize = copy.RelativeSize;
			SizeCoordinates = copy.SizeCoordinates;
		}

		/// <summary>
		/// Makes the size consistent from the given coordinates (pixels from fractions or the reverse)
		/// and makes them leading. Without a reference size only the leading coordinates change.
		/// </summary>
		public void calculateSizeFromWindow(cuiWindow window, cuiWindow.Coordinates from) {
			SizeCoordinates = from;
			Vector2i reference;
			if (!referenceSize(window, out reference)) return;
			if (from == cuiWindow.Coordinates.LocalRelative) {
				Size = scale(RelativeSize, reference);
			} else {
				RelativeSize = fraction(Size, reference, RelativeSize);
			}
		}

		public void calculatePosFromWindow(cuiWindow window, cuiWindow.Coordinates from) {
			PosCoordinates = from;
			Vector2i reference;
			if (!referenceSize(window, out reference)) return;
			if (from == cuiWindow.Coordinates.LocalRelative) {
				Pos = scale(RelativePos, reference);
			} else {
				RelativePos = fraction(Pos, reference, RelativePos);
			}
		}

		public void applyToWindow(cuiWindow window) {
			window.setWindowRegion(this);
		}

		private static bool referenceSize(cuiWindow window, out Vector2i reference) {
			reference = new Vector2i(0, 0);
			if (window.Parent != null) {
				reference = window.Parent.Size;
				return true;
			}
			if (window.WindowManager != null && window.WindowManager.getViewport() != null) {
				reference = window.WindowManager.getViewport().Resolution;
				return true;
			}
			return false;
		}

		private static Vector2i scale(Vector2f f, Vector2i reference) {
			return new Vector2i((int)Math.Round(f.x * reference.x), (int)Math.Round(f.y * reference.y));
		}

		private static Vector2f fraction(Vector2i v, Vector2i reference, Vector2f keep) {
			return new Vector2f(reference.x != 0 ? (float)v.x / reference.x : keep.x,
			                    reference.y != 0 ? (float)v.y / reference.y : keep.y);
		}
	}
}
