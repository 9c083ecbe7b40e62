using Facebook.Unity;

/// <summary>
/// Facebook app events.
/// </summary>
public static class FBAppEvents
{
	/// <summary>
	/// Sent when the app starts or comes back to the front.
	/// </summary>
	public static void LaunchEvent()
	{
		FB.LogAppEvent("fb_mobile_activate_app");
	}
}
