/*
 * Integer pixel vector. Every operation that involves floats goes through the float constructor,
 * so its result is truncated.
 */
namespace Castle.Units {
	/// <summary>
	/// Integer 2D vector of the window system (pixels); min and max read x and y when it holds a range.
	/// </summary>
	public struct Vector2i {
		public int x;
		public int y;

		public Vector2i(int x, int y) { this.x = x; this.y = y; }
		/// <summary>
		/// The cast truncates toward zero: (2.9f, -2.9f) gives (2, -2).
		/// </summary>
		public Vector2i(float x, float y) { this.x = (int)x; this.y = (int)y; }
		public Vector2i(Vector2i copy) { x = copy.x; y = copy.y; }

		public int min { get { return x; } }
		public int max { get { return y; } }

		public static bool operator ==(Vector2i a, Vector2i b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }
		public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
		public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }
		/// <summary>
		/// Scaling truncates rather than rounds: (5, 5) * 0.5f gives (2, 2), not (3, 3).
		/// </summary>
		public static Vector2i operator *(Vector2i a, float f) { return new Vector2i(a.x * f, a.y * f); }
		public static Vector2i operator /(Vector2i a, float f) { return new Vector2i(a.x / f, a.y / f); }
		/// <summary>
		/// Works per component: (100, 40) times (0.5f, 0.25f) gives (50, 10).
		/// </summary>
		public static Vector2i operator *(Vector2i a, Vector2f f) { return new Vector2i(a.x * f.x, a.y * f.y); }
		public static Vector2i operator /(Vector2i a, Vector2f f) { return new Vector2i(a.x / f.x, a.y / f.y); }

		public override bool Equals(object o) { return o is Vector2i && this == (Vector2i)o; }
		public override int GetHashCode() { return x * 397 ^ y; }
		/// <summary>
		/// Prints with no spaces and no culture formatting: (320, 130) becomes "320,130".
		/// </summary>
		public override string ToString() { return x + "," + y; }
	}
}
