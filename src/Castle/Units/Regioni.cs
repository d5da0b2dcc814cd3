namespace Castle.Units {
	/// <summary>
	/// Integer rectangle: top-left corner and size.
	/// </summary>
	public struct Regioni {
		public int x;
		public int y;
		public int width;
		public int height;

		public Regioni(int x, int y, int width, int height) {
			this.x = x; this.y = y; this.width = width; this.height = height;
		}

		public Vector2i Position { get { return new Vector2i(x, y); } }
	}
}
