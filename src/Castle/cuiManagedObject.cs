namespace Castle {
	/// <summary>
	/// An object that belongs to a window manager; raises OnWindowManagerChange when it moves to another.
	/// </summary>
	public class cuiManagedObject : cuiObject {
		public delegate void ManagedObjectDelegate(cuiManagedObject sender);
		public event ManagedObjectDelegate OnWindowManagerChange;

		protected cuiWindowManager windowManager = null;

		public virtual cuiWindowManager WindowManager {
			get { return windowManager; }
			set {
				if (windowManager != value) {
					windowManager = value;
					distributeWindowManagerChange();
				}
			}
		}

		protected void distributeWindowManagerChange() {
			if (OnWindowManagerChange != null) OnWindowManagerChange(this);
		}
	}
}
