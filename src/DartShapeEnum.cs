/// <summary>
/// Outline of a dart part; the value picks the matching overlay on a shop tile.
/// </summary>
public enum DartShapeEnum
{
	Standard,
	Slim,
	Pear,
	Kite
}
