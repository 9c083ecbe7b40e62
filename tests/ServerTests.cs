/*
 * Tests account sign-up, log-out and log-in against a fresh TestServer, driven through the game's
 * log-in popup and settings overlay with TestGame commands. Each test opens its own server in a
 * using block, starts the game pointed at it and waits for the login page before acting, and
 * checks the result on screen and in UserProfile.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

/// <summary>Issue 4: accounts through the server stand-in, driven through the game's log-in popup and settings.</summary>
public class ServerTests
{
	/// <summary>
	/// Expects the login page to be showing; it opens the credentials form, fills both fields and
	/// submits, leaving the caller to wait for the outcome.
	/// </summary>
	static void LogIn(string email, string password)
	{
		TestGame.Do("click LoginPage LoginSydalor_OnClick");
		TestGame.Do("type Login_Email " + email);
		TestGame.Do("type Login_Password " + password);
		TestGame.Do("click LoginPopup LoginCredentials_OnClick");
	}

	[Fact]
	public void ANewAccountRegistersLogsOutAndLogsInAgain()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email kim@example.com");
			TestGame.Do("type Signup_Username Kim");
			TestGame.Do("type Signup_Password pw12345");
			TestGame.Do("click LoginPopup Signup_OnClick");
			TestGame.WaitFor("Username: Kim");
			// Kept so the later log-in can be checked to return the same token for the same
			// account.
			string token = UserProfile.Instance.PlayerToken;
			Assert.False(string.IsNullOrEmpty(token));

			TestGame.Do("click Header OpenOverlay_OnClick SettingsOverlay");
			TestGame.Do("click SettingsOverlay Logout_OnClick");
			TestGame.WaitFor("page: LoginPage");
			// Logging out leaves the token as an empty string, not null.
			Assert.Equal("", UserProfile.Instance.PlayerToken);

			LogIn("kim@example.com", "pw12345");
			TestGame.WaitFor("Username: Kim");
			Assert.Equal(token, UserProfile.Instance.PlayerToken);
		}
	}

	[Fact]
	public void AWrongPasswordShowsTheErrorPopupWhichOffersOfflinePlay()
	{
		using (var server = new TestServer())
		using (var http = new HttpClient())
		{
			// The account is registered straight through the server's API, so the game only ever
			// sees the failed log-in.
			var account = new Dictionary<string, string> { { "username", "Lee" }, { "email", "lee@example.com" }, { "password", "right1" } };
			http.PostAsync(server.Url + "/api/registerAccount", new FormUrlEncodedContent(account)).Result.EnsureSuccessStatusCode();

			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			LogIn("lee@example.com", "wrong1");
			string screen = TestGame.WaitFor("popup: GeneralMessagePopup");
			Assert.Contains("Incorrect e-mail or password.", screen);
			// The popup shows the server's error code next to its message.
			Assert.Contains("Error code: 2001", screen);
			Assert.Contains("page: LoginPage", screen);

			// Button1 on this error popup goes on offline, which lands on home with Offline set.
			TestGame.Do("click GeneralMessagePopup Button1_OnClick");
			TestGame.WaitFor("page: HomePage");
			Assert.True(UserProfile.Instance.Offline);
		}
	}
}
