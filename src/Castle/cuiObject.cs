namespace Castle {
	/// <summary>
	/// Base of the objects of the window system.
	/// </summary>
	public class cuiObject {
		public cuiObject() { }
	}
}
