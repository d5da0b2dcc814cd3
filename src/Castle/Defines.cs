/*
 * Gathers the window system's shared types in one place: the implementation choice, small enums
 * and the delegate signatures that windows, controls and connections use for their events.
 */
using Castle.Units;

namespace Castle {
	/// <summary>
	/// Shared settings, delegates and enums of the Castle window and text system.
	/// </summary>
	public static class Defines {
		public enum CastleImplementation { UNITY_GUI }
		/// <summary>
		/// UNITY_GUI is the only value the enum has, so this setting can't select anything else.
		/// </summary>
		public static CastleImplementation UseCastleImpl = CastleImplementation.UNITY_GUI;

		public enum WindowDimension { NONE, WIDTH }
		public enum Keycode { UP, DOWN, LEFT, RIGHT }

		public delegate void BasicDelegate(object sender);
		public delegate void BasicWindowDelegate(cuiWindow sender);
		public delegate void OnWindowUpdate();
		public delegate void OnWindowShow(cuiWindow sender, bool show);
		public delegate void MouseEventDelegate(cuiMouseEvent mouseEvent);
		public delegate void KeyEventDelegate(cuiKeyEvent keyEvent);
		public delegate void TouchGroupEventDelegate(cuiTouchGroupEvent touchEvent);
		public delegate void SetStringDelegate(string value);
		public delegate void SetDtTextDelegate(dtTextInterface text);
		public delegate void SetDtFontDelegate(dtFontInterface font);
		public delegate void TextPickDelegate(cuiWindow sender, int index, string value);
		public delegate void OnPositionDelegate(Vector2i position);
		public delegate void OnRegionDelegate(Regioni region);
		/// <summary>
		/// cmWebConnection raises this after an attempt request, passing the new attempt id on
		/// success and an empty id on failure.
		/// </summary>
		public delegate void AssignmentRequestDelegate(cmWebConnectionInterface sender, bool success, string assignmentID);
	}
}
