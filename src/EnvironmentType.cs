/// <summary>
/// The venues. The value is the sprite index in the venue image lists and the server's
/// "environment"; Count is the sentinel.
/// </summary>
public enum EnvironmentType
{
	StandardPub,
	IrishPub,
	GracelandBar,
	Rome,
	Beijing,
	Bedroom,
	Count
}
