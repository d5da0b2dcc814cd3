/// <summary>
/// The shape of the signal a chip sends or needs; a link carries only between matching shapes.
/// </summary>
public enum SignalShapes
{
	Circle,
	Square,
	Diamond,
	Sqiamond
}
