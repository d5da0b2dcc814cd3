namespace Castle {
	/// <summary>
	/// What windows need from the manager that hosts them (cuiWindowManager_Unity).
	/// </summary>
	public interface cuiWindowManager {
		cuiViewport getViewport();
		cuiWindow getTopWindow();
		cuiWindow FocusedWindow { get; }
		void setWindowFocus(cuiWindow window);
		event Defines.MouseEventDelegate OnMouseEvent;
		event Defines.OnWindowUpdate OnNextFrameUpdate;
		float CastleCameraDepth { get; }
		void notifyWindowOrderChange();
	}
}
