/*
 * Runs the end-of-match results overlay. Start fills in both players, updates win/loss stats for
 * both sides and adds ranked XP. It then hides and offsets the panels and fades in, and when the
 * fade completes it calls Results. Results shows the score, either counting the prize coins down
 * or skipping that step, marks the winner and starts the endless button-flash loop. From there it
 * leads through an unlock popup, the level-up check or straight to RevealScreen, which shows the
 * per-mode stats and starts the server calls that retry until they succeed. For realtime rematches
 * two flags pair the local click with the remote request, so whichever arrives second opens the
 * game loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using I2.Loc;
using SIS;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Positions captured by ClearWinner are the targets that later tweens move panels back to, so
/// ClearWinner must run before Results or RevealScreen animate anything.
/// </summary>
public class GameResultsOverlayManager : BasicOverlayManager
{
	[Header("Prefabs")]
	public RectTransform SocialGameModesPrefab;
	public RectTransform LevelUpPrefab;
	public RectTransform UnlockPopup;
	public RectTransform TablePositionPrefab;
	
	[Header("Game Results Page - General")]
	public Text YouWin;
	public Image Fade;
	public Color FadeColor;
	/// <summary>
	/// On-screen position of ScoreTxt, recorded by ClearWinner before the text is pushed 400 units
	/// up; Results tweens it back here.
	/// </summary>
	Vector2 scorePos;
	public Text ScoreTxt;
	public Image Strip;
	public GameObject HalfLossesBox;
	public GameObject HalfLossesText;
	public Text Scores;
	
	[Header("Everyplay")]
	public GameObject ReplayBox;
	public Image Thumbnail;
	public GameObject NoThumbnail;
	
	[Header("Player 1")]
	public Text Name1;
	public ImageLoader Profile1;
	public GameObject Winner1;
	public Image playerFrame1;
	public Image WinFlare1;
	/// <summary>
	/// On-screen position of Player1Hold, recorded before it is pushed 400 units left.
	/// </summary>
	Vector2 Player1HoldPos;
	public GameObject Player1Hold;
	public Text Level1;
	public Text XP1;
	public GameObject Speech1;
    public Text Speech1Text;
	public GameObject StatsTitle;
	
	[Header("Player 2")]
	public Text Name2;
	public ImageLoader Profile2;
	public GameObject Winner2;
	public Image playerFrame2;
	public Image WinFlare2;
	/// <summary>
	/// On-screen position of Player2Hold, recorded before it is pushed 400 units right.
	/// </summary>
	Vector2 Player2HoldPos;
	public GameObject Player2Hold;
	public Text Level2;
	public GameObject FriendHolder;
	public GameObject FriendAdd;
	public GameObject Speech2;
	public Text Speech2Text;
	
	[Header("Stats")]
	public X01StatsControl X01StatsControl;
	public ClockStatsControl ClockStatsControl;
	public CricketStatsControl CricketStatsControl;
	/// <summary>
	/// Taken from X01StatsControl alone, yet used as the slide-in target for all three stats
	/// panels, so the panels are expected to share one layout position.
	/// </summary>
	Vector2 StatsPos;
	
	[Header("Coins")]
	public Image Flare;
	public Image Coins;
	public GameObject CoinHolder;
	public Text CoinText;
	public Camera CoinCam;
	public ParticleSystem CoinParticles;
	public int Winnings;
	public Text CongratsText;
	
	[Header("Options")]
	public GameObject Options;
	public RectTransform[] LoserButtons;
	public RectTransform[] WinnerButtons;
	public RectTransform[] WinnerButtonsNoReplay;
	public RectTransform[] WinnerButtonIcons;
	public RectTransform[] WinnerFlares;
	public RectTransform looseFlare;
	public RectTransform HalfLossMessage;
	public GameObject ShareOptions;
	/// <summary>
	/// Cursor into whichever button array ButtonFlash is cycling; the loser and winner lists share
	/// it, and Results resets it to 0 only in the prize branch.
	/// </summary>
	int arrayIndex;
	/// <summary>
	/// On-screen position of Options, recorded before it is pushed 1000 units down; RevealScreen
	/// slides it back.
	/// </summary>
	Vector2 OptionsPos;
	
	[Header("Header")]
	public GameObject HeaderBar;
	Vector2 HeadPos;
	public GameObject HeadButtons;
	public Text BalanceText;
	
	public GameObject[] RematchButtons;
	/// <summary>
	/// XP before this match's ranked award, handed to the level-up popup.
	/// </summary>
	int _prevXP;
	/// <summary>
	/// Set in Start for ranked games and cleared by CheckForLevelUp, so the level-up popup is shown
	/// at most once.
	/// </summary>
	bool levelledUp;
	/// <summary>
	/// Passed to ShowGameLoading; set to true on every rematch path, and stays false when
	/// Done_OnClick is used without a rematch.
	/// </summary>
	bool _refresh;
	
	/// <summary>
	/// Set when the remote player asks for a rematch; paired with _rematchRequested so the second
	/// of the two events starts the new game.
	/// </summary>
	bool _rematchRecieved;
	bool _rematchRequested;

	int _serverCalls;

	/// <summary>
	/// True only when this match took the opponent's losses from 0 to 1.
	/// </summary>
	bool _firstTimeLoss;

	/// <summary>
	/// Delay before the coin fade and count-down start in the prize branch of Results.
	/// </summary>
	float winnerDelay = 0.5f;
	
	/// <summary>
	/// False when no Everyplay replay is being recorded; this switches ButtonFlash to the no-replay
	/// button set and fixes the winner flare to index 1.
	/// </summary>
	bool ReplayOn = true;

	public override void Start()
	{
		base.Start ();
		
		// RateComplete receives the result code from the native rating dialog opened by
		// RateGame_OnClick.
		NativeToolkit.OnRateComplete += RateComplete;

		// Called once directly so the header shows the balance before any balanceUpdated event
		// arrives.
		BalanceUpdated();
		
		UserProfile.balanceUpdated += BalanceUpdated;
		
		Name1.text = UserProfile.Instance.Username;
		Profile1.ImageURL = UserProfile.Instance.SmallAvatarURL;
		Level1.text = UserProfile.Instance.GeneralStats.Level.ToString();

		OpponentProfile opponent = GameModeManager.Instance.SelectedOpponent;

		Name2.text = opponent.Username;
		Profile2.ImageURL = opponent.SmallAvatar;
		Level2.text = opponent.GeneralStats.Level.ToString();

		CoinText.text = GameModeManager.Instance.Prize.ToString();

		// Losses are read before WinLossStats changes them. WinLossStats raises the opponent's
		// losses only when the player wins, so beating an opponent at 0 losses gives 1 and sets
		// the flag, while an opponent already at 1 stays at 1 and leaves it false.
		var prevLosses  = GameModeManager.Instance.SelectedOpponent.GeneralStats.Losses;
		WinLossStats(GameManager.Instance.PlayerWon);
		_firstTimeLoss = GameModeManager.Instance.SelectedOpponent.GeneralStats.Losses != prevLosses && GameModeManager.Instance.SelectedOpponent.GeneralStats.Losses == 1;

		// Relies on enum order: every opponent type whose value is above AI takes this online
		// branch.
		if (GameModeManager.Instance.SelectedOpponentType > OpponentType.AI)//rematch online
		{	
			// If they are not friends yet, the overlay listens for friend-list changes so the add
			// button hides once the opponent is added.
			if(ChatManager.Instance.AlreadyFriends(opponent.PlayerToken)){
				FriendAdd.SetActive(false);
			}
			else{
				ChatManager.friendListUpdated += friendsUpdated;
				FriendAdd.SetActive(true);
			}

			// Adds one for this match to the winner's side of the opponent's total score; for
			// example, totals of 3 and 2 after a player win display "4 - 2".
			if (GameManager.Instance.PlayerWon) 
			{
				Scores.text = ((opponent.TotalScoreStats.PlayerWins + 1).ToString() + " - " +  (opponent.TotalScoreStats.OpponentWins).ToString());
			}

			else 
			{
				Scores.text = ((opponent.TotalScoreStats.PlayerWins).ToString() + " - " +  (opponent.TotalScoreStats.OpponentWins + 1).ToString());
			}
        }

		else
		{
			// For local and AI opponents the line uses GeneralStats, which WinLossStats has
			// already updated, with the opponent's losses first. An opponent who had 2 losses and
			// 5 wins shows "3 - 5" after the player wins.
			Scores.text = ((opponent.GeneralStats.Losses).ToString() + " - " +  (opponent.GeneralStats.Wins).ToString());
			FriendHolder.SetActive(false);
		}
		
		// Without an active Everyplay recording there is no replay to show, so the share options
		// appear instead.
		ReplayBox.SetActive((Everyplay.IsSupported() && Everyplay.IsRecording()));
		if(!ReplayBox.activeSelf){
			ShareOptions.SetActive(true);
			ReplayOn = false;
		}

		// Must precede every tween below, because it records the panels' on-screen positions and
		// moves them away.
		ClearWinner();

		// WillPlayerLevelUpWithXP is asked before the XP is added, so it judges the award against
		// the old total; _prevXP keeps that old total for the popup.
		if (GameModeManager.Instance.IsRanked)
		{
			var value = AwardsManager.Instance.CalculateXPToPlayer(GameManager.Instance.PlayerWon);
			levelledUp = AwardsManager.Instance.WillPlayerLevelUpWithXP(value);
			_prevXP =  UserProfile.Instance.GeneralStats.XP;
			UserProfile.Instance.GeneralStats.XP += value;
			if(levelledUp){
				UserProfile.Instance.OwnedDarts.SetupItems();
			}
		}

		AudioController.Play("cinematic-hit");
		
		if(GameManager.Instance.PlayerWon)
		{
			YouWin.gameObject.SetActive(true);
			YouWin.text = ScriptLocalization.Get("GameResults/GameResults_YouWin");
			
			AudioController.Play("win", 30.0f, 0.6f, 0.0f);
		}
		else
		{
			YouWin.gameObject.SetActive(true);
			YouWin.text = ScriptLocalization.Get("GameResults/GameResults_TheyWin").Replace("{0}", opponent.Username);
			
			AudioController.Play("loose", 30.0f, 0.6f, 0.0f);
		}

		AudioController.Play("small-crowd-applause-3");

		LeanTween.scale(YouWin.gameObject, new Vector3(1, 1, 1), 0.3f).setDelay(0.2f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale(Strip.gameObject, new Vector3(1.21f, 1.21f, 1.21f), 0.3f).setEase(LeanTweenType.easeOutBounce);
		
		// After a 2 second delay the fade tweens from its cleared colour to FadeColor, and its
		// completion hands control to Results.
		LeanTween.value(gameObject, Fade.color, FadeColor, 0.3f).setDelay(2).setOnUpdate((Color val) =>
		{
			Fade.color = val;
		}).setOnComplete(Results);
	}

	public override void TransitionIn(bool forward)
	{
		PageActive();
	}

	/// <summary>
	/// Removing friendsUpdated is harmless even if Start never added it, since removing an absent
	/// handler from a C# event does nothing.
	/// </summary>
	void OnDestroy ()
	{
		UserProfile.balanceUpdated -= BalanceUpdated;
		ChatManager.friendListUpdated -= friendsUpdated;
	}

	/// <summary>
	/// Returns true when it opens the level-up popup and passes it _prevXP and this manager.
	/// Otherwise it reveals the results screen at once. Clearing levelledUp first means a second
	/// call goes straight to RevealScreen.
	/// </summary>
	public bool CheckForLevelUp(){
		if(levelledUp)
		{
			levelledUp = false;
			MenuManager.Instance.ShowPopup(LevelUpPrefab, true, true);
			((LevelUpPopupManager)MenuManager.Instance.GetCurrentPopup()).PrevXP = _prevXP;
			((LevelUpPopupManager)MenuManager.Instance.GetCurrentPopup()).Manager = this;
			return true;
		}
		RevealScreen();
		return false;
	}

	public void Done_OnClick()
	{
		// The selected opponent is cleared before shutdown; _refresh keeps whatever value it has,
		// which is false unless a rematch path set it.
		GameModeManager.Instance.SelectedOpponent = null;
		ShutdownGame();
	}

	
	
	/// <summary>
	/// Local and AI rematches just restart by shutting down with _refresh set. Realtime rematches
	/// need both sides to ask. Turn-based rematches start fresh turn details and send the player to
	/// the social game modes page.
	/// </summary>
	public void RematchGame_OnClick()
	{
		var type = GameModeManager.Instance.SelectedOpponentType;

		if(type == OpponentType.Local || type == OpponentType.AI)
		{
			_refresh = true;
			ShutdownGame();
		}

		else if(type == OpponentType.Realtime)
		{
			foreach(GameObject gameObject in RematchButtons){
				gameObject.SetActive(false); //hide the ui
			}

			// Cancelling running tweens lets a repeated click restart the bubble's pop-in from
			// zero scale.
			LeanTween.cancel(Speech1);
			Speech1.transform.localScale = Vector2.zero;
			Speech1.SetActive(true);
			LeanTween.scale(Speech1.GetComponent<RectTransform>(),Vector2.one,0.5f).setEase(LeanTweenType.easeInOutElastic);
			Speech1Text.text = ScriptLocalization.Get("GameResults/GameResults_RematchChat");

			// The remote request came first, so sending ours completes the pair and the loading
			// screen can open at once.
			if(_rematchRecieved){
				_refresh = true;
				GameModeManager.Instance.GetRemotePlayer().RematchRequest();
				MenuManager.Instance.ShowGameLoading(false, _refresh);
				CloseOverlay();
			}
			else{
				// Ours is first; RematchRequested finishes the handshake when the remote request
				// arrives.
				_rematchRequested = true;
				GameModeManager.Instance.GetRemotePlayer().RematchRequest(); //send that no we want  a rematch

			}
		}
				
		
		else if(type == OpponentType.Turnbased)
		{
			_refresh = true;

			GameModeManager.Instance.CurrentTurnDetails = new TurnsDetails();
			GameModeManager.Instance.IsRematch = true;
			GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;

			MenuManager.Instance.GoToPage(SocialGameModesPrefab, true, true);
			ShutdownGame();
		}
	}
	
	/// <summary>
	/// Called when the remote player asks for a rematch. It sends nothing itself, because the local
	/// request was already sent when _rematchRequested was set.
	/// </summary>
	public void RematchRequested()
	{
		LeanTween.cancel(Speech2);
		Speech2.transform.localScale = Vector2.zero;
		Speech2.SetActive(true);
		LeanTween.scale(Speech2.GetComponent<RectTransform>(),Vector2.one,0.5f).setEase(LeanTweenType.easeInOutElastic);
		Speech2Text.text = ScriptLocalization.Get("GameResults/GameResults_RematchChat");
		_rematchRecieved = true;
		if(_rematchRequested){
			_refresh = true;
			MenuManager.Instance.ShowGameLoading(false, _refresh);
			CloseOverlay();
		}
	}

	/// <summary>
	/// Shows the left-game message in the opponent's bubble and removes the rematch buttons, since
	/// no rematch can be paired; Results also calls this in the prize branch when HasPlayerLeft is
	/// set.
	/// </summary>
	public void PlayerLeftGame()
	{
		LeanTween.cancel(Speech2);
		Speech2.transform.localScale = Vector2.zero;
		Speech2.SetActive(true);
		LeanTween.scale(Speech2.GetComponent<RectTransform>(),Vector2.one,0.5f).setEase(LeanTweenType.easeInOutElastic);
		Speech2Text.text = ScriptLocalization.Get("GameResults/GameResults_PlayerLeftChat");


		foreach(GameObject gameObject in RematchButtons){
			gameObject.SetActive(false); //hide rematch buttons
		}
	}
	
	
	public void HalfLosses_OnClick() 
	{
		HalfLossesText.SetActive(false);
		HalfLossesBox.SetActive(false);

		// Integer division, so a prize of 10 requests 2 and any prize below 4 requests 0.
		AdManager.RequestAndShowVideoAd(GameModeManager.Instance.Prize/4);
		GameAnalytics.Instance.LogEvent("Ads", "HalfLosses");
	}
	
	
	public void LastShotReplay_OnClick()
	{
		Everyplay.ShowSharingModal();
		GameAnalytics.Instance.LogEvent("Everyplay","ViewReplay");
	}
	
	public void TwitterShare_OnClick() 
	{
		// The localized format string receives the ShareLink saved in PlayerPrefs as its {0}
		// argument.
		SocialShare.TwitterShareBrag(string.Format(ScriptLocalization.Get("Sharing/Sharing_VictoryShareTwitter"), PlayerPrefs.GetString("ShareLink")));
	}
	
	public void FacebookShare_OnClick() 
	{
		MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("Sharing/Sharing_Loading"));
		// The victory URL is shortened first, and ShareResponseHandler posts the shortened link
		// once it returns.
		StartCoroutine(NetworkEngine.Instance.ShortenURL(Utils.GetSharingURL("victory"), ShareResponseHandler));
	}

	public void RateGame_OnClick() 
	{
		GameAnalytics.Instance.LogEvent("Rate", "Clicked");
		// The App Store id comes from PlayerPrefs and falls back to an empty string.
		NativeToolkit.RateApp(ScriptLocalization.Get("RateApp/RateApp_Title"), ScriptLocalization.Get("RateApp/RateApp_Message"), ScriptLocalization.Get("RateApp/RateApp_RateNow"), ScriptLocalization.Get("RateApp/RateApp_RateLater"), ScriptLocalization.Get("RateApp/RateApp_RateNever"),  PlayerPrefs.GetString("AppleId", string.Empty), null);
	}

	public void RateComplete (string result)
	{
		// Codes "0", "1" and "2" are logged as Yes, No and Later; any other string is ignored.
		switch (result) {
		case "0":
			GameAnalytics.Instance.LogEvent("Rate", "Yes");
			break;
		case "1":
			GameAnalytics.Instance.LogEvent("Rate", "No");
			break;
		case "2":
			GameAnalytics.Instance.LogEvent("Rate", "Later");
			break;
		default:
			break;
		}
	}

	public void AddFriend_OnClick()
	{
		ChatManager.Instance.AddFriend(GameModeManager.Instance.SelectedOpponent.PlayerToken);
	}

	public void RemoveFriend_OnClick()
	{
		ChatManager.Instance.RemoveFriend(GameModeManager.Instance.SelectedOpponent.PlayerToken);
	}

	/// <summary>
	/// Collapses the strip and the coin display, then switches in the stats panel for the current
	/// game mode and fills it. After the panel slides in, it stops the replay recording and waits
	/// for a thumbnail. It also syncs the profile and starts the server updates.
	/// </summary>
	public void RevealScreen()
	{
		// Refreshed here because a level-up popup may have raised the level since Start set it.
		Level1.text = UserProfile.Instance.GeneralStats.Level.ToString();

		LeanTween.scale(Strip.gameObject, new Vector3(1.21f, 0, 1.21f), 0.2f).setOnComplete(() =>
		{
			Strip.gameObject.SetActive(false);
		});
		
		LeanTween.scale(CoinHolder, Vector3.zero, 0.2f).setOnComplete(() =>
		{
			HeadButtons.SetActive(true);
			CoinCam.gameObject.SetActive(false);

			BaseStatsControl stats = null;
			switch(GameModeManager.Instance.SelectedGameMode)
			{
			case GameMode.GameModeX01:
				X01StatsControl.gameObject.SetActive(true);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(false);
				stats = X01StatsControl;
				break;
			case GameMode.GameModeClock:
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(true);
				CricketStatsControl.gameObject.SetActive(false);
				stats = ClockStatsControl;
				LeanTween.move(ClockStatsControl.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
				break;
			case GameMode.GameModeCricket:
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(true);
				stats = CricketStatsControl;
				LeanTween.move(CricketStatsControl.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
				break;
			}
			
			// The first two entries are treated as the two players' match stats.
			List<BaseStats> allStats = GameModeManager.CurrentGameMode.GetMatchStats();
			
			stats.SetupStats(allStats[0], allStats[1], -1, -1);
			
			// Applies to every mode; for Clock and Cricket it repeats the move already started
			// above with the same target.
			LeanTween.move(stats.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
			{
				LeanTween.delayedCall(0.2f, () =>
				{
					Everyplay.StopRecording();
					NoThumbnail.SetActive(true);
					Thumbnail.gameObject.SetActive(false);
					StartCoroutine(WaitForThumbnail());
				});
			});			
			
			UserProfile.Instance.SyncProfile();
			
			// Only the realtime master client closes the live game, and its handler chains
			// IncreaseScore for ranked wins. Every other case falls to the direct IncreaseScore
			// check below.
			if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Realtime && PhotonNetwork.isMasterClient)
			{
				MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("GameResults/Updating"));
				StartCoroutine(NetworkEngine.Instance.CloseLiveGame(CloseLiveGameReponseHandler));
			}
			else if(!UserProfile.Instance.Offline && GameModeManager.Instance.IsRanked && GameManager.Instance.PlayerWon && GameModeManager.Instance.SelectedOpponentType != OpponentType.AI)
			{
				MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("GameResults/Updating"));
                StartCoroutine(NetworkEngine.Instance.IncreaseScore(GameModeManager.Instance.SelectedOpponent.PlayerToken, GameModeManager.Instance.Prize, IncreaseScoreResponseHandler));
			}
		});
		
		LeanTween.move(Options.GetComponent<RectTransform>(), OptionsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
		
		StatsTitle.SetActive(true);

		//show how many coins they put in
		if (GameModeManager.Instance.Prize > 0 && !GameManager.Instance.PlayerWon) 
		{
			LeanTween.delayedCall(gameObject, 1f, () => 
			{
				HalfLossMessage.anchoredPosition = new Vector2(HalfLossMessage.anchoredPosition.x, HalfLossMessage.anchoredPosition.y - 20);
				HalfLossMessage.gameObject.SetActive(true);
				LeanTween.move(HalfLossMessage, new Vector2(HalfLossMessage.anchoredPosition.x, HalfLossMessage.anchoredPosition.y + 20), 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(()=>
			    {
					LeanTween.scale(HalfLossMessage, Vector3.zero, 0.5f).setDelay(5).setEase(LeanTweenType.easeInBounce).setOnComplete(()=>
					{
						HalfLossMessage.gameObject.SetActive(false);
					});
				});
			});   
		}
	}

	/// <summary>
	/// The prize branch counts the coins down and then opens the unlock popup or the level-up
	/// check. The branch with no prize skips the count, never calls CheckForLevelUp and goes to the
	/// unlock popup or RevealScreen directly.
	/// </summary>
	void Results()
	{
		//open score -> coins -> stats; else stats
		#region winnings
		if (GameModeManager.Instance.Prize > 0)
		{
			CoinHolder.gameObject.SetActive(true);
			CoinCam.gameObject.SetActive(true);
			
			YouWin.gameObject.SetActive(false);

			LeanTween.scale(Strip.gameObject, new Vector3(1.21f, 1.21f, 1.21f), 0.3f).setEase(LeanTweenType.easeOutBounce);
			LeanTween.scale(CoinHolder.gameObject, new Vector3(1, 1, 1), 0.3f).setEase(LeanTweenType.easeOutBounce);
			LeanTween.move(ScoreTxt.GetComponent<RectTransform>(), scorePos, 0.4f).setDelay(0.2f).setEase(LeanTweenType.easeOutBounce);
			
			LeanTween.move(Player1Hold.GetComponent<RectTransform>(), Player1HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.move(Player2Hold.GetComponent<RectTransform>(), Player2HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
			
			LeanTween.move(HeaderBar.GetComponent<RectTransform>(), new Vector2(0,0), 0.4f).setEase(LeanTweenType.easeOutQuad);
			
			LeanTween.rotateAround(Flare.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
			
			// The coin image fades out over 2 seconds while the counter below runs over the same
			// time.
			LeanTween.value(gameObject, Color.white, new Color(1,1,1,0), 2.0f).setDelay(winnerDelay).setOnUpdate((Color val) =>
			{
				Coins.color = val;
			});
			
			CoinText.text = GameModeManager.Instance.Prize.ToString();
			AudioController.Play("Coins_Pouring_1");
			
			// Counts the shown prize down to zero with rounded values, so a prize of 50 ticks from
			// 50 to 0 over 2 seconds. Completion stops the particles and the pouring sound, and
			// after half a second leads on to the next step.
			LeanTween.value(gameObject, GameModeManager.Instance.Prize, 0, 2.0f).setDelay(winnerDelay).setOnComplete(() =>
			{
				var emission = CoinParticles.emission;
				emission.enabled = false;
				AudioController.Stop("Coins_Pouring_1");

				LeanTween.delayedCall(0.5f, () => 
				{
					// An AI opponent who has just gained their first loss opens the unlock popup
					// instead of the level-up check.
					if(GameModeManager.Instance.SelectedOpponentType == OpponentType.AI && _firstTimeLoss)
					{
						MenuManager.Instance.ShowPopup(UnlockPopup, true, true);
						UnlockPopUpManager unlocker = ((UnlockPopUpManager)MenuManager.Instance.GetCurrentPopup());
						unlocker.UnlockType = UnlockTypeEnum.ShopItemOpponentFlight;
					}
					else
					{
						CheckForLevelUp();
					}

				});
			    
			}).setOnUpdate((float val) =>
			{
				CoinText.text = Mathf.Round(val).ToString();
			});
			
			
            if (GameManager.Instance.HasPlayerLeft)
            {
                PlayerLeftGame();
            }
			
			// Restarts the flash cycle from the first button of whichever list ButtonFlash uses.
			arrayIndex = 0;
			
			if(GameManager.Instance.PlayerWon)
			{
				Winner1.SetActive(true);
				playerFrame1.color = Color.yellow;
				CoinParticles.transform.localEulerAngles = new Vector3(226, 90, 0);
				WinFlare1.gameObject.SetActive(true);
				LeanTween.rotateAroundLocal(WinFlare1.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
				CongratsText.text = ScriptLocalization.Get("GameResults/GameResults_Congrats");
				
				// The winner's coins are credited locally, then the profile balance is refreshed.
				DBManager.IncreaseFunds("coins", GameModeManager.Instance.Prize);
				UserProfile.Instance.ChangeBalance();

				XP1.color = Utils.ConvertColor(255, 208, 00, 0);
				// Options child 0 holds the winner's options; in this branch the loser gets child
				// 1.
				Options.transform.GetChild(0).gameObject.SetActive(true);
				Options.transform.GetChild(1).gameObject.SetActive(false);
				
				ButtonFlash(true);
			}
			else
			{
				Winner2.SetActive(true);
				playerFrame2.color = Color.yellow;
				CoinParticles.transform.localEulerAngles = new Vector3(316, 90, 0);
				WinFlare2.gameObject.SetActive(true);
				LeanTween.rotateAroundLocal(WinFlare2.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
				CongratsText.color = Color.white;
				CongratsText.text = ScriptLocalization.Get("GameResults/GameResults_Lose");

				XP1.color  = Utils.ConvertColor(16, 124, 234, 0);
				Options.transform.GetChild(0).gameObject.SetActive(false);
				Options.transform.GetChild(1).gameObject.SetActive(true);
				ButtonFlash(false);
				looseFlare.gameObject.SetActive(true);
				LeanTween.rotateAroundLocal(looseFlare, Vector3.forward, 360, 4).setLoopClamp();
			}
			
			if(GameModeManager.Instance.IsRanked)
			{
				// Uses the same XP calculation as Start, only for display. After a 2 second delay
				// the label fades from opaque to clear while rising 60 units.
				var XP = AwardsManager.Instance.CalculateXPToPlayer(GameManager.Instance.PlayerWon);
				if(XP > 0)
				{
					XP1.text = ScriptLocalization.Get("General/FansIncrease").Replace("{0}", XP.ToString());
					Vector2 startPos = XP1.transform.GetComponent<RectTransform>().anchoredPosition;
					LeanTween.value(gameObject, new Color(XP1.color.r,XP1.color.g,XP1.color.b, 1), new Color(XP1.color.r,XP1.color.g,XP1.color.b, 0), 2.0f).setDelay(2).setOnUpdate((Color val) =>
          			{
						XP1.color = val;
					});
					
					LeanTween.move(XP1.GetComponent<RectTransform>(), new Vector2(startPos.x,startPos.y + 60), 2.0f).setDelay(2).setEase(LeanTweenType.easeOutQuad);
				}
			}

			CongratsText.gameObject.SetActive(true);

		#endregion
		}
		else
		{
			//no coins
			//open  score stats else winner popup
				YouWin.gameObject.SetActive(false);
				
				LeanTween.scale(Strip.gameObject, new Vector3(1.21f, 1.21f, 1.21f), 0.3f).setEase(LeanTweenType.easeOutBounce);
				LeanTween.scale(CoinHolder.gameObject, new Vector3(1, 1, 1), 0.3f).setEase(LeanTweenType.easeOutBounce);
				LeanTween.move(ScoreTxt.GetComponent<RectTransform>(), scorePos, 0.4f).setDelay(0.2f).setEase(LeanTweenType.easeOutBounce);

				LeanTween.move(Player1Hold.GetComponent<RectTransform>(), Player1HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
				LeanTween.move(Player2Hold.GetComponent<RectTransform>(), Player2HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
				
				LeanTween.move(HeaderBar.GetComponent<RectTransform>(), new Vector2(0,0), 0.4f).setEase(LeanTweenType.easeOutQuad);
				
				LeanTween.rotateAround(Flare.rectTransform, Vector3.forward, 360, 4).setLoopClamp();

				if(GameManager.Instance.PlayerWon)
				{
					Winner1.SetActive(true);
					playerFrame1.color = Color.yellow;
					CoinParticles.transform.localEulerAngles = new Vector3(226, 90, 0);
					WinFlare1.gameObject.SetActive(true);
					LeanTween.rotateAroundLocal(WinFlare1.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
					CongratsText.text = ScriptLocalization.Get("GameResults/GameResults_Congrats");
					
					DBManager.IncreaseFunds("coins", GameModeManager.Instance.Prize);
					UserProfile.Instance.ChangeBalance();
					
					XP1.color = Utils.ConvertColor(255, 208, 00, 0);
					Options.transform.GetChild(0).gameObject.SetActive(true);
					Options.transform.GetChild(1).gameObject.SetActive(false);
					
					ButtonFlash(true);

					if(ReplayOn)
					{
						// Random.Range with integers excludes its upper bound, so with 3 flares
						// this picks index 0 or 1 and never the last one.
						RectTransform winnerFlare = WinnerFlares[UnityEngine.Random.Range(0,WinnerFlares.Length-1)]; 
						winnerFlare.gameObject.SetActive(true);
						LeanTween.rotateAroundLocal(winnerFlare, Vector3.forward, 360, 4).setLoopClamp();
					}
					else
					{
						RectTransform winnerFlare = WinnerFlares[1]; 
						winnerFlare.gameObject.SetActive(true);
						LeanTween.rotateAroundLocal(winnerFlare, Vector3.forward, 360, 4).setLoopClamp();
					}
				}
				else
				{
					Winner2.SetActive(true);
					playerFrame2.color = Color.yellow;
					CoinParticles.transform.localEulerAngles = new Vector3(316, 90, 0);
					WinFlare2.gameObject.SetActive(true);
					LeanTween.rotateAroundLocal(WinFlare2.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
					CongratsText.color = Color.white;
					CongratsText.text = ScriptLocalization.Get("GameResults/GameResults_Lose");
					
					XP1.color  = Utils.ConvertColor(16, 124, 234, 0);
					Options.transform.GetChild(0).gameObject.SetActive(false);
					// The loser gets Options child 2 in this branch, not child 1 as in the prize
					// branch.
					Options.transform.GetChild(2).gameObject.SetActive(true);
					ButtonFlash(false);
				}

				CongratsText.gameObject.SetActive(true);

				//if this is a first game user has lost to AI
				if(GameModeManager.Instance.SelectedOpponentType == OpponentType.AI && GameModeManager.Instance.SelectedOpponent.GeneralStats.Losses == 1)
				{
					MenuManager.Instance.ShowPopup(UnlockPopup, true, true);
					UnlockPopUpManager unlocker = ((UnlockPopUpManager)MenuManager.Instance.GetCurrentPopup());
					unlocker.UnlockType = UnlockTypeEnum.ShopItemOpponentFlight;
				}
				else
				{
					RevealScreen();
				}
		}
	}
	
	/// <summary>
	/// Endless loop: each button pulses its alpha twice, and on completion arrayIndex advances with
	/// wrap-around before the method calls itself again. With 3 loser buttons the order runs 0, 1,
	/// 2, 0 and so on.
	/// </summary>
	void ButtonFlash(bool winList)
	{
		if(!winList)
		{
			LeanTween.alpha(LoserButtons[arrayIndex], 0.4f, 0.5f).setLoopPingPong().setLoopCount(2).setOnComplete(() =>
			{
				if(arrayIndex != LoserButtons.Length - 1)
				{
					arrayIndex++;
				}
				else
				{
					arrayIndex = 0;
				}			
				ButtonFlash(winList);
			});
		}
		else if(winList)
		{
			if(ReplayOn)
			{
				// The icon list may be shorter than the button list, so an icon pulses only when
				// arrayIndex is within its bounds.
				if(arrayIndex <= WinnerButtonIcons.Length - 1)
				{
					LeanTween.scale(WinnerButtonIcons[arrayIndex], new Vector2(1.2f,1.2f), 0.5f).setLoopPingPong().setLoopCount(2);
				}

				LeanTween.alpha(WinnerButtons[arrayIndex], 0.4f, 0.5f).setLoopPingPong().setLoopCount(2).setOnComplete(() =>
				                                                                                                          {
					if(arrayIndex != WinnerButtons.Length - 1)
					{
						arrayIndex++;
					}
					else
					{
						arrayIndex = 0;
					}						
					ButtonFlash(winList);
				});

				// Each pass of the replay loop also activates a random flare other than the last
				// one.
				RectTransform winnerFlare = WinnerFlares[UnityEngine.Random.Range(0,WinnerFlares.Length-1)]; 
				winnerFlare.gameObject.SetActive(true);
				LeanTween.rotateAroundLocal(winnerFlare, Vector3.forward, 360, 4).setLoopClamp();
			}
			else
			{
				// Without a replay, icon 1 and flare 1 are used on every pass.
				LeanTween.scale(WinnerButtonIcons[1], new Vector2(1.2f,1.2f), 0.5f).setLoopPingPong().setLoopCount(2);

				LeanTween.alpha(WinnerButtonsNoReplay[arrayIndex], 0.4f, 0.5f).setLoopPingPong().setLoopCount(2).setOnComplete(() =>
				                                                                                                                {
					if(arrayIndex != WinnerButtonsNoReplay.Length - 1)
					{
						arrayIndex++;
					}
					else
					{
						arrayIndex = 0;
					}						
					ButtonFlash(winList);
				});

				RectTransform winnerFlare = WinnerFlares[1]; 
				winnerFlare.gameObject.SetActive(true);
				LeanTween.rotateAroundLocal(winnerFlare, Vector3.forward, 360, 4).setLoopClamp();
			}
		}
	}
	
	/// <summary>
	/// Shows the loading screen with the current _refresh value, then tears down the game mode and
	/// disconnects from multiplayer.
	/// </summary>
	void ShutdownGame()
	{
		MenuManager.Instance.ShowGameLoading(false, _refresh);
		
		GameModeManager.CurrentGameMode.TearDown();
		MultiplayerConnector.Instance.Disconnect();
	}
	
	/// <summary>
	/// A transport error or a nonzero error code re-sends the close request straight away, with no
	/// delay or retry limit. On success a ranked win moves on to IncreaseScore; otherwise the
	/// loading indicator is hidden.
	/// </summary>
	void CloseLiveGameReponseHandler(Response response)
	{
		var retry = false;
		if(response.Error)
		{
			retry = true;
		}
		else
		{
			var emptyResponse = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);
			
            switch (emptyResponse.error.code)
            {
                case 0:
				    if(GameModeManager.Instance.IsRanked && GameManager.Instance.PlayerWon)
                    {
						MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("GameResults/Updating"));
						StartCoroutine(NetworkEngine.Instance.IncreaseScore(GameModeManager.Instance.SelectedOpponent.PlayerToken, GameModeManager.Instance.Prize, IncreaseScoreResponseHandler));
                        
                    }
                    else
                    {
                        MenuManager.Instance.HideDataLoading();
                    }
                    break;
                default:
                    retry = true;
                    break;
            }
        }
		
        if(retry)
        {
			MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("GameResults/Updating"));
			StartCoroutine(NetworkEngine.Instance.CloseLiveGame(CloseLiveGameReponseHandler));
		}
	}
	
    /// <summary>
    /// Hides the loading indicator first, and shows it again only on a retry. A failure re-sends
    /// the same IncreaseScore request with no limit. On success, a rank_change of 1 opens the
    /// table-position popup with the user and opponent entries, and any other value shows nothing.
    /// </summary>
    void IncreaseScoreResponseHandler(Response response)
    {
        var retry = false;
		MenuManager.Instance.HideDataLoading();
		if(response.Error)
		{
			retry = true;
		}
		else
		{
			var userResponse = JsonConvert.DeserializeObject<IncreaseScoreResponse>(response.Body);
			
            switch (userResponse.error.code)
            {
                case 0:
                    if(userResponse.response.rank_change == 1)
                    {
						AudioController.Play("woosh");
						
						MenuManager.Instance.ShowPopup(TablePositionPrefab, true, true);
						TablePositionManager position = MenuManager.Instance.GetCurrentPopup() as TablePositionManager;
						position.GoUp(userResponse.response.user,userResponse.response.opponent);

                    }
                    break;
                default:
                    retry = true;
                    break;
            }
        }
        if(retry)
        {
			MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("GameResults/Updating"));
			StartCoroutine(NetworkEngine.Instance.IncreaseScore(GameModeManager.Instance.SelectedOpponent.PlayerToken, GameModeManager.Instance.Prize, IncreaseScoreResponseHandler));
        }
    }
	
	/// <summary>
	/// Takes each panel's current anchored position as its on-screen target, so it must run while
	/// the panels still sit at their layout positions. A second call would record the off-screen
	/// offsets instead.
	/// </summary>
	void ClearWinner()
	{
	CoinHolder.gameObject.SetActive(false);
	CoinCam.gameObject.SetActive(false);
	CoinHolder.transform.localScale = Vector3.zero;
		
	CongratsText.gameObject.SetActive(false);
	Fade.color = new Color(FadeColor.r,FadeColor.g,FadeColor.b, 0);
	Winner1.SetActive(false);
	Winner2.SetActive(false);
	playerFrame1.color = Color.white;
	playerFrame2.color = Color.white;
	WinFlare1.gameObject.SetActive(false);
	WinFlare2.gameObject.SetActive(false);
	HeadButtons.SetActive(false);
		
	YouWin.gameObject.SetActive(false);
	YouWin.transform.localScale = Vector3.zero;
		
	// The Y scale of zero hides the strip until Start and Results tween it back to 1.21.
	Strip.transform.localScale = new Vector3(1.21f, 0, 0);
		
	StatsTitle.SetActive(false);

	Player1HoldPos = Player1Hold.transform.GetComponent<RectTransform>().anchoredPosition;
	Player1Hold.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Player1HoldPos.x - 400,Player1HoldPos.y);
	
	Player2HoldPos = Player2Hold.transform.GetComponent<RectTransform>().anchoredPosition;
	Player2Hold.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Player2HoldPos.x + 400,Player2HoldPos.y);
	
		
	scorePos = ScoreTxt.transform.GetComponent<RectTransform>().anchoredPosition;
	ScoreTxt.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(scorePos.x, scorePos.y + 400);
		
	HeadPos = HeaderBar.transform.GetComponent<RectTransform>().anchoredPosition;
	HeaderBar.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(HeadPos.x, HeadPos.y + 200);
		
	X01StatsControl.gameObject.SetActive(false);
	CricketStatsControl.gameObject.SetActive(false);
	ClockStatsControl.gameObject.SetActive(false);
	StatsPos = X01StatsControl.transform.GetComponent<RectTransform>().anchoredPosition;
	// All three stats panels wait 900 units to the right of the shared StatsPos.
	X01StatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
	CricketStatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
	ClockStatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
		
	OptionsPos = Options.transform.GetComponent<RectTransform>().anchoredPosition;
		Options.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2( OptionsPos.x, OptionsPos.y - 1000);
	}
	
	void BalanceUpdated()
	{
		BalanceText.text = Utils.IntToFormattedString(UserProfile.Instance.GeneralStats.Balance, false);
	}

	/// <summary>
	/// Updates the per-mode stats and then mirrors the result onto both profiles. The winner gains
	/// the prize in Winnings, one win and one streak step, raising the best streak when it is
	/// passed, so a 4-match streak with a best of 4 becomes 5 and 5. The loser gains a loss and has
	/// the streak reset.
	/// </summary>
	void WinLossStats(bool won)
	{
		GameModeManager.CurrentGameMode.PlayerStatsIncrease(won);
		if(won)
		{
			UserProfile.Instance.GeneralStats.Winnings += GameModeManager.Instance.Prize;
			UserProfile.Instance.GeneralStats.Wins++;
			UserProfile.Instance.GeneralStats.CurrentStreak++;
			if(UserProfile.Instance.GeneralStats.CurrentStreak > UserProfile.Instance.GeneralStats.BestStreak)
			{
				UserProfile.Instance.GeneralStats.BestStreak = UserProfile.Instance.GeneralStats.CurrentStreak;
			}

			GameModeManager.Instance.SelectedOpponent.GeneralStats.Losses++;
			GameModeManager.Instance.SelectedOpponent.GeneralStats.CurrentStreak = 0;
		}
		else
		{
			UserProfile.Instance.GeneralStats.Losses++;
			UserProfile.Instance.GeneralStats.CurrentStreak = 0;

			GameModeManager.Instance.SelectedOpponent.GeneralStats.Winnings += GameModeManager.Instance.Prize;
			GameModeManager.Instance.SelectedOpponent.GeneralStats.Wins++;
			GameModeManager.Instance.SelectedOpponent.GeneralStats.CurrentStreak++;
			if(GameModeManager.Instance.SelectedOpponent.GeneralStats.CurrentStreak > GameModeManager.Instance.SelectedOpponent.GeneralStats.BestStreak)
			{
				GameModeManager.Instance.SelectedOpponent.GeneralStats.BestStreak = GameModeManager.Instance.SelectedOpponent.GeneralStats.CurrentStreak;
			}
		}
	}

	/// <summary>
	/// Runs on every friend-list change and shows the add button only while the opponent is not a
	/// friend.
	/// </summary>
	void friendsUpdated()
	{
		if(ChatManager.Instance.AlreadyFriends(GameModeManager.Instance.SelectedOpponent.PlayerToken)){
			FriendAdd.SetActive(false);
		}
		else{
			FriendAdd.SetActive(true);
		}
	}

	/// <summary>
	/// Polls for the Everyplay thumbnail up to 10 times at 0.3 second intervals, about 3 seconds in
	/// all. If the counter runs out, the placeholder stays visible.
	/// </summary>
	IEnumerator WaitForThumbnail()
	{	
		int time = 10;
		while(!EveryplayThumbnailManager.Instance.SpriteAvailable && time > 0)
		{
			time--;
			yield return new WaitForSeconds(0.3f);
		}
		
		if(time == 0) yield break;			
		
		NoThumbnail.SetActive(false);
		Thumbnail.gameObject.SetActive(true);
		Thumbnail.sprite = EveryplayThumbnailManager.Instance.ThumbSprite;
	}
	
	/// <summary>
	/// The body of the shortening response is used as the link in the Facebook post.
	/// </summary>
	void ShareResponseHandler(Response response) 
	{
		MenuManager.Instance.HideDataLoading();
		SocialShare.FBShareBrag(ScriptLocalization.Get("Sharing/Sharing_VictoryShareFBTitle"), ScriptLocalization.Get("Sharing/Sharing_VictoryShareFBDescription"), response.Body);
	}
}
