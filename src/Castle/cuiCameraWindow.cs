namespace Castle {
	/// <summary>
	/// A window through which a camera renders: the camera's pixel rect follows the window's place and
	/// shown state. The engine implementation supplies the camera.
	/// </summary>
	public abstract class cuiCameraWindow : cuiWindow {
		public delegate void CameraWindowDelegate(cuiCameraWindow sender);
		public event CameraWindowDelegate OnCameraChange;

		protected string cameraName = string.Empty;
		/// <summary>
		/// -1 until set: the camera's own field of view is then taken.
		/// </summary>
		protected float fov = -1f;

		protected cuiCameraWindow(cuiWindow parent, string name) : base(parent, name) {
			onWindowShowEvent += (sender, show) => updateShow();
		}

		public abstract void setCamera(string cameraName);
		protected abstract void updatePixelRect();
		protected abstract void updateShow();
		public abstract object Camera { get; set; }

		public virtual float FOV {
			get { return fov; }
			set { fov = value; }
		}

		public override void updateWindowPose(bool updateChildren) {
			base.updateWindowPose(updateChildren);
			if (WindowManager != null) updatePixelRect();
		}

		protected void distributeOnCameraChange() {
			if (OnCameraChange != null) OnCameraChange(this);
		}

		/// <summary>
		/// Brings a newly set camera up to the window: pixel rect and field of view when shown.
		/// </summary>
		protected void changeAll(cuiWindow sender) {
			if (WindowManager != null) updateShow();
		}
	}
}
