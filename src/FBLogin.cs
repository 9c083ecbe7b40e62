using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Facebook sign-in: answers whether the player is logged in and the access token to send to the
/// server.
/// </summary>
public static class FBLogin
{
	private static readonly List<string> Permissions = new List<string>() { "public_profile", "email", "user_friends" };

	public static void PromptForLogin(Action<bool, string> callback)
	{
		if (FB.IsInitialized)
		{
			LogIn(callback);
		}
		else
		{
			FB.Init(() => LogIn(callback));
		}
	}

	private static void LogIn(Action<bool, string> callback)
	{
		FB.LogInWithReadPermissions(Permissions, (ILoginResult result) =>
		{
			bool loggedIn = FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
			callback(loggedIn, loggedIn ? AccessToken.CurrentAccessToken.TokenString : string.Empty);
		});
	}
}
