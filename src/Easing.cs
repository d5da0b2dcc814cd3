/// <summary>
/// Easing curves over t from 0 to 1.
/// </summary>
public static class Easing {

	public static class Linear {
		public static float easeIn(float t) { return t; }
		public static float easeOut(float t) { return t; }
	}
}
