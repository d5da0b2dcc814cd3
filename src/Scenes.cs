/// <summary>
/// Scenes by build index. The band scenes are also looked up by name (cutscene environments).
/// </summary>
public enum Scenes {
	Menu = 1,
	Puzzle = 2,
	Brain = 3,
	Studio = 4,
	LoopEditor = 5,
	CreativeUI = 6,
	Cutscene = 7,
	VUNav = 8,
	hand = 9,
	Basement = 11,
	Club = 12,
	Arena = 13,
	Space = 14
}
