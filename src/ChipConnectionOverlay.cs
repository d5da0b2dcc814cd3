/// <summary>
/// The overlay drawn on a chip for the direction of a link; each value has its own pool.
/// </summary>
public enum ChipConnectionOverlay
{
	Left,
	Right,
	LeftUp,
	LeftDown,
	RightUp,
	RightDown,
	BothUp,
	BothDown,
	LeftDiagUp,
	LeftDiagDown,
	RightDiagUp,
	RightDiagDown
}
