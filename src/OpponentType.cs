/// <summary>
/// Who the player is up against. None is 0; the online kinds come after AI, so "> AI" means online.
/// Computer is the same value as AI.
/// </summary>
public enum OpponentType
{
	None,
	Local,
	AI,
	Computer = AI,
	Realtime,
	Turnbased
}
