/// <summary>
/// The width of a goal note in grid columns, as stored in the goal data.
/// </summary>
public enum GoalNoteWidth
{
	Eigth = 1,
	Quarter = 2,
	Half = 4,
	Whole = 8,
	Sixteenth = 16
}
