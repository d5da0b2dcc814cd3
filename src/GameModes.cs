/// <summary>
/// What the game is playing: the campaign songs, a creative song, the kiosk loop, or a file passed on
/// the command line.
/// </summary>
public enum GameModes {
	campaign,
	create,
	expo,
	loopCommandLineTest,
	songCommandLineTest
}
