namespace Castle {
	/// <summary>
	/// An object identified by a generated GUID.
	/// </summary>
	public interface iGloballyUniqueID {
	}
}
