/// <summary>
/// How a shop style, series or part is locked: by player level, or until a rival is beaten. The
/// lock target is the level or the OpponentNamesEnum value; Level 0 means unlocked.
/// </summary>
public enum DartLockType
{
	Level,
	Opponent
}
