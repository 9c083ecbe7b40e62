using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

/// <summary>
/// Turn-based games, friends and leaderboards between two accounts on one server stand-in: each
/// account keeps its own data folder and the test switches between them as two devices would.
/// </summary>
public class SocialTests
{
	static readonly int[] Order = { 20, 1, 18, 4, 13, 6, 10, 15, 2, 17, 3, 19, 7, 16, 8, 11, 14, 9, 12, 5 };

	static readonly Dictionary<string, string> _dirs = new Dictionary<string, string>();
	static TestServer _server;

	/// <summary>Registers the named accounts, each on its own data folder.</summary>
	internal static void Accounts(TestServer server, params string[] names)
	{
		_server = server;
		foreach (string name in names)
		{
			_dirs[name] = Path.Combine(Path.GetTempPath(), "darts-social-" + Guid.NewGuid().ToString("N"));
			TestGame.Start(server.Url, _dirs[name]);
			TestGame.WaitFor("page: LoginPage");
			TestGame.Do("click LoginPage LoginSydalor_OnClick");
			TestGame.Do("click LoginPopup SydalorSignup_OnClick");
			TestGame.Do("type Signup_Email " + name + "@example.com");
			TestGame.Do("type Signup_Username " + name);
			TestGame.Do("type Signup_Password pw12345");
			TestGame.Do("click LoginPopup Signup_OnClick");
			TestGame.WaitFor("Username: " + name);
		}
	}

	/// <summary>Starts the game as that account (the other device), on its home page.</summary>
	internal static void As(string name)
	{
		TestGame.Start(_server.Url, _dirs[name]);
		TestGame.WaitFor("Username: " + name);
		TestGame.Wait(1);
	}

	internal static string Do(string command)
	{
		string result = TestGame.Do(command);
		Assert.Equal("ok", result);
		return result;
	}

	/// <summary>Waits for the user's own turn (the replay and the turn cinematic over).</summary>
	internal static void MyTurn()
	{
		for (float t = 0f; t < 30f && !(GameModeManager.CurrentGameMode != null && GameModeManager.CurrentGameMode.UserIsPlayer); t += 0.25f)
		{
			TestGame.Wait(0.25f);
		}
		Assert.True(GameModeManager.CurrentGameMode.UserIsPlayer);
		TestGame.Wait(3);
	}

	/// <summary>Darts by name: T20, D16, S5 (inner single), DB (double bull), M (miss); a pause after each.</summary>
	internal static void Throw(params string[] darts)
	{
		foreach (string d in darts)
		{
			float x = 0f, y = 0f;
			if (d == "M") y = 2f;
			else if (d != "DB")
			{
				float r = d[0] == 'T' ? 1.02f : d[0] == 'D' ? 1.65f : 0.6f;
				double a = Array.IndexOf(Order, int.Parse(d.Substring(1))) * Math.PI / 10;
				x = (float)(r * Math.Sin(a));
				y = (float)(r * Math.Cos(a));
			}
			Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "throw {0} {1}", x, y));
			TestGame.Wait(2);
		}
	}

	/// <summary>Home → social → new game of that mode at the local pub, up to the opponent choice.</summary>
	internal static void NewGame(string mode)
	{
		Do("click HomePage PageRequiresOnline SocialHomePage");
		TestGame.WaitFor("page: SocialHomePage");
		TestGame.Wait(1);
		Do("click SocialHomePage NewGame_OnClick SocialGameModesPage");
		TestGame.Wait(1);
		Do("click SocialGameModesPage " + mode + "_OnClick SocialLocationPage");
		TestGame.Wait(1);
		Do("click SocialLocationPage LocationItem_OnClick LocalLocation");
		TestGame.WaitFor("page: SocialCreateGamePage");
	}

	internal static void ChallengeByUsername(string mode, string opponent)
	{
		NewGame(mode);
		Do("click SocialCreateGamePage FindByUsername_OnClick FindByUsernamePopup");
		Do("type Username " + opponent);
		Do("click FindByUsernamePopup FindUser_OnClick");
		TestGame.WaitFor("page: SocialGameSummaryPage");
		TestGame.Wait(1);
		Do("click SocialGameSummaryPage StartGame_SetUp");
		TestGame.WaitFor("game:");
		TestGame.Wait(6);
	}

	/// <summary>Opens the (only) game under "your turns" on the social page.</summary>
	internal static void OpenYourTurn()
	{
		Do("click HomePage PageRequiresOnline SocialHomePage");
		TestGame.WaitFor("SubHeader:");
		// The page turns the menu camera for a second; the game starts once it has settled.
		TestGame.Wait(2);
		Do("click YourTurnsPanel(Clone) Panel_OnClick");
		TestGame.Wait(1);
	}

	internal static int Balance()
	{
		return SIS.DBManager.GetFunds("coins");
	}

	/// <summary>Creator throws and chats, the opponent sees the challenge, accepts, watches the replay with the bubble, answers; the turn comes back to the creator.</summary>
	[Fact]
	public void ChallengeByUsernameIsAcceptedReplayedWithChatAndAnswered()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Alice");
			ChallengeByUsername("Game501", "Bob");
			Do("click X01UI(Clone) SpeechPick ChatItem1");
			Throw("T20", "T20", "T20");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);
			Assert.Equal(100, Balance());

			As("Bob");
			Do("click HomePage PageRequiresOnline SocialHomePage");
			string screen = TestGame.WaitFor("SubHeader: New Game");
			Assert.Contains("Username: Alice", screen);
			Do("click YourTurnsPanel(Clone) Panel_OnClick");
			TestGame.WaitFor("CostAccept: 100");
			Do("click SocialGameSummaryPage AcceptGame_OnClick");
			TestGame.WaitFor("SpeechText2: Hello!");
			screen = TestGame.WaitFor("TurnScore2: 180");
			Assert.Contains("PlayerScore2: 321", screen);
			Assert.Equal(100, Balance());
			MyTurn();
			Throw("T19");
			Do("click X01UI(Clone) SpeechPick ChatItem3");
			Throw("T19", "T19");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.WaitFor("Player1Stat: 330");
			TestGame.Wait(6);

			As("Alice");
			TestGame.Wait(6);
			OpenYourTurn();
			TestGame.WaitFor("SpeechText2: Nice darts!");
			screen = TestGame.WaitFor("TurnScore2: 171");
			Assert.Contains("PlayerScore1: 321", screen);
			Assert.Contains("PlayerScore2: 330", screen);
		}
	}

	/// <summary>Alice challenges Bob by username and opens with 180; returns the game's token.</summary>
	internal static string AliceOpensWith180(string mode)
	{
		As("Alice");
		ChallengeByUsername(mode, "Bob");
		string token = SocialTurnManager.Instance.Token;
		Throw("T20", "T20", "T20");
		TestGame.WaitFor("overlay: TurnResultsOverlay");
		TestGame.Wait(6);
		return token;
	}

	/// <summary>After Alice's 180 in a 301 game: Bob accepts and scores 3, then Alice checks out 121.</summary>
	static void BobAcceptsThenAliceChecksOut()
	{
		As("Bob");
		OpenYourTurn();
		Do("click SocialGameSummaryPage AcceptGame_OnClick");
		TestGame.WaitFor("TurnScore2: 180");
		MyTurn();
		Throw("S1", "S1", "S1");
		TestGame.WaitFor("overlay: TurnResultsOverlay");
		TestGame.Wait(6);

		As("Alice");
		TestGame.Wait(6);
		OpenYourTurn();
		TestGame.WaitFor("TurnScore2: 3");
		MyTurn();
		Throw("T20", "S11", "DB");
		TestGame.WaitFor("Congratulations!");
	}

	/// <summary>A 301 game to the end: the winner's prize is credited, the loser watches the checkout and the game closes.</summary>
	[Fact]
	public void A301GameEndsWithTheWinnerPaid()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			AliceOpensWith180("Game301");

			BobAcceptsThenAliceChecksOut();
			TestGame.Wait(8);
			Assert.Equal(300, Balance());

			As("Bob");
			TestGame.Wait(6);
			OpenYourTurn();
			TestGame.WaitFor("RightScoreText2: 50");
			TestGame.WaitFor("YouWin: Alice Wins!");
			TestGame.Wait(8);
			Assert.Equal(100, Balance());
			TestGame.Start(server.Url, _dirs["Bob"]);
			TestGame.WaitFor("Username: Bob");
			TestGame.Wait(8);
			Do("click HomePage PageRequiresOnline SocialHomePage");
			TestGame.Wait(2);
			Assert.DoesNotContain("SubHeader:", TestGame.Screen());
		}
	}

	/// <summary>Smart match makes a ranked game with the buy-in; the ranked win gives XP and a weekly score the table shows.</summary>
	[Fact]
	public void SmartMatchIsRankedAndTheWinReachesTheWeeklyTable()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Alice");
			NewGame("Game301");
			Do("click SocialCreateGamePage SmartMatch_OnClick");
			string screen = TestGame.WaitFor("page: SocialGameSummaryPage");
			TestGame.WaitFor("Name2: Bob");
			TestGame.Wait(1);
			Do("click SocialGameSummaryPage StartGame_SetUp");
			TestGame.WaitFor("game:");
			MyTurn();
			Throw("T20", "T20", "T20");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);

			BobAcceptsThenAliceChecksOut();
			TestGame.WaitFor("popup: LevelUpPopup");
			Assert.True(UserProfile.Instance.GeneralStats.XP > 0);
			TestGame.Wait(4);
			Do("click LevelUpPopup Collect");
			TestGame.Wait(1);
			Do("click LevelUpPopup ClosePopup");
			TestGame.Wait(2);
			if (TestGame.Screen().Contains("popup: UnlockPopup"))
			{
				Do("click UnlockPopup ClosePopup");
			}
			TestGame.Wait(6);

			TestGame.Start(server.Url, _dirs["Alice"]);
			TestGame.WaitFor("Username: Alice");
			TestGame.Wait(4);
			Do("click HomePage ShowOverlay_OnClick WeeklyTableOverlay");
			screen = TestGame.WaitFor("overlay: WeeklyTableOverlay");
			screen = TestGame.WaitFor("ScoreText: 200");
			Assert.Contains("UsernameText: Alice", screen);
		}
	}

	/// <summary>Cricket: the opponent's board comes across, so a number the opponent has not closed scores.</summary>
	[Fact]
	public void CricketBoardCarriesAcross()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Alice");
			ChallengeByUsername("GameCricket", "Bob");
			Throw("T20", "T20", "T19");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);

			As("Bob");
			OpenYourTurn();
			Do("click SocialGameSummaryPage AcceptGame_OnClick");
			TestGame.WaitFor("PlayerScore2: 60");
			MyTurn();
			Throw("T18", "T18", "S20");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			string screen = TestGame.WaitFor("Player1Stat: 54");
			TestGame.Wait(6);

			As("Alice");
			TestGame.Wait(6);
			OpenYourTurn();
			TestGame.WaitFor("PlayerScore2: 54");
			MyTurn();
			Throw("S20", "S19", "S18");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.WaitFor("Player1Stat: 99");
		}
	}

	/// <summary>Around the Clock: each side's target carries across.</summary>
	[Fact]
	public void AroundTheClockScoresCarryAcross()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Alice");
			ChallengeByUsername("GameClock", "Bob");
			Throw("S1", "S2", "S3");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);

			As("Bob");
			OpenYourTurn();
			Do("click SocialGameSummaryPage AcceptGame_OnClick");
			TestGame.WaitFor("RightScoreText2: 3");
			MyTurn();
			Throw("S1", "M", "S2");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);

			As("Alice");
			TestGame.Wait(6);
			OpenYourTurn();
			string screen = TestGame.WaitFor("TurnScore2: 3");
			Assert.Contains("PlayerScore1: 4", screen);
		}
	}

	/// <summary>Declining returns the challenger's stake as a payout; accepting with too few coins shows the game's popup.</summary>
	[Fact]
	public void DeclineRefundsTheChallengerAndShortCoinsRefuseAccept()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			AliceOpensWith180("Game501");

			As("Bob");
			SIS.DBManager.SetFunds("coins", 50);
			OpenYourTurn();
			Do("click SocialGameSummaryPage AcceptGame_OnClick");
			TestGame.WaitFor("popup: GeneralMessagePopup");
			Do("click GeneralMessagePopup ClosePopup");
			Do("click SocialGameSummaryPage DeclineGame_OnClick");
			TestGame.WaitFor("page: SocialHomePage");

			As("Alice");
			string screen = TestGame.WaitFor("popup: UserPayoutPopup");
			Assert.Contains("100", screen);
		}
	}

	/// <summary>A clicked game notification fetches the game by its token (getSocialGameByToken) and opens it with the submitted turn.</summary>
	[Fact]
	public void ClickedGameNotificationOpensTheGameWithTheSubmittedTurn()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			string token = AliceOpensWith180("Game501");

			As("Bob");
			Do("notify {\"clicked\":true,\"text\":\"Alice challenged you\",\"gamedata\":{\"guid\":\"" + token + "\",\"type\":\"turn\",\"message\":\"Alice challenged you\"}}");
			string screen = TestGame.WaitFor("page: SocialGameSummaryPage");
			screen = TestGame.WaitFor("Name2: Alice");
			Assert.Equal(token, GameModeManager.Instance.CurrentTurnDetails.game_token);
			Assert.Equal(3, GameModeManager.Instance.CurrentTurnDetails.turn_data.Count);
			Assert.Equal(321, GameModeManager.Instance.CurrentTurnDetails.player_two_score);
		}
	}

	/// <summary>A friend request sent through ChatManager shows as new on the other's home, is accepted, and both lists then hold a friend.</summary>
	[Fact]
	public void FriendRequestIsSentAndAcceptedThroughChatManager()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Bob");
			string bob = UserProfile.Instance.PlayerToken;
			As("Alice");
			string alice = UserProfile.Instance.PlayerToken;
			ChatManager.Instance.AddFriend(bob);
			TestGame.Wait(2);
			Assert.Equal(3, ChatManager.Instance.GetFriendsList().Single().status);

			As("Bob");
			TestGame.WaitFor("PendingGamesText: 1");
			Assert.Equal(1, ChatManager.Instance.GetNewFriendsCount());
			ChatManager.Instance.AcceptFriend(alice);
			TestGame.Wait(2);
			Assert.Equal(2, ChatManager.Instance.GetFriendsList().Single().status);

			As("Alice");
			TestGame.Wait(2);
			Assert.True(ChatManager.Instance.AlreadyFriends(bob));
			Assert.Equal(2, ChatManager.Instance.GetFriendsList().Single().status);
		}
	}

	/// <summary>Their turns: a nudge goes once per cool-down; quitting before the opponent accepts refunds the entry fee.</summary>
	[Fact]
	public void TheirTurnsNudgeOnceAndQuitBeforeAcceptRefunds()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			AliceOpensWith180("Game501");

			As("Alice");
			TestGame.Wait(6);
			Do("click HomePage PageRequiresOnline SocialHomePage");
			TestGame.WaitFor("CountText: 1");
			Do("click SocialCountPanel(Clone) CountPanel_OnClick SocialTurnsPage");
			TestGame.WaitFor("Username: Bob");
			Do("click SocialPopupPanel(Clone) ShowDetail_OnClick SocialTheirTurnsPopup");
			string screen = TestGame.WaitFor("popup: SocialTheirTurnsPopup");
			Assert.Contains("Score: 321 - 501", screen);
			Assert.True(((SocialTheirTurnsPopupManager)MenuManager.Instance.GetCurrentPopup()).NudgeButton.interactable);
			Do("click SocialTheirTurnsPopup Nudge_OnClick");
			TestGame.Wait(3);
			while (MenuManager.Instance.GetCurrentPopup() != null)
			{
				MenuManager.Instance.ClosePopup(false);
				TestGame.Wait(1);
			}
			TestGame.Wait(2);
			Do("click SocialPopupPanel(Clone) ShowDetail_OnClick SocialTheirTurnsPopup");
			TestGame.WaitFor("popup: SocialTheirTurnsPopup");
			Assert.False(((SocialTheirTurnsPopupManager)MenuManager.Instance.GetCurrentPopup()).NudgeButton.interactable);
			Do("click SocialTheirTurnsPopup ForfeitGame_OnClick");
			TestGame.Wait(3);
			Assert.Equal(200, Balance());
		}
	}
}
