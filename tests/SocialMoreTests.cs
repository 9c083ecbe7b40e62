using System.Linq;
using Xunit;
using static SocialTests;

/// <summary>
/// Friends through their pages, forfeit, recent players, received notifications and the weekly table's
/// results, between two accounts on one server stand-in (the helpers of SocialTests).
/// </summary>
public class SocialMoreTests
{
	/// <summary>Search, add, the new-friend badge, accept, the profile's head-to-head panel, remove: all through the friend pages.</summary>
	[Fact]
	public void FriendsAreFoundAddedAcceptedAndRemovedThroughTheirPages()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Alice");
			Do("click HomePage ShowOverlay_OnClick ManageFriendsOverlay");
			TestGame.WaitFor("overlay: ManageFriendsOverlay");
			TestGame.Wait(1);
			Do("click ManageFriendsOverlay FindFriends_OnClick SearchFriendsOverlay");
			TestGame.WaitFor("overlay: SearchFriendsOverlay");
			Do("type SearchTerm bo");
			Do("click SearchFriendsOverlay Search_OnClick");
			TestGame.WaitFor("Username: Bob");
			Do("click FriendCell(Clone) AddFriend_OnClick");
			TestGame.Wait(2);

			As("Bob");
			TestGame.WaitFor("PendingGamesText: 1");
			Do("click HomePage ShowOverlay_OnClick ManageFriendsOverlay");
			TestGame.WaitFor("Username: Alice");
			Do("click FriendCell(Clone) AcceptFriend_OnClick");
			TestGame.WaitFor("WinningsText: 0");
			Do("click FriendCell(Clone) Profile_OnClick");
			string screen = TestGame.WaitFor("popup: ProfilePopup");
			Assert.Contains("PlayerScore1: 0", screen);
			Do("click ProfilePopup ClosePopup");
			Do("key escape");
			TestGame.Wait(2);
			Assert.DoesNotContain("PendingGamesText", TestGame.Screen());

			As("Alice");
			Do("click HomePage ShowOverlay_OnClick ManageFriendsOverlay");
			TestGame.WaitFor("WinningsText: 0");
			Do("click ManageFriendsOverlay EditToggleFriends_OnClick");
			Do("click FriendCell(Clone) RemoveFriend_OnClick");
			TestGame.Wait(2);
			Assert.DoesNotContain("Username: Bob", TestGame.Screen());

			As("Bob");
			TestGame.Wait(2);
			Assert.Empty(ChatManager.Instance.GetFriendsList());
		}
	}

	/// <summary>
	/// Forfeiting an accepted game costs the stake; the opponent collects the prize once and finds the
	/// forfeiter under recent players with the win counted, and a rematch opens the game modes against them.
	/// </summary>
	[Fact]
	public void ForfeitPaysTheOpponentOnceAndRecentPlayersOfferARematch()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			AliceOpensWith180("Game501");

			As("Bob");
			OpenYourTurn();
			Do("click SocialGameSummaryPage AcceptGame_OnClick");
			TestGame.WaitFor("TurnScore2: 180");
			MyTurn();
			Throw("S20", "S20", "S20");
			TestGame.WaitFor("overlay: TurnResultsOverlay");
			TestGame.Wait(6);
			As("Bob");
			Do("click HomePage PageRequiresOnline SocialHomePage");
			TestGame.WaitFor("CountText: 1");
			Do("click SocialCountPanel(Clone) CountPanel_OnClick SocialTurnsPage");
			TestGame.WaitFor("Username: Alice");
			Do("click SocialPopupPanel(Clone) ShowDetail_OnClick SocialTheirTurnsPopup");
			TestGame.WaitFor("ForfeitGameText: Forfeit Game");
			Do("click SocialTheirTurnsPopup ForfeitGame_OnClick");
			TestGame.WaitFor("Title: Game Forfeited");
			Assert.Equal(100, Balance());

			As("Alice");
			TestGame.WaitFor("popup: UserPayoutPopup");
			Do("click UserPayoutPopup Collect_OnClick");
			TestGame.Wait(3);
			Assert.Equal(300, Balance());
			As("Alice");
			TestGame.Wait(3);
			Assert.DoesNotContain("UserPayoutPopup", TestGame.Screen());
			Assert.Equal(300, Balance());
			while (MenuManager.Instance.GetCurrentPopup() != null)
			{
				MenuManager.Instance.ClosePopup(false);
				TestGame.Wait(1);
			}
			Do("click HomePage PageRequiresOnline SocialHomePage");
			TestGame.WaitFor("CountText: 1");
			Do("click SocialCountPanel(Clone) CountPanel_OnClick SocialRecentPlayersPage");
			TestGame.WaitFor("Username: Bob");
			Do("click SocialPopupPanel(Clone) ShowDetail_OnClick SocialRecentPlayerPopup");
			TestGame.WaitFor("Score: 1 - 0");
			Do("click SocialRecentPlayerPopup Rematch_OnClick");
			TestGame.WaitFor("page: SocialGameModesPage");
			Assert.Equal("Bob", GameModeManager.Instance.SelectedOpponent.Username);
			Assert.True(GameModeManager.Instance.IsRematch);
		}
	}

	/// <summary>A received (not tapped) turn notification shows the banner on the menu; tapping it opens the game.</summary>
	[Fact]
	public void ReceivedGameNotificationShowsTheBannerThatOpensTheGame()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			string token = AliceOpensWith180("Game501");

			As("Bob");
			Do("notify {\"text\":\"Alice challenged you\",\"gamedata\":{\"guid\":\"" + token + "\",\"type\":\"new\",\"message\":\"Alice challenged you\"}}");
			string screen = TestGame.WaitFor("notification:");
			Assert.Contains("Message: Alice challenged you", screen);
			Assert.StartsWith("page: HomePage", screen);
			Do("click GameNotification(Clone) TakeTurn_OnClick");
			TestGame.WaitFor("page: SocialGameSummaryPage");
			TestGame.WaitFor("Name2: Alice");
			Assert.Equal(token, GameModeManager.Instance.CurrentTurnDetails.game_token);
		}
	}

	/// <summary>
	/// A higher weekly score shows the overtaken player who passed them; at the week's end both collect
	/// their results once, and the results are not shown again.
	/// </summary>
	[Fact]
	public void OvertakingShowsOnTheTableAndTheWeekResultIsCollectedOnce()
	{
		using (var server = new TestServer())
		{
			Accounts(server, "Alice", "Bob");
			As("Bob");
			MenuManager.Instance.StartCoroutine(NetworkEngine.Instance.IncreaseScore(UserProfile.Instance.PlayerToken, 200, null));
			TestGame.Wait(2);
			As("Alice");
			MenuManager.Instance.StartCoroutine(NetworkEngine.Instance.IncreaseScore(UserProfile.Instance.PlayerToken, 300, null));
			TestGame.Wait(2);

			As("Bob");
			string screen = TestGame.WaitFor("popup: TablePositionPopup");
			Assert.Contains("PageMessage: Alice overtook you on the leaderboard!", screen);
			Do("click TablePositionPopup ClosePopup");

			new System.Net.Http.HttpClient().PostAsync(server.Url + "/admin/rollover", null).Result.EnsureSuccessStatusCode();
			As("Bob");
			screen = TestGame.WaitFor("popup: LeaderboardResultsPopup");
			Assert.Contains("WorldPosition: World rank: 2", screen);
			int before = Balance();
			Do("click LeaderboardResultsPopup Collect_OnClick");
			TestGame.Wait(1);
			var popup = (LeaderboardResultsPopupManager)MenuManager.Instance.GetCurrentPopup();
			Assert.False(popup.CollectButton.activeSelf);
			Assert.Equal(before + 5000, Balance());
			Do("click LeaderboardResultsPopup ClosePopup");
			TestGame.Wait(2);
			As("Bob");
			TestGame.Wait(3);
			Assert.DoesNotContain("LeaderboardResultsPopup", TestGame.Screen());
			Assert.Equal(before + 5000, Balance());
		}
	}
}
