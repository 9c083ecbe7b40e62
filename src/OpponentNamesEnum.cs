/// <summary>
/// The guest and the computer rivals; the value builds the "solo_single_opponent_{n}" purchase ids
/// and is the "ta" target of an opponent lock in the shop.
/// </summary>
public enum OpponentNamesEnum
{
	local,
	pilot,
	circuit,
	wizard,
	jester,
	pressure,
	boss
}
