namespace Castle {
	/// <summary>
	/// Raised by a viewport when its zoom or centre changes.
	/// </summary>
	public delegate void ViewportEvent(cuiViewport sender);
}
