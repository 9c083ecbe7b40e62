/*
 * Tests the dart shop, settings, help and profile popup offline, each from a fresh
 * TestGame.Start() on the home page with the new player's 200 coins. Restart checks what outlives
 * the process: the balance and the equipped flight after a purchase, and the settings toggles.
 * Screen text is matched against the labels each page shows.
 */
using Xunit;

/// <summary>The dart shop, settings, help and the profile popup, driven from the home page as a player would (offline).</summary>
public class ShopTests
{
	/// <summary>
	/// The caller must be on the home page; the shop counts as open once its style title reads
	/// Standard.
	/// </summary>
	static void OpenShop()
	{
		TestGame.Do("click HomePage GoToPage ShopPage");
		TestGame.WaitFor("StyleTitle: Standard");
	}

	[Fact]
	public void APartBoughtWithCoinsIsEquippedAndKeptWhileALockedOneIsRefused()
	{
		TestGame.Start();
		TestGame.WaitFor("page: HomePage");
		OpenShop();
		// Flights, Standard pack: tile 2 is Classic Red (150); tile 5 is in the Stripes series, locked until Lv5.
		TestGame.Do("click ShopItem(Clone)#5 Item_OnClick");
		// A locked tile shows no item name, and Buy then charges nothing, so the balance stays at
		// 200.
		Assert.DoesNotContain("ItemName:", TestGame.Screen());
		TestGame.Do("click ShopPage Buy_OnClick");
		Assert.Contains("BalanceText: 200", TestGame.Screen());

		TestGame.Do("click ShopItem(Clone)#2 Item_OnClick");
		Assert.Contains("PriceText: 150", TestGame.Screen());
		TestGame.Do("click ShopPage Buy_OnClick");
		// Gives the purchase time to show; an owned part no longer shows a price.
		TestGame.Wait(2f);
		string screen = TestGame.Screen();
		Assert.Contains("BalanceText: 50", screen);
		Assert.DoesNotContain("PriceText:", screen);

		// Barrels: Brass Pink costs 200, more than is left.
		TestGame.Do("click ShopPage PartTab_OnClick 2");
		TestGame.Do("click ShopItem(Clone)#2 Item_OnClick");
		TestGame.Do("click ShopPage Buy_OnClick");
		// Only 50 coins are left against a price of 200, so the shop refuses with a popup and the
		// balance is untouched.
		screen = TestGame.WaitFor("popup: GeneralMessagePopup");
		Assert.Contains("Not Enough Coins", screen);
		Assert.Contains("BalanceText: 50", screen);

		TestGame.Restart();
		TestGame.WaitFor("page: HomePage");
		OpenShop();
		screen = TestGame.Screen();
		// After the restart the balance is still 50, and the regex that follows checks that the
		// tile costing 150 is the selected one.
		Assert.Contains("BalanceText: 50", screen);
		// The equipped flight's tile starts selected: the second tile now, not the free first one.
		Assert.Matches(@"Price: 0\s+\(SeriesToggle\) off\s+\(ShopItem\(Clone\)\) off\s+Price: 150\s+\(SeriesToggle\) on", screen);
	}

	[Fact]
	public void SettingsTogglesPersistAcrossARestart()
	{
		TestGame.Start();
		TestGame.WaitFor("page: HomePage");
		TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
		// Music starts on, so reaching that state shows the overlay is ready to switch.
		TestGame.WaitFor("(MusicToggle) on");
		foreach (string toggle in new[] { "Music", "SFX", "Commentary", "Outshot", "IgnoreChat", "Notifications" })
		{
			// Each of the six toggles has its change handler called with False.
			TestGame.Do("click SettingsOverlay Toggle" + toggle + "_OnValueChanged False");
		}
		TestGame.Do("click SettingsOverlay CloseOverlay");
		// The one-second wait gives the close time to finish before the restart.
		TestGame.Wait(1f);

		TestGame.Restart();
		TestGame.WaitFor("page: HomePage");
		TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
		string screen = TestGame.WaitFor("overlay: SettingsOverlay");
		foreach (string toggle in new[] { "Music", "SFX", "Commentary", "Outshot", "IgnoreChat", "Notifications" })
		{
			Assert.Contains("(" + toggle + "Toggle) off", screen);
		}
	}

	[Fact]
	public void HelpOpensFromSettingsAndTheTutorialStepsThroughItsHelp()
	{
		TestGame.Start();
		TestGame.WaitFor("page: HomePage");
		TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
		TestGame.WaitFor("overlay: SettingsOverlay");
		TestGame.Wait(1f);
		// The argument picks the X01 help page, titled 301 & 501.
		TestGame.Do("click SettingsOverlay ShowHelp_OnClick X01");
		TestGame.WaitFor("Title: 301 & 501");
		// The tutorial starts a 501 game; Next on its first help moves the counter from 1 to 2 of
		// 5.
		TestGame.Do("click HelpOverlay X01Tutorial_OnClick");
		TestGame.WaitFor("PlayerScore1: 501");
		TestGame.WaitFor("ButtonText: Next");
		TestGame.Do("click TutorialHelp1 Next_OnClick");
		TestGame.WaitFor("CounterText: 2 / 5");
	}

	[Fact]
	public void TheProfilePopupShowsItsFourStatsPages()
	{
		TestGame.Start();
		TestGame.WaitFor("page: HomePage");
		TestGame.Do("click HomePage OpenUserProfile ProfilePopup");
		string screen = TestGame.WaitFor("popup: ProfilePopup");
		// The popup opens on the general page, so the X01 count is not shown yet.
		Assert.Contains("TotalGamesWon: 0 of 0", screen);
		Assert.DoesNotContain("Num180s", screen);
		foreach (var tab in new[] { ("X01Stats", "Num180s: 0"), ("ClockStats", "PerfectClock: 0"), ("CricketStats", "MPR: -"), ("GeneralStats", "TotalGamesWon: 0 of 0") })
		{
			TestGame.Do("click ProfilePopup TabSelect " + tab.Item1);
			screen = TestGame.Screen();
			Assert.Contains(tab.Item2, screen);
			// Exactly one of the four page markers is on screen, so each tab replaces the page
			// before it; the last tab goes back to the general page.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "Num180s|PerfectClock|MPR|TotalGamesWon"));
		}
	}
}
