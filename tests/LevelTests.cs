using System.IO;
using Xunit;

/// <summary>Issue 10: levels from won games, and the edit-account name check, driven through the host as a player would.</summary>
public class LevelTests
{
	/// <summary>An offline player's saved data with the given XP.</summary>
	static void StartWithXP(int xp)
	{
		string data = Path.Combine(Path.GetTempPath(), "darts-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"Offline\":1},\"floats\":{},\"strings\":{"
			+ "\"GeneralStatsPref\":\"{\\\"Balance\\\":200,\\\"XP\\\":" + xp + "}\"}}");
		TestGame.Start(TestGame.NoServer, data);
		UnityEngine.Random.InitState(7);
		TestGame.WaitFor("page: HomePage");
	}

	/// <summary>Throws at the point once it is the player's turn and the game has taken the dart.</summary>
	static void Throw(string point)
	{
		for (int i = 0; i < 400; i++)
		{
			GameModeBase mode = GameModeManager.CurrentGameMode;
			Dart last = mode.GetLastDart();
			if (mode.CurrentPlayer == 0 && !GameManager.Instance.OverlayVisible)
			{
				TestGame.Do("throw " + point);
				if (mode.GetLastDart() != last) { TestGame.Wait(0.5f); return; }
			}
			TestGame.Wait(0.25f);
		}
		Assert.Fail("dart not taken; screen:\n" + TestGame.Screen());
	}

	[Fact]
	public void AWinThatCrossesLevelFiveShowsTheLevelUpCreditsItsCoinsAndNamesTheUnlockedFlightSeries()
	{
		// 854 XP is the top of level 4 (25 + 127 + 231 + 472 = 855 for level 5); the Pilot's win gives 1.
		StartWithXP(854);
		Assert.Contains("LevelText: 4", TestGame.Screen());
		foreach (string click in new[] { "HomePage GoToPage LocalPage", "LocalPage TournamentPanel_OnClick LocalLocationPage",
			"LocalLocationPage LocationItem_OnClick LocalLocation", "LocalGameSummaryPage StartGame_SetUp" })
		{
			TestGame.Do("click " + click);
			TestGame.Wait(2f);
		}
		TestGame.WaitFor("BalanceText: 100");
		TestGame.WaitFor("PlayerScore1: 501");
		foreach (string point in new[] { "0 1.02", "0 1.02", "0 1.02", "0 1.02", "0 1.02", "0 1.02", "0 1.02", "-0.31 -0.97", "-0.97 1.34" })
			Throw(point);
		TestGame.WaitFor("overlay: GameResultsOverlay", 30f);
		// The Pilot's first loss unlocks his flight first; the level-up follows when that popup closes.
		TestGame.WaitFor("ShopText: New <color=#00FFA0FF>Opponent Flight</color> unlocked in the shop!", 30f);
		TestGame.Do("click UnlockPopup ClosePopup");
		string screen = TestGame.WaitFor("popup: LevelUpPopup", 30f);
		Assert.Contains("CollectCoinVal: +50", screen);
		screen = TestGame.WaitFor("levelUp: Levelled Up!");
		Assert.Contains("Level: 5", screen);
		Assert.Contains("BalanceText: 300", screen);
		TestGame.Wait(2f);
		Assert.Equal("ok", TestGame.Do("click LevelUpPopup Collect"));
		TestGame.WaitFor("BalanceText: 350");

		TestGame.Do("click LevelUpPopup ClosePopup");
		screen = TestGame.WaitFor("ShopText: New <color=#ffff00ff>Flight Series</color> unlocked in the shop!");
		Assert.Contains("popup: UnlockPopup", screen);
		// The Pilot's flight popup waited under the level-up and shows again; its second close reveals the results.
		TestGame.Do("click UnlockPopup ClosePopup");
		TestGame.WaitFor("Opponent Flight");
		TestGame.Do("click UnlockPopup ClosePopup");
		TestGame.Wait(2f);
		screen = TestGame.Screen();
		Assert.True(!screen.Contains("popup:"), screen);
		Assert.Contains("Level1: 5", screen);
		Assert.Equal(350, SIS.DBManager.GetFunds("coins"));
	}

	/// <summary>
	/// Venue locks come from the server's open venues (AwardsManager.HasPlayerUnlockedEnvironment has no caller): a closed
	/// venue has no card on the live venue page until the server opens it; the next home visit then announces it once.
	/// </summary>
	[Fact]
	public void ALiveVenueStaysLockedUntilTheServerOpensItThenHomeAnnouncesItOnce()
	{
		using (var server = new TestServer())
		using (var http = new System.Net.Http.HttpClient())
		{
			System.Action<string> settings = form => http.PostAsync(server.Url + "/admin/settings",
				new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).GetAwaiter().GetResult().EnsureSuccessStatusCode();
			settings("location_rome=0&location_beijing=0");
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email vic@example.com");
			TestGame.Do("type Signup_Username Vic");
			TestGame.Do("type Signup_Password pw1");
			TestGame.Do("click LoginPopup Signup_OnClick");
			TestGame.WaitFor("Username: Vic");
			TestGame.Wait(2f);
			Assert.DoesNotContain("popup:", TestGame.Screen());
			TestGame.Do("click HomePage PageRequiresOnline LiveLocationPage");
			TestGame.WaitFor("page: LiveLocationPage");
			TestGame.Wait(1f);
			Assert.Throws<System.InvalidOperationException>(() => TestGame.Do("click LiveLocationPage LocationItem_OnClick RomeLocation"));

			settings("location_rome=1");
			TestGame.Restart(server.Url);
			TestGame.WaitFor("popup: LocationOpenedPopup");
			TestGame.Do("click LocationOpenedPopup PlayNow_OnClick");
			TestGame.WaitFor("page: LiveLocationPage");
			TestGame.Wait(1f);
			TestGame.Do("click LiveLocationPage LocationItem_OnClick RomeLocation");
			TestGame.WaitFor("You don't have enough coins to play at this venue.");

			// Announced once: the next start stays on home.
			TestGame.Restart(server.Url);
			TestGame.WaitFor("TotalLivePlayers:");
			TestGame.Wait(2f);
			Assert.DoesNotContain("popup:", TestGame.Screen());
		}
	}

	[Fact]
	public void EditAccountRefusesAUsernameWithAListedBadWord()
	{
		StartWithXP(0);
		string name = UserProfile.Instance.Username;
		TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
		TestGame.WaitFor("overlay: SettingsOverlay");
		TestGame.Wait(1f);
		TestGame.Do("click SettingsOverlay EditAccount_OnClick EditAccountOverlay");
		TestGame.WaitFor("[UsernameText] = " + name);
		TestGame.Do("type UsernameText Sh1thead");
		TestGame.Do("click EditAccountOverlay ApplyChanges_OnClick");
		TestGame.WaitFor("That username contains inappropriate language.");
		Assert.Equal(name, UserProfile.Instance.Username);
	}
}
