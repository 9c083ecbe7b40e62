using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Brag posts: Twitter through its web intent, Facebook through a feed share.
/// </summary>
public static class SocialShare
{
	public static void TwitterShareBrag(string text)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text ?? string.Empty));
	}

	public static void FBShareBrag(string title, string description, string url)
	{
		Uri link = null;
		Uri.TryCreate(url, UriKind.Absolute, out link);

		Debug.Log("Share: Facebook brag \"" + title + "\" " + url);
		FB.FeedShare(string.Empty, link, title, string.Empty, description);
	}
}
