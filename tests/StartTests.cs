using Xunit;

public class StartTests
{
	[Fact]
	public void WithoutServerTheGameFallsToOfflinePlayAndLandsOnHome()
	{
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

			TestGame.Restart(server.Url);
			screen = TestGame.WaitFor("page: HomePage");
			Assert.Contains("Username: Sam", screen);
		}
	}
}
