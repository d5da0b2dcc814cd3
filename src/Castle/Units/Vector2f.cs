/*
 * Plain float pair with value equality, used for fractions of a reference size such as
 * RelativePos.
 */
using System.Globalization;

namespace Castle.Units {
	/// <summary>
	/// Float 2D vector of the window system (relative positions and sizes, ratios).
	/// </summary>
	public struct Vector2f {
		public float x;
		public float y;

		public Vector2f(float x, float y) { this.x = x; this.y = y; }

		/// <summary>
		/// min and max just read x and y, for a vector that holds a range.
		/// </summary>
		public float min { get { return x; } }
		public float max { get { return y; } }

		/// <summary>
		/// Exact float comparison, with no tolerance.
		/// </summary>
		public static bool operator ==(Vector2f a, Vector2f b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2f a, Vector2f b) { return !(a == b); }
		public static Vector2f operator +(Vector2f a, Vector2f b) { return new Vector2f(a.x + b.x, a.y + b.y); }

		public override bool Equals(object o) { return o is Vector2f && this == (Vector2f)o; }
		public override int GetHashCode() { return x.GetHashCode() * 397 ^ y.GetHashCode(); }
		/// <summary>
		/// Invariant culture keeps the decimal point as ".", e.g. "0.3,0.3", whatever the system
		/// locale.
		/// </summary>
		public override string ToString() { return x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture); }
	}
}
