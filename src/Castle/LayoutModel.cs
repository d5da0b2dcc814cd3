namespace Castle {
	/// <summary>
	/// A layout: the layout file and the text files its windows use, loaded and destroyed together
	/// (LayoutModelBase).
	/// </summary>
	public interface LayoutModel {
	}
}
