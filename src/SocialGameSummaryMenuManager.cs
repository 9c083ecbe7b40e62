/*
 * Runs the pre-match screen for a turn-based social game: it shows the local player against the
 * selected opponent, offers either accepting a pending game or creating a new one, and then plays
 * the coin-pot intro before handing over to game loading. PageActive and RefreshPage fill the
 * screen from the UserProfile, GameModeManager and SocialTurnManager singletons. The accept and
 * create buttons start NetworkEngine coroutines whose handlers, on error code 0, call
 * BeginStartSequence. That sequence charges the entry fee, then chains tween callbacks through
 * ClearStart, Intro, StartGame and FirstThrow, each step starting only when the previous tween
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class SocialGameSummaryMenuManager : BasicMenuManager
{
	[Header("Cash Share")] public RectTransform PlayerHolders;
	public GameObject Stats;
	public RectTransform ButtonHolders;
	public GameObject Content;
	public GameObject ContentMatchMake;
	public Text Cost;
	public Text CostAccept;

	[Header("Player 1")] public Text Name1;
	public Text Score1;
	public ImageLoader Profile1;
	public Text Rank1;
	public Text Level1;

	[Header("Player 2")] public Text Name2;
	public Text Score2;
	public ImageLoader Profile2;
	public Text Rank2;
	public Text Level2;
	
	[Header("Stats")] 
	public X01StatsControl X01StatsControl;
	public ClockStatsControl ClockStatsControl;
	public CricketStatsControl CricketStatsControl;

	[Header("General Matchmaking")] public Sprite[] LocationImages;
	public Text Pot;
	public Image potCoins;
	public GameObject CoinParticles;
	public Image Flare;
	public RectTransform CoinPot;
	public Image Location;
	public GameObject AcceptGameControl;
	public GameObject StartGameControl;
	public Text EntryFee;

	[Header("Player 1 Settings")] public Text MatchmakeName1;
	public Text MatchmakeRank1;
	public Text PlayerCoins1;
	public ImageLoader MatchmakePic1;
	public Image PlayerCoinPic1;
	public GameObject Pick1;
	public Text Throw1;
	public RectTransform PlayerHold1;
	/// <summary>
	/// Resting position of the first player panel, captured in ClearStart before the panel is
	/// pushed off-screen, and used by Intro as the tween target to slide it back.
	/// </summary>
	private Vector2 PlayerHold1Pos;

	[Header("Player 2 Settings")] public Text MatchmakeName2;
	public Text MatchmakeRank2;
	public Text PlayerCoins2;
	public ImageLoader MatchmakePic2;
	public Image PlayerCoinPic2;
	public GameObject Pick2;
	public Text Throw2;
	public RectTransform PlayerHold2;
	/// <summary>
	/// Same role as PlayerHold1Pos for the second player panel, which ClearStart pushes off to the
	/// right instead of the left.
	/// </summary>
	private Vector2 PlayerHold2Pos;

	[Header("Ranked Titles")] public GameObject UnrankedStart;
	public GameObject RankedStart;

	public GameObject UnrankedAccept;
	public GameObject RankedAccept;
	
	/// <summary>
	/// Fills the opponent half of the summary from GameModeManager.SelectedOpponent and shows
	/// exactly one stats panel for the selected mode; for a mode not listed in the switch, the
	/// panels keep whatever active state they already had.
	/// </summary>
	public void SetupOpponent()
	{
		var opp = GameModeManager.Instance.SelectedOpponent;
		
		Name2.text = opp.Username;
		Profile2.ImageURL = opp.SmallAvatar;
		Level2.text = opp.GeneralStats.Level.ToString();

		Rank2.text = AwardsManager.Instance.GetRankByLevel(opp.GeneralStats.Level);

		// Opp vs player stats
		Score1.text = opp.TotalScoreStats.PlayerWins.ToString();
		// Score1 shows the local player's wins and Score2 the opponent's, both read from the
		// opponent's head-to-head TotalScoreStats record.
		Score2.text = opp.TotalScoreStats.OpponentWins.ToString();
		
		// Get scores
		switch (GameModeManager.Instance.SelectedGameMode)
		{
			// Each case passes the local player's totals first and the opponent's second.
			case GameMode.GameModeX01:
				X01StatsControl.gameObject.SetActive(true);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(false);
				X01StatsControl.SetupStats(SingletonMonoBehaviour<UserProfile>.Instance.TotalX01Stats, opp.TotalX01Stats, -1, -1);
				break;
			
			case GameMode.GameModeClock:
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(true);
				CricketStatsControl.gameObject.SetActive(false);
				ClockStatsControl.SetupStats(SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats, opp.TotalClockStats, -1, -1);
				break;
			
			case GameMode.GameModeCricket:
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(true);
				CricketStatsControl.SetupStats(SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats, opp.TotalCricketStats, -1, -1);
				break;
		}
	}

	/// <summary>
	/// Replaces the "{0}" placeholder in the current main translation with a localized game-type
	/// title; it returns early when there is no translation to edit.
	/// </summary>
	public void GameType_OnModifyLocalization()
	{
		if (string.IsNullOrEmpty(I2.Loc.Localize.MainTranslation))
			return;

		var sTitle = string.Empty;

		switch (GameModeManager.Instance.SelectedGameMode)
		{
			case GameMode.GameModeX01:
				// Only a start score of exactly 301 gets the 301 title; every other X01 start
				// score falls through to the 501 title.
				if (((GameModeX01) GameModeManager.CurrentGameMode).StartScore == 301)
				{
					sTitle = I2.Loc.ScriptLocalization.Get("General/GameType_301");
				}
				else
				{
					sTitle = I2.Loc.ScriptLocalization.Get("General/GameType_501");
				}
				break;

			case GameMode.GameModeCricket:
				sTitle = I2.Loc.ScriptLocalization.Get("General/GameType_Cricket");
				break;

			case GameMode.GameModeClock:
				sTitle = I2.Loc.ScriptLocalization.Get("General/GameType_AtC");
				break;
		}

		// If the selected mode matches no case, sTitle stays empty and the placeholder is replaced
		// with nothing.
		I2.Loc.Localize.MainTranslation = I2.Loc.Localize.MainTranslation.Replace("{0}", sTitle);
	}
	
	/// <summary>
	/// Called when the slide-in tween finishes (see TransitionIn), so the page is filled only after
	/// it is on screen.
	/// </summary>
	public override void PageActive()
	{
		base.PageActive();
		Content.SetActive(true);
		ContentMatchMake.SetActive(false);
		
		Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		Profile1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
		Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();

		Rank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

		// Store data
		EntryFee.text = Utils.IntToFormattedString(GameModeManager.Instance.Prize/2);

		// Runs after the local player's fields are set; the entry fee shown is half the Prize,
		// which the location screen set to twice the item price, giving back the price itself.
		SetupOpponent();

		// A pending social game token means the player was invited, so the accept controls replace
		// the start controls; both paths show the same rematch price.
		if (SocialTurnManager.Instance.HasGame)
		{
			// Accept game
			AcceptGameControl.SetActive(true);
			StartGameControl.SetActive(false);
			CostAccept.text = Utils.IntToFormattedString(DartsDBManager.GetVirtualPriceById(GameModeManager.Instance.IAPNameForRematch));

			if (GameModeManager.Instance.IsRanked)
			{
				UnrankedAccept.SetActive(false);
				RankedAccept.SetActive(true);
			}
			else
			{
				UnrankedAccept.SetActive(true);
				RankedAccept.SetActive(false);
			}


		}
		else
		{
			// Start game
			AcceptGameControl.SetActive(false);
			StartGameControl.SetActive(true);
			Cost.text = Utils.IntToFormattedString(DartsDBManager.GetVirtualPriceById(GameModeManager.Instance.IAPNameForRematch));

			if (GameModeManager.Instance.IsRanked)
			{
				UnrankedStart.SetActive(false);
				RankedStart.SetActive(true);
			}
			else
			{
				UnrankedStart.SetActive(true);
				RankedStart.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Repeats the PageActive setup unless the refresh came from a notification, in which case
	/// nothing on the page is touched.
	/// </summary>
	public override void RefreshPage(bool fromNotification)
	{
		if (!fromNotification)
		{
			Content.SetActive(true);
			ContentMatchMake.SetActive(false);
			
			Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
			Profile1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
			Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();

			Rank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

			// Store data
			EntryFee.text = Utils.IntToFormattedString(GameModeManager.Instance.Prize/2);

			SetupOpponent();

			if (SocialTurnManager.Instance.HasGame)
			{
				// Accept game
				AcceptGameControl.SetActive(true);
				StartGameControl.SetActive(false);
				CostAccept.text = Utils.IntToFormattedString(DartsDBManager.GetVirtualPriceById(GameModeManager.Instance.IAPNameForRematch));

				if (GameModeManager.Instance.IsRanked)
				{
					UnrankedAccept.SetActive(false);
					RankedAccept.SetActive(true);
				}
				else
				{
					UnrankedAccept.SetActive(true);
					RankedAccept.SetActive(false);
				}


			}
			else
			{
				// Start game
				AcceptGameControl.SetActive(false);
				StartGameControl.SetActive(true);
				Cost.text = Utils.IntToFormattedString(DartsDBManager.GetVirtualPriceById(GameModeManager.Instance.IAPNameForRematch));

				if (GameModeManager.Instance.IsRanked)
				{
					UnrankedStart.SetActive(false);
					RankedStart.SetActive(true);
				}
				else
				{
					UnrankedStart.SetActive(true);
					RankedStart.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Slides the page up from one page-height below its current position back to where it was.
	/// </summary>
	public override void TransitionIn(bool forward)
	{
		// The current Y is saved before the page is moved off-screen, so it can serve as the tween
		// target.
		var oldY = PageContent.anchoredPosition.y;
		PageContent.anchoredPosition = new Vector2(0, -PageContent.rect.height);
		
		
		LeanTween.move(PageContent, new Vector2(0, oldY), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageActive);
	}

	public override void TransitionOut(bool forward)
	{
		// Moves the page down by its own height and calls PageInactive once the tween completes.
		LeanTween.move(PageContent, new Vector2(0, -PageContent.rect.height), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
	}

	/// <summary>
	/// Checks affordability before contacting the server; the coins are only taken later, in
	/// BeginStartSequence, after the server accepts.
	/// </summary>
	public void AcceptGame_OnClick()
	{
		if (DartsDBManager.CanAffordPurchaseById(GameModeManager.Instance.IAPNameForRematch))
		{
			// Accepting a received game is marked as not a rematch before the request starts.
			GameModeManager.Instance.IsRematch = false;
		
			SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialSummary/SocialSummary_AcceptingGame"));
			StartCoroutine(NetworkEngine.Instance.AcceptSocialGame(SocialTurnManager.Instance.Token, AcceptSocialGameResponseHandler));
		}
		else
		{
			// Offers a purchase popup; choosing the confirm option runs BuyMore, which closes this
			// popup and opens the coins overlay.
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/InsufficientFundsHeader"),
				I2.Loc.ScriptLocalization.Get("General/BuyMore"), I2.Loc.ScriptLocalization.Get("General/No"), null,
				I2.Loc.ScriptLocalization.Get("General/InsufficientFunds_Match"), I2.Loc.ScriptLocalization.Get("General/Yes"), BuyMore);
		}
	}

	/// <summary>
	/// Sends a decline for the pending game token; on success the handler clears the local game and
	/// goes back a page.
	/// </summary>
	public void DeclineGame_OnClick()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialSummary/SocialSummary_DecliningGame"));
		StartCoroutine(NetworkEngine.Instance.DeclineSocialGame(SocialTurnManager.Instance.Token, DeclineSocialGameResponseHandler));
	}

	/// <summary>
	/// The back button is hidden before the create request, so the player cannot leave while the
	/// request is in progress.
	/// </summary>
	public void StartGame_SetUp()
	{
		// Cant exit!
		_header.BackButton.gameObject.SetActive(false);
		
		SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialSummary/SocialSummary_CreatingGame"));
		StartCoroutine(NetworkEngine.Instance.CreateSocialGame(CreateSocialGameResponseHandler));
	}

	void BuyMore()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
		SingletonMonoBehaviour<MenuManager>.Instance.ShowCoinsOverlay();
	}

	/// <summary>
	/// Network failures and server error codes other than 0 both end in the same error popup; only
	/// code 0 moves on to the start sequence.
	/// </summary>
	void AcceptSocialGameResponseHandler(Response response)
	{
		var showError = false;
		var message = string.Empty;
		var error = string.Empty;

		// Hide the data loading graphic.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

		if (response.Error)
		{
			// There was an error in the network request.
			showError = true;
			message = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
			error = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			// Deserialize the response body.
			var emptyResponse = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);
				
			// Check if there was an error.
			switch (emptyResponse.error.code)
			{
				case 0:
					// No error.
					BeginStartSequence();
					break;

				default:
					// Error.
					showError = true;
					message = emptyResponse.error.message;
					error = emptyResponse.error.code.ToString();
					break;
			}
		}

		// Display an error message if necessary.
		if (showError)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), 
				string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), error), 
				I2.Loc.ScriptLocalization.Get("General/OK"), null, 
				message, string.Empty, null);
		}
	}

	void DeclineSocialGameResponseHandler(Response response)
	{
		var showError = false;
		var message = string.Empty;
		var error = string.Empty;

		// Hide the data loading graphic.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

		if (response.Error)
		{
			// There was an error in the network request.
			showError = true;
			message = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
			error = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			// Deserialize the response body.
			var emptyResponse = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);
				
			// Check if there was an error.
			switch (emptyResponse.error.code)
			{
				case 0:
					// The stored game is cleared before navigating back, so a later visit to this
					// page takes the start branch instead of the accept branch.
					SocialTurnManager.Instance.ClearGame();
					// No error.
					SingletonMonoBehaviour<MenuManager>.Instance.GoBack();
					break;

				default:
					// Error.
					showError = true;
					message = emptyResponse.error.message;
					error = emptyResponse.error.code.ToString();
					break;
			}
		}

		// Display an error message if necessary.
		if (showError)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), 
				string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), error), 
				I2.Loc.ScriptLocalization.Get("General/OK"), null, 
				message, string.Empty, null);
		}
	}

	void CreateSocialGameResponseHandler(Response response)
	{
		var showError = false;
		var message = string.Empty;
		var error = string.Empty;

		// Hide the data loading graphic.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
		
		if (response.Error)
		{
			// There was an error in the network request.
			showError = true;
			message = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
			error = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			// Deserialize the response body.
			var createSocialGameResponse = JsonConvert.DeserializeObject<CreateSocialGameResponse>(response.Body);
				
			// Check if there was an error.
			switch (createSocialGameResponse.error.code)
			{
				// The new game token is stored in SocialTurnManager before the start sequence
				// begins.
				case 0:
					// No error.
					SocialTurnManager.Instance.NewGame(createSocialGameResponse.response.game_token, 0);
					
					// Go to game
					BeginStartSequence();
					break;
					
				default:
					// Error.
					showError = true;
					message = createSocialGameResponse.error.message;
					error = createSocialGameResponse.error.code.ToString();
					break;
			}
		}
		
		// Display an error message if necessary.
		if (showError)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), 
				string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), error), 
				I2.Loc.ScriptLocalization.Get("General/OK"), null, 
				message, string.Empty, null);
		}
	}

	/// <summary>
	/// The intro plays only when the virtual purchase verifies; if it does not, this method does
	/// nothing further.
	/// </summary>
	void BeginStartSequence()
	{
		// Take amount from player
		if (DartsDBManager.VerifyVirtualPurchaseById(GameModeManager.Instance.IAPNameForRematch))
		{
			// LocationImages is indexed by the integer value of the selected environment, so the
			// sprite order must match that enumeration.
			Location.sprite = LocationImages[(int)EnvironmentManager.Instance.SelectedEnvironment];

			// Legs and sets are fixed at one for social games, both in GameModeManager and in the
			// award settings.
			SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
			GameModeManager.Instance.LegsRequired = 1;
			GameModeManager.Instance.SetsRequired = 1;
			
			// Settings
			AwardsManager.Instance.ChosenSets = 1;
			AwardsManager.Instance.ChosenLegs = 1;


			// The summary panels slide apart, players up 400 units and buttons down 400, and the
			// matchmaking view is built only when the button tween completes.
			var v1 = PlayerHolders.anchoredPosition;
			var v2 = ButtonHolders.anchoredPosition;
			
			LeanTween.move(PlayerHolders, new Vector2(v1.x, v1.y+400), .3f).setEase(LeanTweenType.easeInOutQuad);
			Stats.SetActive(false);

			LeanTween.move(ButtonHolders, new Vector2(v2.x, v2.y-400), .3f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
			{
				Content.SetActive(false);

				// ClearStart must run before Intro, because it records the panel positions that
				// Intro tweens back to.
				ClearStart();
				
				Intro();
			});
		}
	}

	/// <summary>
	/// Fills the matchmaking profiles with full-size avatars and bounces the pot and both panels
	/// into place; StartGame runs only after the second panel arrives.
	/// </summary>
	void Intro()
	{
		// Profiles
		AudioController.StopMusic(3f);

		MatchmakeName1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		MatchmakePic1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL;
		MatchmakeRank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);
		
		OpponentProfile cur = GameModeManager.Instance.SelectedOpponent;
		MatchmakeName2.text = cur.Username;
		MatchmakePic2.ImageURL = cur.Avatar;
		MatchmakeRank2.text = AwardsManager.Instance.GetRankByLevel(cur.GeneralStats.Level);
			
		// ClearStart set the pot's scale to zero, so this scales it up from nothing.
		LeanTween.scale(CoinPot, Vector3.one, .5f).setEase(LeanTweenType.easeOutBounce);

		LeanTween.move(PlayerHold1, PlayerHold1Pos, .5f).setEase(LeanTweenType.easeOutBounce);

		LeanTween.move(PlayerHold2, PlayerHold2Pos, .5f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() =>
		{
			StartGame();
			AudioController.Play("soft2");
		});
	}
	
	/// <summary>
	/// Animates both stakes pouring into the pot over two seconds, then reveals who throws first.
	/// </summary>
	void StartGame()
	{
		float fDuration = 2f;
		// Prize is the combined pot; each player's stake is amount/2 using integer division, so a
		// Prize of 501 shows 250 per player.
		int amount = GameModeManager.Instance.Prize;
		GameModeManager.Instance.IsRanked = false;
		
		PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt(amount/2));
		PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt(amount/2));
			
		CoinParticles.SetActive(true);
		AudioController.Play("Coins_Pouring_1");

		// Counts each player's stake down to 0 after a 0.4 s delay, while the pot shows amount
		// minus twice the current value; with Prize 500 and val 100 the pot reads 300, and at val
		// 0 it reads 500.
		LeanTween.value(gameObject, amount / 2, 0, fDuration).setDelay(.4f).setOnUpdate((float val) =>
		{
			PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt(val));
			PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt(val));
			Pot.text = Mathf.Round(amount - (val * 2)).ToString();
		}).setOnComplete(() =>
		{
			// Children 0 and 1 of CoinParticles must carry ParticleSystem components; their
			// emission is switched off when the count finishes, and child 2 is then enabled.
			var emission1 = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
			emission1.enabled = false;
			var emission2 = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
			emission2.enabled = false;
			
			CoinParticles.transform.GetChild(2).gameObject.SetActive(true);
			
			AudioController.Stop("Coins_Pouring_1", 0.6f);
			AudioController.Play("synth2");
			
			Flare.color = Color.white;
			// The flare spins a full turn every four seconds and loops until something else stops
			// it.
			LeanTween.rotateAroundLocal(Flare.rectTransform, Vector3.forward, 360, 4).setLoopClamp();
			
			PlayerCoins1.text = string.Empty;
			PlayerCoins2.text = string.Empty;
			
			FirstThrow();
		});

		// Fades both stake coin images from opaque to transparent over the full duration.
		LeanTween.value(gameObject, Color.white, new Color(1, 1, 1, 0), fDuration).setOnUpdate((Color val) =>
		{
			PlayerCoinPic2.color = val;
			PlayerCoinPic1.color = val;
			// Both colours have RGB channels of 1, so this difference always has zero RGB; the
			// alpha channel runs from -1 to 0.
			potCoins.color = new Color(1, 1, 1, 0) - val;
		});
		
		// Starting halfway through, this second tween also writes potCoins, fading it from
		// transparent to white over the last second.
		LeanTween.value(gameObject, new Color(1, 1, 1, 0), Color.white, fDuration/2).setDelay(fDuration/2).setOnUpdate((Color val) =>
		{
			potCoins.color = val;
		});
	}
	
	/// <summary>
	/// Marks the starting player, 0 being the local player, and moves the particle child 3 to that
	/// player's side: x -1.6 for the local player, 1.6 for the opponent.
	/// </summary>
	void FirstThrow()
	{
		if (SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer == 0)
		{
			Pick1.SetActive(true);
			Pick2.SetActive(false);
			Throw1.gameObject.SetActive(true);
			Throw1.text = I2.Loc.ScriptLocalization.Get("General/YouThrowFirst");
			
			CoinParticles.transform.GetChild(3).localPosition = new Vector3(-1.6f, -.6f, -4.3f);
			CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
		}
		else
		{
			Pick2.SetActive(true);
			Pick1.SetActive(false);
			Throw2.gameObject.SetActive(true);
			
			var sTemp = I2.Loc.ScriptLocalization.Get("General/OppThrowFirst");
			
			// The opponent's message fills "{0}" with the name already shown on the summary page.
			Throw2.text = sTemp.Replace("{0}", Name2.text);
			
			CoinParticles.transform.GetChild(3).localPosition = new Vector3(1.6f, -.6f, -4.3f);
			CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
		}
		
		AudioController.Play("jingle2");

		// After 1.5 s the particles are hidden and game loading begins, which ends this page's
		// sequence.
		LeanTween.delayedCall(1.5f, () =>
		{
			CoinParticles.SetActive(false);
			
			SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading(true);
		});
	}
	
	/// <summary>
	/// Resets the matchmaking view to its start state and flags the menu as in-game.
	/// </summary>
	void ClearStart()
	{
		CoinParticles.SetActive(false);
		Flare.color = new Color(1, 1, 1, 0);
		
		PlayerCoins1.text = string.Empty;
		PlayerCoins2.text = string.Empty;
		
		Pot.text = string.Empty;

		Pick1.SetActive(false);
		Pick2.SetActive(false);
		
		Throw1.gameObject.SetActive(false);
		Throw2.gameObject.SetActive(false);
		
		SingletonMonoBehaviour<MenuManager>.Instance.InGame = true;
		
		ContentMatchMake.SetActive(true);

		// Positions are captured while the panels sit at their layout positions; each panel is
		// then pushed 400 units outward, left for player 1 and right for player 2.
		PlayerHold1Pos = PlayerHold1.anchoredPosition;
		PlayerHold2Pos = PlayerHold2.anchoredPosition;
		
		PlayerHold1.anchoredPosition = new Vector2(PlayerHold1Pos.x-400, PlayerHold1Pos.y);
		PlayerHold2.anchoredPosition = new Vector2(PlayerHold2Pos.x+400, PlayerHold2Pos.y);
		
		CoinPot.transform.localScale = Vector3.zero;
	}
}
