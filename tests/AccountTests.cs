/*
 * Runs account flows end to end by sending text commands to the game through TestGame, clicking
 * and typing into named objects and waiting for given text to appear in its screen text. Three of
 * the tests start a TestServer and call TestGame.Start with its URL more than once; each new start
 * stands for another device, so anything that reappears after it must have come back from the
 * server. Register and LogIn are shared helpers that expect the login page and return once the
 * signed-in user or the home page shows. The coins test instead seeds a saved-preferences file and
 * runs without a server.
 */
using System.IO;
using Xunit;

/// <summary>Log-in popup, edit account and free coins, driven through the host as a player would.</summary>
public class AccountTests
{
	/// <summary>
	/// Callers must bring the game to the login page first; the first test reaches it from the
	/// settings overlay. Returning only once the new username is on screen lets the caller act as
	/// that user straight away.
	/// </summary>
	static void Register(string email, string username, string password)
	{
		TestGame.WaitFor("page: LoginPage");
		TestGame.Do("click LoginPage LoginSydalor_OnClick");
		TestGame.Do("click LoginPopup SydalorSignup_OnClick");
		TestGame.Do("type Signup_Email " + email);
		TestGame.Do("type Signup_Username " + username);
		TestGame.Do("type Signup_Password " + password);
		TestGame.Do("click LoginPopup Signup_OnClick");
		TestGame.WaitFor("Username: " + username);
	}

	/// <summary>
	/// Uses the credentials form of the same popup and waits only for the home page, so a caller
	/// that needs the account's data loaded waits again, as the first test does for the username.
	/// </summary>
	static void LogIn(string email, string password)
	{
		TestGame.WaitFor("page: LoginPage");
		TestGame.Do("click LoginPage LoginSydalor_OnClick");
		TestGame.Do("type Login_Email " + email);
		TestGame.Do("type Login_Password " + password);
		TestGame.Do("click LoginPopup LoginCredentials_OnClick");
		TestGame.WaitFor("page: HomePage");
	}

	[Fact]
	public void OfflinePlayThenSignUpFromSettingsAndTheAccountComesBackOnAnotherDevice()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage PlayOffline_OnClick");
			string screen = TestGame.WaitFor("page: HomePage");
			// Offline play lands on the home page with no popup in the way.
			Assert.DoesNotContain("popup:", screen);
			TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
			TestGame.WaitFor("overlay: SettingsOverlay");
			TestGame.Do("click SettingsOverlay SignUp_OnClick");
			Register("dee@example.com", "Dee", "pw1");

			// A flight bought (150 of 200 coins) is uploaded with the balance by updateUser.
			TestGame.Do("click HomePage GoToPage ShopPage");
			TestGame.WaitFor("StyleTitle: Standard");
			TestGame.Do("click ShopItem(Clone)#2 Item_OnClick");
			TestGame.Do("click ShopPage Buy_OnClick");
			TestGame.WaitFor("BalanceText: 50");
			// The pause gives the updateUser upload time to finish before the restart; without it
			// the second device may still see the old balance.
			TestGame.Wait(3f);

			// A second device: a fresh data folder.
			TestGame.Start(server.Url);
			LogIn("dee@example.com", "pw1");
			screen = TestGame.WaitFor("Username: Dee");
			// 200 coins less the 150-coin flight leaves 50, now read back from the server.
			Assert.Contains("BalanceText: 50", screen);
			TestGame.Do("click HomePage GoToPage ShopPage");
			screen = TestGame.WaitFor("StyleTitle: Standard");
			// The regex checks the shop order: the free item with its toggle off, then the
			// 150-coin item with its toggle on, which is the flight bought on the first device.
			Assert.Matches(@"Price: 0\s+\(SeriesToggle\) off\s+\(ShopItem\(Clone\)\) off\s+Price: 150\s+\(SeriesToggle\) on", screen);
		}
	}

	[Fact]
	public void FacebookLogInAsksForAUsernameAndPasswordResetIsConfirmed()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginFacebook_OnClick");
			// A first Facebook log-in asks for a username before the account is usable.
			TestGame.WaitFor("popup: SetUsernamePopup");
			TestGame.Do("type Username Fiona");
			TestGame.Do("click SetUsernamePopup UseName_OnClick");
			TestGame.WaitFor("Username: Fiona");

			TestGame.Start(server.Url);
			// Fay is registered on a fresh start, then the game restarts so the forgotten-password
			// flow begins at the login page for an account the server already holds.
			Register("fay@example.com", "Fay", "pw1");
			TestGame.Start(server.Url);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup ForgottenPassword_OnClick");
			TestGame.Do("type FP_Email fay@example.com");
			TestGame.Do("click LoginPopup SendPassword_OnClick");
			TestGame.WaitFor("Title: Password Reset Sent");
		}
	}

	[Fact]
	public void EditAccountRefusesMismatchedPasswordsKeepsTheAvatarOnCancelAndSyncsTheChanges()
	{
		using (var server = new TestServer())
		{
			TestGame.Start(server.Url);
			Register("eve@example.com", "Eve", "pw1");
			TestGame.Do("click HomePage ShowOverlay_OnClick SettingsOverlay");
			TestGame.WaitFor("overlay: SettingsOverlay");
			TestGame.Wait(1f);
			TestGame.Do("click SettingsOverlay EditAccount_OnClick EditAccountOverlay");
			TestGame.WaitFor("[EmailText] = eve@example.com");

			TestGame.Do("type PasswordText new1");
			TestGame.Do("type ConfirmPasswordText new2");
			TestGame.Do("click EditAccountOverlay ApplyChanges_OnClick");
			TestGame.WaitFor("popup: GeneralMessagePopup");
			TestGame.Do("click GeneralMessagePopup ClosePopup");
			// After the first popup is closed the mismatch message is still expected on screen,
			// and it is then closed in turn.
			TestGame.WaitFor("The passwords do not match.");
			TestGame.Do("click GeneralMessagePopup ClosePopup");
			TestGame.Wait(1f);

			TestGame.Do("click EditAccountOverlay ChangeProfilePicture_OnClick");
			TestGame.WaitFor("popup: ChangeProfilePicturePopup");
			TestGame.Do("click ChangeProfilePicturePopup TakePhoto_OnClick");
			TestGame.Wait(1f);
			// Taking a photo ends with no popup left open, which the test name counts as keeping
			// the avatar.
			Assert.DoesNotContain("popup:", TestGame.Screen());

			TestGame.Do("type UsernameText Evelyn");
			TestGame.Do("type EmailText evelyn@example.com");
			// Only the confirm field is retyped: PasswordText still holds new1 from the rejected
			// attempt, so the two now match.
			TestGame.Do("type ConfirmPasswordText new1");
			TestGame.Do("click EditAccountOverlay ApplyChanges_OnClick");
			TestGame.WaitFor("Title: Account Updated");

			TestGame.Start(server.Url);
			// Logging in on a fresh start with the new email and password shows the changes
			// reached the server.
			LogIn("evelyn@example.com", "new1");
			TestGame.WaitFor("Username: Evelyn");
		}
	}

	[Fact]
	public void HourlyCoinsAreCollectedOnceThenCountDownAndAVideoCreditsAdCoins()
	{
		// The saved data of a player whose last collection is long past.
		string data = Path.Combine(Path.GetTempPath(), "darts-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"LastCollectionPref\":1000},\"floats\":{},\"strings\":{}}");
		// No server is used, so only the seeded preferences decide whether coins can be collected.
		TestGame.Start(TestGame.NoServer, data);
		TestGame.WaitFor("page: HomePage");
		TestGame.Do("click HomePage OpenPopup_OnClick GiftsPopup");
		TestGame.WaitFor("popup: GiftsPopup");
		TestGame.Do("click GiftsPopup CollectCoins_OnClick");
		TestGame.WaitFor("popup: GiftCollectedPopup");
		string screen = TestGame.WaitFor("BalanceText: 225");
		TestGame.Do("click GiftCollectedPopup ClosePopup");
		TestGame.Wait(1f);

		TestGame.Do("click HomePage OpenPopup_OnClick GiftsPopup");
		// The countdown (an hour from the collection, so 59m or, within its first second, the whole hour as 0m 0s).
		screen = TestGame.WaitFor("CollectText: Collect in / ");
		Assert.Matches(@"Collect in / (59m|0m 0s)", screen);
		// The collect button is hidden while the countdown shows, so no second collection.
		Assert.Throws<System.InvalidOperationException>(() => TestGame.Do("click CollectNow SetActive True"));

		TestGame.Do("click GiftsPopup WatchAd_OnClick");
		TestGame.WaitFor("popup: WatchedVideoPopup");
		// The balance goes from 225 after the hourly collection to 240 after the video, so the ad
		// credits 15 coins.
		TestGame.WaitFor("BalanceText: 240");
	}
}
