using Facebook.Unity;

/// <summary>
/// Facebook app requests sent to friends.
/// </summary>
public static class FBRequest
{
	/// <summary>
	/// Sends a challenge to the friends with the given invite tokens.
	/// </summary>
	public static void RequestChallenge(string message, string title, string[] to)
	{
		FB.AppRequest(message, to, null, null, null, string.Empty, title);
	}
}
