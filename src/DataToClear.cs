/// <summary>
/// Names one of three data sets to clear: campaign, creative or song.
/// </summary>
public enum DataToClear {
	Campaign,
	Creative,
	Song
}
