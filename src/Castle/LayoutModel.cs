namespace Castle {
	/// <summary>
	/// A layout: the layout file and the text files its windows use, loaded and destroyed together.
	/// </summary>
	public interface LayoutModel {
		string LayoutPath { get; set; }
		string MainTextPath { get; set; }
		string EtcTextPath { get; set; }
		void loadTopWindow();
		void destroy();
	}
}
