/// <summary>
/// How the user's own player is driven.
/// </summary>
public enum PlayerType
{
	Local,
	RealTime,
	Turnbased
}
