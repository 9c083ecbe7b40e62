/*
 * Runs the game from a cold start and checks where it lands. With no server it falls to offline
 * play as a guest with 200 coins. With the stub server a new player signs up, and a restart keeps
 * them signed in. A popup raised as the login popup closes must stay open without blocking a later
 * game launch.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void WithoutServerTheGameFallsToOfflinePlayAndLandsOnHome()
	{
		// With no arguments the game gets TestGame.NoServer, a loopback port nothing answers, and
		// a fresh temporary data folder.
		TestGame.Start();
		string screen = TestGame.WaitFor("page: HomePage");
		Assert.Contains("Username: Guest_", screen);
		Assert.Contains("BalanceText: 200", screen);
	}

	[Fact]
	public void WithServerANewPlayerRegistersAndLandsOnHome()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			// Checked before any game time runs, while the splash page still shows.
			Assert.Contains("page: SplashPage", TestGame.Screen());
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email sam@example.com");
			TestGame.Do("type Signup_Username Sam");
			TestGame.Do("type Signup_Password pw12345");
			TestGame.Do("click LoginPopup Signup_OnClick");
			string screen = TestGame.WaitFor("page: HomePage");
			Assert.Contains("Username: Sam", screen);
			Assert.Contains("BalanceText: 200", screen);

			// Restart reuses the same data folder, so Sam comes back without logging in again.
			TestGame.Restart(server.Url);
			screen = TestGame.WaitFor("page: HomePage");
			Assert.Contains("Username: Sam", screen);
		}
	}

	/// <summary>
	/// A popup opened while another closes (the new-venue popup as the log-in popup goes) stays
	/// open, and the popups after it still work: a game launches.
	/// </summary>
	[Fact]
	public void APopupOpenedWhileTheLoginPopupClosesStaysAndTheGameStillLaunches()
	{
		using (var server = new TestServer())
		using (var http = new System.Net.Http.HttpClient())
		{
			// Sets this on the stub server before the game starts; the new-venue popup is then
			// expected right after signup.
			http.PostAsync(server.Url + "/admin/settings", new System.Net.Http.FormUrlEncodedContent(
				new[] { new System.Collections.Generic.KeyValuePair<string, string>("location_rome", "1") })).GetAwaiter().GetResult();
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email rae@example.com");
			TestGame.Do("type Signup_Username Rae");
			TestGame.Do("type Signup_Password pw12345");
			TestGame.Do("click LoginPopup Signup_OnClick");
			TestGame.WaitFor("popup: LocationOpenedPopup");
			// Checking again after two seconds shows the popup did not close along with the login
			// popup.
			TestGame.Wait(2f);
			Assert.Contains("popup: LocationOpenedPopup", TestGame.Screen());
			TestGame.Do("click LocationOpenedPopup ClosePopup");
			TestGame.Wait(2f);
			Assert.DoesNotContain("popup:", TestGame.Screen());

			// Each click opens the next page; the one-second wait lets it appear before the next
			// click.
			foreach (string click in new[] { "HomePage GoToPage LocalPage", "LocalPage TournamentPanel_OnClick LocalLocationPage",
				"LocalLocationPage LocationItem_OnClick LocalLocation", "LocalGameSummaryPage StartGame_SetUp" })
			{
				TestGame.Do("click " + click);
				TestGame.Wait(1f);
			}
			TestGame.WaitFor("QuitText: Forfeit");
		}
	}
}
