/// <summary>
/// The chip kinds. Saved in LevelData as integers, and the tray is laid out in this order.
/// None marks an empty cell; it is 0 so new arrays start empty.
/// </summary>
public enum ChipTypes
{
	None,
	D,
	E,
	Q,
	H,
	W,
	S,
	R,
	X,
	I,
	G,
	HR,
	VR,
	M
}
