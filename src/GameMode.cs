/// <summary>
/// The game modes; Count is the sentinel for "no mode".
/// </summary>
public enum GameMode
{
	GameModeX01,
	GameModeClock,
	GameModeCricket,
	GameModeFreePractice,
	GameModeX01Tutorial,
	Count
}
