using SIS;
using Xunit;

/// <summary>Issue 3: the in-app purchase kit and the bad-word filter as the game's own classes use them.</summary>
public class LibraryTests
{
	/// <summary>Offline start: home with the new player's 200 coins.</summary>
	static void StartAtHome()
	{
		TestGame.Start();
		TestGame.WaitFor("BalanceText: 200");
	}

	[Fact]
	public void ADartPartBoughtWithCoinsLowersTheBalance()
	{
		StartAtHome();
		// The shop's charge for a 150-coin part (Classic Red flight), then the profile takes the new balance.
		Assert.True(DartsDBManager.SpendCurrency("coins", 150));
		UserProfile.Instance.ChangeBalance();
		Assert.Contains("BalanceText: 50", TestGame.WaitFor("BalanceText: 50"));
		Assert.Equal(50, DBManager.GetFunds("coins"));
	}

	[Fact]
	public void ADartPartIsRefusedWhenCoinsAreShort()
	{
		StartAtHome();
		Assert.False(DartsDBManager.SpendCurrency("coins", 300));
		Assert.Equal(200, DBManager.GetFunds("coins"));
	}

	[Fact]
	public void EntryFeesComeFromTheProductListAndAreCharged()
	{
		StartAtHome();
		Assert.Equal(2500, DartsDBManager.GetVirtualPriceById("location_beijing"));
		Assert.False(DartsDBManager.CanAffordPurchaseById("location_beijing"));
		// Circuit, the second solo opponent, costs 50.
		Assert.True(DartsDBManager.VerifyVirtualPurchaseById("solo_single_opponent_2"));
		Assert.Equal(150, DBManager.GetFunds("coins"));
	}

	[Fact]
	public void ARealMoneyCoinPackEndsInTheFailurePopupWithTheBalanceUnchanged()
	{
		StartAtHome();
		TestGame.Do("click Header OpenOverlay_OnClick CoinsOverlay");
		TestGame.WaitFor("title: Pile of Coins");
		TestGame.Do("click pileofcoins Purchase");
		string screen = TestGame.WaitFor("popup: GeneralMessagePopup");
		Assert.Contains("Title: Error", screen);
		Assert.Contains("no payment was made", screen);
		Assert.DoesNotContain("loading:", screen);
		Assert.Contains("BalanceText: 200", screen);
		Assert.Equal(200, DBManager.GetFunds("coins"));
	}

	/// <summary>Only the test's own call makes billing answer paid: the pack's coins and its bonus (50% by default) are credited.</summary>
	[Fact]
	public void APaidCoinPackCreditsItsCoinsWithTheBonus()
	{
		StartAtHome();
		TestGame.Do("click Header OpenOverlay_OnClick CoinsOverlay");
		TestGame.WaitFor("title: Pile of Coins");
		TestGame.Do("click pileofcoins Purchase");
		SIS.IAPManager.CompletePurchaseForTest("com.selrinia.darts2.pileofcoins");
		TestGame.WaitFor("popup: CoinsPurchasedPopup");
		Assert.Equal(200 + 750, DBManager.GetFunds("coins"));
		TestGame.WaitFor("BalanceText: 950");
	}

	[Fact]
	public void AUsernameWithAListedBadWordIsRefused()
	{
		using (var server = new TestServer())
		{
			// A first Facebook log-in has no username yet, so the game asks for one.
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginFacebook_OnClick");
			TestGame.WaitFor("popup: SetUsernamePopup");
			TestGame.Do("type Username Sh1thead");
			TestGame.Do("click SetUsernamePopup UseName_OnClick");
			TestGame.WaitFor("inappropriate language");
			Assert.NotEqual("Sh1thead", UserProfile.Instance.Username);

			TestGame.Do("click GeneralMessagePopup Button1_OnClick");
			TestGame.WaitFor("popup: SetUsernamePopup");
			TestGame.Do("type Username Robin");
			TestGame.Do("click SetUsernamePopup UseName_OnClick");
			TestGame.WaitFor("Username: Robin");
		}
	}
}
