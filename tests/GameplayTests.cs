/*
 * Plays the local game modes through TestGame commands and checks both the screen text and live
 * game objects such as GameModeManager, UserProfile and DBManager. The helpers are layered: Menu
 * restarts the game with a fixed random seed and clicks through menus, QuickMatch adds the mode
 * and summary clicks and waits for the in-game HUD, Throw polls the current mode until the given
 * player may throw and the dart registers, and Turn throws a list of points for one player. The
 * scores asserted follow from the board points thrown, so each test depends on the previous throws
 * in order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The local games played from the host as a player would (menus, `throw X Y` at board points in
/// board units from the centre), then the rules they rest on. Darts are aimed at segment middles.
/// </summary>
public class GameplayTests
{
	/// <summary>
	/// The 20 segment lies on x = 0 above the centre, so T20, S20 and D20 differ only in radius
	/// (1.02, 1.3, 1.65), inside the treble ring, single area and double ring; Miss at x 2.5 scores
	/// nothing in these tests.
	/// </summary>
	const string T20 = "0 1.02", S20 = "0 1.3", D20 = "0 1.65", T19 = "-0.31 -0.97", D12 = "-0.97 1.34",
		DBull = "0 0", Bull = "0 0.13", Miss = "2.5 0", D2 = "0.97 -1.33";

	static void Menu(params string[] clicks)
	{
		TestGame.Start();
		// Seeding after the restart makes Unity's Random sequence repeat from run to run.
		Random.InitState(7);
		TestGame.WaitFor("page: HomePage");
		foreach (string click in clicks)
		{
			TestGame.Do("click " + click);
			// The pause lets each page change finish before the next click.
			TestGame.Wait(2f);
		}
	}

	/// <summary>From home through quick match and a game mode to the summary page, then start.</summary>
	static void QuickMatch(string mode, params string[] onSummary)
	{
		Menu("HomePage GoToPage LocalPage", "LocalPage QuickMatchPanel_OnClick GameModesPage",
			"GameModesPage " + mode + " LocalGameSummaryPage");
		foreach (string click in onSummary) TestGame.Do("click " + click);
		TestGame.Do("click LocalGameSummaryPage StartGame_SetUp");
		TestGame.WaitFor("QuitText: Forfeit");
	}

	/// <summary>Waits for the player's turn, throws until the game takes the dart, and lets it land.</summary>
	static void Throw(string point, int player = 0)
	{
		// At most 400 tries with a 0.25 s wait after each, roughly 100 s, before the test fails.
		for (int i = 0; i < 400; i++)
		{
			GameModeBase mode = GameModeManager.CurrentGameMode;
			Dart last = mode.GetLastDart();
			// Throwing only on the given player's turn with no overlay showing keeps a dart from
			// going to another player or being swallowed by a menu.
			if (mode.CurrentPlayer == player && !GameManager.Instance.OverlayVisible)
			{
				TestGame.Do("throw " + point);
				// The dart counts only when GetLastDart returns a different object from before, so
				// a throw the game ignored is simply retried; the 0.5 s wait lets it land.
				if (mode.GetLastDart() != last) { TestGame.Wait(0.5f); return; }
			}
			TestGame.Wait(0.25f);
		}
		// The failure message carries the screen text to show where the game stopped.
		Assert.Fail("dart not taken; screen:\n" + TestGame.Screen());
	}

	static void Turn(int player, params string[] points)
	{
		foreach (string p in points) Throw(p, player);
	}

	static string NineDarter()
	{
		Turn(0, T20, T20, T20);
		// 501 less 180 leaves 321, and another 180 leaves 141.
		TestGame.WaitFor("PlayerScore1: 321");
		Turn(0, T20, T20, T20);
		TestGame.WaitFor("PlayerScore1: 141");
		// The checkout route the HUD suggests for 141.
		string route = TestGame.WaitFor("OutshotTexts_0: T20");
		Assert.Contains("OutshotTexts_1: T15", route);
		Assert.Contains("OutshotTexts_2: D18", route);
		// The last three darts must make 141 and end on a double, as in the suggested route 60 +
		// 45 + 36, for the results overlay to appear.
		Turn(0, T20, "0.83 -0.60", "0.97 1.34");
		return TestGame.WaitFor("overlay: GameResultsOverlay", 30f);
	}

	[Fact]
	public void A501LegAgainstTheComputerAtAVenueIsWonWithANineDarterAndPaysThePotAndXP()
	{
		Menu("HomePage GoToPage LocalPage", "LocalPage TournamentPanel_OnClick LocalLocationPage",
			"LocalLocationPage LocationItem_OnClick LocalLocation");
		TestGame.WaitFor("EntryFee: 100");
		TestGame.Do("click LocalGameSummaryPage StartGame_SetUp");
		// The 100-coin entry fee is taken when the game starts.
		TestGame.WaitFor("BalanceText: 100");
		Assert.Contains("PlayerScore2: 501", TestGame.WaitFor("PlayerScore1: 501"));
		string screen = NineDarter();
		Assert.Contains("YouWin: You Win!", screen);
		Assert.Contains("Scores: 1 - 0", screen);
		Assert.Contains("CoinText: 200", screen);
		int xp = UserProfile.Instance.GeneralStats.XP;
		// The 200-coin pot brings the balance from 100 to 300.
		screen = TestGame.WaitFor("BalanceText: 300");
		Assert.Contains("Congratulations!", screen);
		Assert.Contains("XP1: +" + GameModeManager.Instance.WonXP + " Fans", screen);
		// XP read once the results show must be unchanged after the pot is paid, so the win is not
		// credited twice.
		Assert.Equal(xp, UserProfile.Instance.GeneralStats.XP);
		Assert.Equal(300, SIS.DBManager.GetFunds("coins"));
	}

	[Fact]
	public void ForfeitingAPaidGameLosesTheEntryFeeAndEarnsTheLossXP()
	{
		Menu("HomePage GoToPage LocalPage", "LocalPage TournamentPanel_OnClick LocalLocationPage",
			"LocalLocationPage LocationItem_OnClick LocalLocation");
		TestGame.Do("click LocalGameSummaryPage StartGame_SetUp");
		TestGame.WaitFor("QuitText: Forfeit");
		int xp = UserProfile.Instance.GeneralStats.XP;
		TestGame.Do("click X01UI(Clone) LeaveButton_OnClick");
		TestGame.Do("click GeneralMessagePopup Button2_OnClick");
		string screen = TestGame.WaitFor("overlay: GameResultsOverlay");
		Assert.DoesNotContain("You Win", screen);
		// After the wait the fee is still gone (balance 100) and XP has risen by exactly LossXP.
		TestGame.Wait(8f);
		screen = TestGame.Screen();
		Assert.Contains("BalanceText: 100", screen);
		Assert.Equal(xp + GameModeManager.Instance.LossXP, UserProfile.Instance.GeneralStats.XP);
		Assert.Equal(100, SIS.DBManager.GetFunds("coins"));
	}

	[Fact]
	public void ABestOfThreeLegsMatchGoesOnAfterTheFirstLegAndEndsOnTheSecond()
	{
		QuickMatch("Game501_OnClick", "LegsPicker Toggle_OnClick");
		// The legs picker toggle turns the match into best of three, so one leg does not end it.
		Assert.Equal(3, GameModeManager.Instance.LegsRequired);
		NineDarterLeg();
		TestGame.WaitFor("SetLegScore: 1 - 0");
		// The second leg starts again from 501.
		TestGame.WaitFor("PlayerScore1: 501", 30f);
		string screen = NineDarter();
		// The overlay counts sets: the second leg won the set, and the set the match.
		Assert.Contains("Scores: 1 - 0", screen);
	}

	static void NineDarterLeg()
	{
		Turn(0, T20, T20, T20);
		Turn(0, T20, T20, T20);
		// 60 + 57 + 24 = 141, a checkout on double 12.
		Turn(0, T20, T19, D12);
	}

	[Fact]
	public void PassAndPlay301BustsBelowTwoAndOnANonDoubleAndWinsOnADouble()
	{
		Menu("HomePage GoToPage LocalPage");
		TestGame.Do("click LocalPage PassAndPlay_OnClick");
		Assert.Contains("PlayerScore2: 301", TestGame.WaitFor("PlayerScore1: 301"));
		Turn(0, T20, T20, T20);
		TestGame.WaitFor("PlayerScore1: 121");
		Turn(1, S20, S20, S20);
		// 301 less three single 20s leaves 241.
		TestGame.WaitFor("PlayerScore2: 241");
		// 1 left is a bust: the score stays.
		Turn(0, T20, T20);
		// 121 less 120 would leave 1, which cannot be finished on a double, so the turn is marked
		// Bust and 121 stands.
		Assert.Contains("Bust", TestGame.WaitFor("TurnScore1: 120"));
		Turn(1, Miss, Miss, Miss);
		Assert.Contains("PlayerScore1: 121", TestGame.Screen());
		// Reaching 0 on a single is a bust too.
		Turn(0, T20, "0.32 -0.97", "1.24 -0.40");
		Assert.Contains("Bust", TestGame.WaitFor("TurnScore1: 121"));
		Turn(1, Miss, Miss, Miss);
		Assert.Contains("PlayerScore1: 121", TestGame.Screen());
		// 60 + 57 + 4 = 121, finishing on double 2.
		Turn(0, T20, T19, D2);
		string screen = TestGame.WaitFor("overlay: GameResultsOverlay", 30f);
		Assert.Contains("Scores: 1 - 0", screen);
	}

	[Fact]
	public void CricketMarksCloseANumberThenScoreAndTheGameEndsWhenAllAreClosed()
	{
		QuickMatch("GameCricket_OnClick");
		Turn(0, S20, D20);
		// A single and a double make three marks, which close 20 without scoring.
		Assert.Equal(3, Marks(20));
		Assert.Contains("PlayerScore1: 0", TestGame.Screen());
		Throw(T20);
		// With 20 closed, the next treble 20 scores 60.
		TestGame.WaitFor("PlayerScore1: 60");
		Turn(0, "-0.32 -0.97", "0.60 0.83", "0.32 -0.97");
		Turn(0, "-0.83 -0.60", "0.83 -0.60", DBull);
		// The double bull gives two marks on the bull, so one outer bull still has to close it.
		Assert.Equal(2, Marks(25));
		Assert.DoesNotContain("GameResultsOverlay", TestGame.Screen());
		Throw(Bull);
		string screen = TestGame.WaitFor("overlay: GameResultsOverlay", 30f);
		Assert.Contains("YouWin: You Win!", screen);
	}

	/// <summary>The marks the user's scoreboard box for a number shows.</summary>
	static int Marks(int number)
	{
		CricketScoreItem item = GameObject.FindGameObjectWithTag("GameUI").GetComponentsInChildren<CricketScoreItem>()
			.First(i => i.Number == number && i.name.StartsWith("CricketScoreItems1"));
		// The highest mark image active gives the count, from three down to none.
		return item.ThreeMarks.activeSelf ? 3 : item.TwoMarks.activeSelf ? 2 : item.OneMark.activeSelf ? 1 : 0;
	}

	[Fact]
	public void AroundTheClockAdvancesOnTheTargetDoublesSkipAheadAndTheDoubleBullWins()
	{
		QuickMatch("GameClock_OnClick");
		TestGame.WaitFor("PlayerScore1: 1");
		// Double 1 → 3, a wrong number stays, double 3 → 7.
		Turn(0, "0.51 1.57", S20, "0 -1.65");
		TestGame.WaitFor("PlayerScore1: 7");
		Turn(0, "-0.97 -1.33", "1.05 -0.76", "-1.05 -0.76");
		TestGame.WaitFor("PlayerScore1: 17");
		Turn(0, "0.40 -1.24", "0.76 1.05", "-0.40 -1.24");
		TestGame.WaitFor("PlayerScore1: 20");
		// The bull target (21) takes only the outer bull; then the double bull wins.
		Turn(0, S20, DBull, Bull);
		TestGame.WaitFor("PlayerTextScore1: Bull");
		Throw(DBull);
		Assert.Contains("YouWin: You Win!", TestGame.WaitFor("overlay: GameResultsOverlay", 30f));
	}

	[Fact]
	public void FreePracticeTurnsScoreEachRingOfTheBoard()
	{
		Menu("HomePage GoToPage LocalPage", "LocalPage QuickMatchPanel_OnClick GameModesPage");
		TestGame.Do("click GameModesPage PracticePanel_OnClick");
		TestGame.WaitFor("PlayerScore1: 0");
		Turn(0, T20, D20, DBull);
		// 60 + 40 + 50 = 150.
		string screen = TestGame.WaitFor("TurnScore1: 150");
		Assert.Contains("LeftScoreText1: 60", screen);
		Assert.Contains("MiddleScoreText1: 40", screen);
		Assert.Contains("RightScoreText1: 50", screen);
		Turn(0, Bull, S20, Miss);
		screen = TestGame.WaitFor("TurnScore1: 45");
		// 25 + 20 + 0 = 45, for a total of 150 + 45 = 195.
		Assert.Contains("PlayerScore1: 195", screen);
		// The treble's wires count as the single: just inside and outside the ring.
		Turn(0, "0 0.965", "0 1.075", T19);
		// Two single 20s and a treble 19 make 20 + 20 + 57 = 97, so 195 + 97 = 292.
		Assert.Contains("PlayerScore1: 292", TestGame.WaitFor("TurnScore1: 97"));
		TestGame.Do("click FreePracticeUI(Clone) LeaveButton_OnClick");
		TestGame.WaitFor("page: HomePage");
	}

	[Fact]
	public void TheX01TutorialStepsThroughItsHelpToTheDoubleTwentyCheckout()
	{
		Menu("HomePage ShowOverlay_OnClick SettingsOverlay", "SettingsOverlay ShowHelp_OnClick X01");
		TestGame.Do("click HelpOverlay X01Tutorial_OnClick");
		TestGame.WaitFor("ButtonText: Next");
		TestGame.Do("click TutorialHelp1 Close_OnClick");
		Throw(S20);
		TestGame.WaitFor("CounterText: 2 / 5");
		TestGame.Do("click TutorialHelp2 Close_OnClick");
		Turn(0, S20, S20);
		TestGame.WaitFor("CounterText: 3 / 5");
		Assert.Contains("PlayerScore1: 441", TestGame.Screen());
		TestGame.Do("click TutorialHelp3 Close_OnClick");
		Turn(0, T20, T20, T20);
		TestGame.WaitFor("CounterText: 4 / 5");
		Assert.Contains("PlayerScore1: 40", TestGame.WaitFor("OutshotTexts_0: D20"));
		TestGame.Do("click TutorialHelp4 Close_OnClick");
		Throw(D20);
		TestGame.WaitFor("ButtonText: Done");
		TestGame.Do("click TutorialHelp5 Next_OnClick");
		Assert.DoesNotContain("ButtonText", TestGame.Screen());
		// Finishing the tutorial leaves neither its help panel nor any overlay showing.
		Assert.False(GameManager.Instance.OverlayVisible);
	}
}
