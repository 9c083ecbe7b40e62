// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): local sign-in; app events, shares and requests are logged.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	/// <summary>
	/// Init always succeeds. Log-in grants a local access token made from <see cref="LocalTokenSeed"/>
	/// (token "fb-local-{seed}", user id from a hash of the seed); it is kept in PlayerPrefs like the SDK
	/// keeps its session, until <see cref="LogOut"/>.
	/// </summary>
	public static class FB
	{
		const string TokenPrefsKey = "FBStandInAccessToken";

		static bool _initialized;

		/// <summary>Setting the local token is made from: env var FB_TOKEN_SEED, else "local". Settable by host/tests.</summary>
		public static string LocalTokenSeed = DefaultSeed();

		public static bool IsInitialized
		{
			get { return _initialized; }
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			_initialized = true;
			string saved = PlayerPrefs.GetString(TokenPrefsKey, string.Empty);
			if (!string.IsNullOrEmpty(saved))
				AccessToken.CurrentAccessToken = AccessToken.FromTokenString(saved);
			Debug.Log("FB: initialised" + (IsLoggedIn ? ", logged in as " + AccessToken.CurrentAccessToken.UserId : ""));
			// As with the real service, the callback comes later, on the next frame.
			if (onInitComplete != null)
			{
				Action once = null;
				once = () => { Engine.FrameStarted -= once; onInitComplete(); };
				Engine.FrameStarted += once;
			}
		}

		public static void ActivateApp()
		{
			Debug.Log("FB: ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey(TokenPrefsKey);
			PlayerPrefs.Save();
			Debug.Log("FB: logged out");
		}

		/// <summary>
		/// Only logged in this stub; the SDK sends the event to Facebook.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB: app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + Describe(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB: purchase " + logPurchase + " " + currency + Describe(parameters));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB: share link " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\"");
			// The SDK opens a share dialog; this stub calls back at once with a random post id,
			// never an error or a cancel.
			if (callback != null)
				callback(new ShareResult(Guid.NewGuid().ToString("N")));
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB: feed share " + link + " \"" + linkName + "\" \"" + linkDescription + "\"");
			if (callback != null)
				callback(new ShareResult(Guid.NewGuid().ToString("N")));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<string> recipients = to != null ? new List<string>(to) : new List<string>();
			Debug.Log("FB: app request \"" + title + "\" \"" + message + "\" to " + string.Join(",", recipients.ToArray()));
			if (callback != null)
				callback(new AppRequestResult(Guid.NewGuid().ToString("N"), recipients));
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (!_initialized)
			{
				Debug.LogWarning("FB: log-in before Init");
				if (callback != null)
					callback(new LoginResult(null, "FB.Init has not been called"));
				return;
			}

			// Unlike the SDK, no log-in dialog appears: the token is built from LocalTokenSeed,
			// the requested permissions count as granted, and the callback runs at once.
			AccessToken token = AccessToken.FromSeed(LocalTokenSeed, permissions);
			AccessToken.CurrentAccessToken = token;
			PlayerPrefs.SetString(TokenPrefsKey, token.TokenString);
			PlayerPrefs.Save();
			Debug.Log("FB: logged in as " + token.UserId);
			if (callback != null)
				callback(new LoginResult(token, null));
		}

		static string DefaultSeed()
		{
			string seed = Environment.GetEnvironmentVariable("FB_TOKEN_SEED");
			return string.IsNullOrEmpty(seed) ? "local" : seed;
		}

		static string Describe(Dictionary<string, object> parameters)
		{
			if (parameters == null || parameters.Count == 0)
				return string.Empty;
			StringBuilder text = new StringBuilder(" {");
			foreach (KeyValuePair<string, object> pair in parameters)
				text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
			return text.Append(" }").ToString();
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal static AccessToken FromSeed(string seed, IEnumerable<string> permissions)
		{
			AccessToken token = FromTokenString("fb-local-" + seed);
			if (permissions != null)
				token.Permissions = new List<string>(permissions);
			return token;
		}

		/// <summary>The user id is a stable number derived from the token, so one seed is one user.</summary>
		internal static AccessToken FromTokenString(string tokenString)
		{
			byte[] hash;
			using (SHA256 sha = SHA256.Create())
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(tokenString));
			// The number is below 10^15, so the user id is a 16-digit string from 1000000000000000
			// to 1999999999999999, whereas real ids come from Facebook.
			ulong number = BitConverter.ToUInt64(hash, 0) % 1000000000000000UL;

			AccessToken token = new AccessToken();
			token.TokenString = tokenString;
			token.UserId = (1000000000000000UL + number).ToString();
			token.Permissions = new List<string>();
			return token;
		}
	}
}
