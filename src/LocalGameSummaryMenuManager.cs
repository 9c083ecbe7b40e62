/*
 * Runs the pre-match summary page for a game against an AI opponent, and the animated intro that
 * follows it. On each full refresh it fills in the local player's card and resets the coin
 * effects. It also schedules the opponent hint bubble, and SetupAIOpponent fills in the opponent
 * card, entry fee, prize and the stats panel for the selected mode. StartGame_SetUp charges the
 * entry fee, copies legs, sets and XP into the managers and slides the summary away. ClearStart
 * and Intro then run, followed by either StartGame (coin split) or FirstThrow directly, and the
 * sequence ends on the game loading screen. TransitionIn records the holder origins before
 * PageActive, and so RefreshPage, can run.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class LocalGameSummaryMenuManager : BasicMenuManager {
	[Header("Prefabs")]
	public RectTransform OpponentPopup;
	
	[Header("Game Summary Menu - General")]

	public NumberToggleButton SetsPicker;
	public NumberToggleButton LegsPicker;
	public GameObject StartCoin;

	[Header("Cash Share")]
	public RectTransform PlayerHolders;



	public GameObject Stats;
	public RectTransform ButtonHolders;
	public GameObject Content;
	public GameObject ContentMatchMake;
	
	[Header("Player 1")]
	public Text Name1;
	public Text Score1;
	public ImageLoader Profile1;
	public Text Rank1;
	public Text Level1;
	
	[Header("Player 2")]
	public Text Name2;
	public Text Score2;
	public ImageLoader Profile2;
	public Text Rank2;
	public Text Level2;

	public RectTransform OpponentMessage;

	[Header("Stats")]
	public X01StatsControl X01StatsControl;
	public ClockStatsControl ClockStatsControl;
	public CricketStatsControl CricketStatsControl;

	[Header("General Matchmaking")]
	public Sprite[] LocationImages;
	public Text Pot;
	public Image potCoins;
	public GameObject CoinParticles;
	public Image Flare;
	public RectTransform CoinPot;
	public Image Location;
	public Text EntryFee;
	
	[Header("Player 1 Settings")]
	public Text MatchmakeName1;
	public Text MatchmakeRank1;
	public Text PlayerCoins1;
	public ImageLoader MatchmakePic1;
	public Image PlayerCoinPic1;
	public GameObject Pick1;
	public Text Throw1;
	public RectTransform PlayerHold1;
	/// <summary>
	/// Resting position of the player 1 intro card, recorded in ClearStart before the card is
	/// pushed 400 units left; Intro tweens the card back to it.
	/// </summary>
	Vector2 PlayerHold1Pos;
	
	[Header("Player 2 Settings")]
	public Text MatchmakeName2;
	public Text MatchmakeRank2;
	public ImageLoader MatchmakePic2;
	public Image PlayerCoinPic2;
	public Text PlayerCoins2;
	public GameObject Pick2;
	public Text Throw2;
	public RectTransform PlayerHold2;
	/// <summary>
	/// Resting position of the player 2 intro card, recorded in ClearStart before the card is
	/// pushed 400 units right.
	/// </summary>
	Vector2 PlayerHold2Pos;

	/// <summary>
	/// Recorded in TransitionIn and restored in RefreshPage; StartGame_SetUp slides the holders 400
	/// units up and down from these values.
	/// </summary>
	Vector2 _playersOriginPos;
	Vector2 _buttonOriginPos;

	//==== event handlers
	public void ChooseOpponent_OnClick() {
		MenuManager.Instance.ShowPopup(OpponentPopup, true);

		// Once the popup opens, the hint bubble shrinks after 2 seconds and is then hidden, which
		// ends the 5-second chain started in RefreshPage early.
		LeanTween.scale(OpponentMessage, Vector3.zero, 0.5f)
		.setDelay(2)
		.setEase(LeanTweenType.easeInBounce)
		.setOnComplete(()=>{
			OpponentMessage.gameObject.SetActive(false);
		});
	}

	public void GameType_OnModifyLocalization() {

		// Fills the "{0}" placeholder in the current translation with the game type name, and
		// returns early when there is no text to edit.
		if (string.IsNullOrEmpty(I2.Loc.Localize.MainTranslation))
			return;

		string replacement = string.Empty;

		switch (GameModeManager.Instance.SelectedGameMode) {
		case GameMode.GameModeX01:
			// An X01 start score of exactly 301 selects the 301 label; any other start score falls
			// back to the 501 label.
			if(((GameModeX01)GameModeManager.CurrentGameMode).StartScore == 301)
				replacement = ScriptLocalization.Get("General/GameType_301");
			else
				replacement = ScriptLocalization.Get("General/GameType_501");
			break;
		case GameMode.GameModeCricket:
			replacement = ScriptLocalization.Get("General/GameType_Cricket");
			break;
		case GameMode.GameModeClock:
			replacement = ScriptLocalization.Get("General/GameType_AtC");
			break;
		}

		// For a mode outside the three cases, replacement stays empty, so the placeholder is
		// simply removed.
		I2.Loc.Localize.MainTranslation = I2.Loc.Localize.MainTranslation.Replace("{0}", replacement);

	}

	public void SetupAIOpponent () {

		OpponentProfile selectedOpponent = GameModeManager.Instance.SelectedOpponent;

		// Win and loss XP go to both AwardsManager and GameModeManager; StartGame_SetUp writes the
		// same values again just before play.
		AwardsManager.Instance.WinBaseXP = selectedOpponent.WinXP;
		AwardsManager.Instance.LossBaseXP = selectedOpponent.LoseXP;

		GameModeManager.Instance.WonXP = selectedOpponent.WinXP;
		GameModeManager.Instance.LossXP = selectedOpponent.LoseXP;


		Name2.text = selectedOpponent.Username;
		Profile2.ImageURL = selectedOpponent.SmallAvatar;
		Level2.text = selectedOpponent.GeneralStats.Level.ToString();
		Rank2.text = AwardsManager.Instance.GetRankByLevel(selectedOpponent.GeneralStats.Level);

		// The fee comes from the IAP name stored by the location page. A fee of 0 shows the
		// free-game text, leaves the game unranked, hides the coin and sets Prize to 0. A fee of
		// 500 gives a ranked game with Prize 1000.
		int entryFee = DartsDBManager.GetVirtualPriceById(GameModeManager.Instance.IAPNameForRematch);
		EntryFee.text = entryFee == 0 ? ScriptLocalization.Get("General/FreeGame") : Utils.IntToFormattedString(entryFee, false);
		GameModeManager.Instance.IsRanked = entryFee > 0;

		StartCoin.SetActive(entryFee > 0);

		GameModeManager.Instance.Prize = entryFee * 2;

		// Both scores come from the opponent's record: the player's side shows the opponent's
		// losses and the opponent's side shows the opponent's wins.
		Score1.text = selectedOpponent.GeneralStats.Losses.ToString();
		Score2.text = selectedOpponent.GeneralStats.Wins.ToString();
	
	
		// Exactly one stats panel is shown and fed the player's and opponent's totals for the
		// mode; any other mode leaves the panels as they were.
		switch (GameModeManager.Instance.SelectedGameMode) {
			case GameMode.GameModeX01: 

				X01StatsControl.gameObject.SetActive(true);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(false);

				X01StatsControl.SetupStats(
					SingletonMonoBehaviour<UserProfile>.Instance.TotalX01Stats,
					selectedOpponent.TotalX01Stats
				);

				break;
		
			case GameMode.GameModeClock:
			
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(true);
				CricketStatsControl.gameObject.SetActive(false);

				ClockStatsControl.SetupStats(
					SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats,
					selectedOpponent.TotalClockStats
				);
				break;
		
			case GameMode.GameModeCricket:
			
				X01StatsControl.gameObject.SetActive(false);
				ClockStatsControl.gameObject.SetActive(false);
				CricketStatsControl.gameObject.SetActive(true);

				CricketStatsControl.SetupStats(
					SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats,
					selectedOpponent.TotalCricketStats
				);
				break;
		
		}
	}

	public override void PageActive ()
	{
		base.PageActive ();
		RefreshPage();
	}

	public override void PageInactive ()
	{
		base.PageInactive ();

		// Stops tweens targeting this gameObject, such as the delayed hint call and the value
		// tweens in StartGame and FirstThrow.
		LeanTween.cancel(this.gameObject);
	}
	
	public override void RefreshPage(bool fromNotification = false)
	{
		base.RefreshPage(fromNotification);

		// Only a full refresh rebuilds the page; a refresh triggered by a notification leaves a
		// running intro untouched.
		if (!fromNotification) {

		    
			_header.BackButton.gameObject.SetActive(true);

			// Undoes the 400-unit slide from an earlier StartGame_SetUp so the summary shows again
			// in place.
			PlayerHolders.anchoredPosition = _playersOriginPos;
			ButtonHolders.anchoredPosition = _buttonOriginPos;
			
			Content.SetActive(true);
			ContentMatchMake.SetActive(false);

			Stats.SetActive(true);
			

			Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
			Profile1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
			Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();
			Rank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

			
			// Children 2 and 3 are the effects that StartGame and FirstThrow switch on. Emitters 0
			// and 1 are re-enabled because a free game's Intro or the end of StartGame turns them
			// off.
			CoinParticles.SetActive(false);
			CoinParticles.transform.GetChild(2).gameObject.SetActive(false);
			CoinParticles.transform.GetChild(3).gameObject.SetActive(false);

			// The pot coins stay invisible until StartGame fades them in.
			potCoins.color = new Color(1,1,1,0);

			var emission1 = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
			emission1.enabled = true;
			var emission2 = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
			emission2.enabled = true;

			// After 1 second, the hint bubble is dropped 20 units, springs back to its original
			// height, and shrinks away 5 seconds later.
			LeanTween.delayedCall(this.gameObject, 1f, () =>{
				OpponentMessage.anchoredPosition = new Vector2(OpponentMessage.anchoredPosition.x, OpponentMessage.anchoredPosition.y - 20);
				OpponentMessage.gameObject.SetActive(true);
				
				LeanTween.move(
					OpponentMessage,
					new Vector2(OpponentMessage.anchoredPosition.x, OpponentMessage.anchoredPosition.y + 20),
					1f
				).setEase(LeanTweenType.easeOutElastic).setOnComplete(()=>{
					LeanTween.scale(OpponentMessage, Vector3.zero, 0.5f)
					.setDelay(5)
					.setEase(LeanTweenType.easeInBounce)
					.setOnComplete(()=>{
						OpponentMessage.gameObject.SetActive(false);
					});
				});
			});
			
			SetupAIOpponent();
		}
	}
	
	public override void TransitionIn (bool forward)
	{
	    _playersOriginPos = PlayerHolders.anchoredPosition;
		_buttonOriginPos = ButtonHolders.anchoredPosition;
		
		// The page starts one full height below its stored y and slides up into place. PageActive,
		// and therefore RefreshPage, runs only after the slide, once the origins above have been
		// recorded.
		var finalPos = PageContent.anchoredPosition.y;
		
		PageContent.anchoredPosition = new Vector2(0, - PageContent.rect.height);
		LeanTween.move(PageContent, new Vector2(0, finalPos), MenuManager.TransitionSpeed)
			.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(PageActive);
	}
	
	public override void TransitionOut (bool forward)
	{
		LeanTween.move(PageContent, new Vector2(0, - PageContent.rect.height), MenuManager.TransitionSpeed)
			.setEase(LeanTweenType.easeInOutQuad)
				.setOnComplete(PageInactive);
	}

	public void StartGame_SetUp() {
		AudioController.Play("Click");

		// If the purchase check fails, nothing happens. Otherwise the back button is hidden for
		// the rest of the intro.
		if(DartsDBManager.VerifyVirtualPurchaseById(GameModeManager.Instance.IAPNameForRematch)) {

			_header.BackButton.gameObject.SetActive(false);
			
			// LocationImages is indexed by the environment's enum value, so the array order must
			// follow that enum.
			Location.sprite = LocationImages[(int)EnvironmentManager.Instance.SelectedEnvironment];

			SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
			
			GameModeManager.Instance.LegsRequired = LegsPicker.GetCurrentValue();
			GameModeManager.Instance.SetsRequired = SetsPicker.GetCurrentValue();


			AwardsManager.Instance.WinBaseXP = GameModeManager.Instance.SelectedOpponent.WinXP;
			AwardsManager.Instance.LossBaseXP = GameModeManager.Instance.SelectedOpponent.LoseXP;
			GameModeManager.Instance.WonXP =  GameModeManager.Instance.SelectedOpponent.WinXP;
			GameModeManager.Instance.LossXP = GameModeManager.Instance.SelectedOpponent.LoseXP;

			// The opponent's AI name enum is cast straight to an int to give the difficulty.
			AwardsManager.Instance.ChosenDifficulty = (int)GameModeManager.Instance.SelectedOpponent.AIName;


			LeanTween.move (PlayerHolders, new Vector2 (_playersOriginPos.x, _playersOriginPos.y + 400), 0.3f).setEase (LeanTweenType.easeInOutQuad);
		    Stats.SetActive(false);
			// The players slide 400 units up and the buttons 400 units down over 0.3 seconds;
			// ClearStart and Intro run only when the button slide completes.
			LeanTween.move(ButtonHolders, new Vector2(_buttonOriginPos.x, _buttonOriginPos.y- 400), 0.3f).setEase (LeanTweenType.easeInOutQuad).setOnComplete (()=> {
				Content.SetActive(false);
				ClearStart();
				Intro();
			});
		}
	}

	void Intro() {
		AudioController.StopMusic(3);
		MatchmakeName1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		MatchmakePic1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL;
		MatchmakeRank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

		OpponentProfile selectedOpponent = GameModeManager.Instance.SelectedOpponent;

		MatchmakeName2.text = selectedOpponent.Username;
		MatchmakePic2.ImageURL = selectedOpponent.Avatar;
		MatchmakeRank2.text = AwardsManager.Instance.GetRankByLevel(selectedOpponent.GeneralStats.Level);

		// A paid game pops the coin pot in. A free game hides both coin images and stops emitters
		// 0 and 1, so no coins flow.
		if(GameModeManager.Instance.Prize > 0)
			LeanTween.scale(CoinPot, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBounce);
		else {
			PlayerCoinPic2.gameObject.SetActive(false);
			PlayerCoinPic1.gameObject.SetActive(false);
			PlayerCoinPic2.gameObject.SetActive(false);
			PlayerCoinPic1.gameObject.SetActive(false);
			
			var emission1 = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
			emission1.enabled = false;
			var emission2 = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
			emission2.enabled = false;
		}
		
		LeanTween.move (PlayerHold1, PlayerHold1Pos, 0.5f).setEase (LeanTweenType.easeOutBounce);
		LeanTween.move (PlayerHold2, PlayerHold2Pos, 0.5f).setEase (
			LeanTweenType.easeOutBounce).setOnComplete (()=> {
			
			// Random.value lies between 0 and 1 and rounds to 0 or 1; FirstThrow treats 0 as the
			// local player throwing first.
			SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = Mathf.RoundToInt(UnityEngine.Random.value);

			// A free game has no coins to split, so it goes straight to the coin-toss style pick.
			if(GameModeManager.Instance.Prize == 0) {
				CoinParticles.SetActive(true);
				FirstThrow();
			}
			else
				StartGame();

			AudioController.Play("soft2");
		});
	}

	void StartGame() {
		// Shared duration, in seconds, of the three value tweens below.
		float randomValue = 2.0f;
		int amount = GameModeManager.Instance.Prize;
		GameModeManager.Instance.IsRanked = amount > 0;
		// Each side starts by showing half the prize, which is its own entry fee. Integer division
		// drops a remainder, so a Prize of 1000 shows 500 on each side.
		PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt(amount / 2), false);
		PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt(amount / 2), false);

		CoinParticles.SetActive(true);
		AudioController.Play("Coins_Pouring_1");
		
		// Each side counts down from half the prize to 0 over 2 seconds, after a 0.4-second delay.
		// The pot shows amount minus twice the current value, so with amount 1000 and val 250 the
		// pot reads 500.
		LeanTween.value(this.gameObject, amount / 2, 0, randomValue).setDelay(0.4f).setOnComplete(()=>{

			var emission1 = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
			emission1.enabled = false;

			var emission2 = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
			emission2.enabled = false;

			CoinParticles.transform.GetChild(2).gameObject.SetActive(true);
			AudioController.Stop("Coins_Pouring_1", 0.6f);
			AudioController.Play("synth2");
			Flare.color = Color.white;

			LeanTween.rotateAroundLocal(Flare.rectTransform, Vector3.forward, 360, 4).setLoopClamp();

			PlayerCoins1.text = string.Empty;
			PlayerCoins2.text = string.Empty;
			FirstThrow();
		}).setOnUpdate((float val)=>{
			PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt(val), false);
			PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt(val), false);
			Pot.text = Mathf.Round(amount - (val * 2)).ToString();
		});

		// Both players' coin images fade to transparent over the 2 seconds.
		LeanTween.value(this.gameObject, Color.white, new Color(1,1,1,0), randomValue).setOnUpdate((Color val)=>{
			PlayerCoinPic2.color = val;
			PlayerCoinPic1.color = val;
			potCoins.color = new Color(1,1,1,0) - val;
		});

		// The pot coins fade in over the second half, starting after a 1-second delay.
		LeanTween.value(this.gameObject, new Color(1,1,1,0), Color.white, randomValue / 2).setDelay(randomValue / 2).setOnUpdate((Color val)=>{
			potCoins.color = val;
		});
	}

	/// <summary>
	/// Records which pick highlight was last shown, so the tick sound plays once each time the
	/// highlight flips sides.
	/// </summary>
	bool audioCLip = true;
	void FirstThrow() {
		// Counts from 20 down to 0 over 3 seconds with an ease-out, so the flips slow down. An
		// even rounded value highlights player 1 and an odd one player 2; on completion the real
		// StartingPlayer overrides the highlight.
		LeanTween.value(this.gameObject, 20, 0, 3).setDelay(0.5f).setEase (LeanTweenType.easeOutQuad).setOnComplete(()=>{
			CoinParticles.SetActive(true);
			if(SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer == 0) {
				Pick1.SetActive(true);
				Pick2.SetActive(false);
				Throw1.gameObject.SetActive(true);
				Throw1.text = ScriptLocalization.Get("General/YouThrowFirst");
				// Places the child 3 effect on the left side for the local player; the other
				// branch mirrors it to x 2.5.
				CoinParticles.transform.GetChild(3).localPosition = new Vector3(-2.5f, 0.08f, -4.3f);
				CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
			}
			else {
				Pick2.SetActive(true);
				Pick1.SetActive(false);
				Throw2.gameObject.SetActive(true);
				var text = ScriptLocalization.Get("General/OppThrowFirst");
				// The opponent's name, set into Name2 by SetupAIOpponent, fills the "{0}" in the
				// translated text.
				Throw2.text = text.Replace("{0}", Name2.text);
				CoinParticles.transform.GetChild(3).localPosition = new Vector3(2.5f, 0.08f, -4.3f);
				CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
			}
			AudioController.Play("jingle2");
			// After 1.5 seconds the particles are hidden and the game loading screen opens.
			LeanTween.delayedCall(1.5f, ()=>{
				CoinParticles.SetActive(false);

				MenuManager.Instance.ShowGameLoading(true, false);
			});

		}).setOnUpdate((float val)=>{
			if(Mathf.Round(val) % 2 == 0) {
				Pick1.SetActive(true);
				Pick2.SetActive(false);
				if(audioCLip) {
					AudioController.Play("soft1");
					audioCLip = false;
				}
			}
			else {
				Pick2.SetActive(true);
				Pick1.SetActive(false);
				if(!audioCLip) {
					AudioController.Play("soft1");
					audioCLip = true;
				}
			}
		});
	}

	void ClearStart() {
		CoinParticles.SetActive(false);
		
		Flare.color = new Color(1,1,1,0);
		
		PlayerCoins1.text = string.Empty;
		PlayerCoins2.text = string.Empty;
		Pot.text = string.Empty;

		Pick1.SetActive(false);
		Pick2.SetActive(false);

		Throw1.gameObject.SetActive(false);
		Throw2.gameObject.SetActive(false);

		// The menu is marked as in-game before the intro plays.
		SingletonMonoBehaviour<MenuManager>.Instance.InGame = true;

		ContentMatchMake.SetActive(true);

		// The layout positions are taken as the cards' rest positions. The cards are then pushed
		// 400 units off each side, and the pot is scaled to zero, so Intro can animate them in.
		PlayerHold1Pos = PlayerHold1.anchoredPosition;
		PlayerHold2Pos = PlayerHold2.anchoredPosition;

		PlayerHold1.anchoredPosition = new Vector2(PlayerHold1Pos.x - 400, PlayerHold1Pos.y);
		PlayerHold2.anchoredPosition = new Vector2(PlayerHold2Pos.x + 400, PlayerHold2Pos.y);

		CoinPot.transform.localScale = Vector3.zero;
	}
}
