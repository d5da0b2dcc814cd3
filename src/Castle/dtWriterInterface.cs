namespace Castle {
	/// <summary>
	/// Collects texts, fonts and font aliases and saves them to a file (dtWriter_CSharpXML).
	/// </summary>
	public interface dtWriterInterface {
	}
}
