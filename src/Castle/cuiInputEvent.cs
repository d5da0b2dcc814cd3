namespace Castle {
	/// <summary>
	/// One frame's input of one kind; a window that consumes it marks it used.
	/// </summary>
	public class cuiInputEvent {
		private bool used = false;

		public bool Used {
			get { return used; }
		}

		public void use() {
			used = true;
		}
	}
}
