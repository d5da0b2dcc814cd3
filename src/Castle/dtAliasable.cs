namespace Castle {
	/// <summary>
	/// Marks texts that a dtTextAlias may forward to.
	/// </summary>
	public interface dtAliasable {
	}
}
