/*
 * Shared in-game HUD behaviour for the darts game variants. Subclasses supply the abstract score,
 * timer, turn-panel and HUD methods, and this base handles the pause and leave flow, the set/leg
 * banner, the timed prompt and the chat speech bubbles. Awake parks the banner and prompt out of
 * view and adjusts the root rect for ads. Start builds the chat menu and then calls the subclass
 * HideGameHud. SetupUI fills the avatar fields that subclass SetupUI overrides read, so it must
 * run first. Update polls the chat manager every frame and shows incoming messages in the second
 * bubble once that bubble is free.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public abstract class GameUIManagerBase : BasicControl
{
	[Header ("Main UI")]
	public Text GameInfoText;
	public GameObject PauseScreen;
	public Text QuitText;
	public RectTransform SetLegHolder;
	public Text SetLegScore;
	public Text SetLegTitle;
	private Vector2 SetLegPos;
	public Text PromptText;
	public RectTransform PromptBack;
	public RectTransform ProfilePopupPrefab;

	[ShowInInspectorIfBool ("ChatSupported")]
	public GameObject ChatItemPrefab;

	[ShowInInspectorIfBool ("ChatSupported")]
	public GameObject ChatMenuObj;

	[ShowInInspectorIfBool ("ChatSupported")]
	public Transform ChatMenuContainer;

	[ShowInInspectorIfBool ("ChatSupported")]
	public GameObject ChatButton;

	[ShowInInspectorIfBool ("ChatSupported")]
	public GameObject Speech1;

	[ShowInInspectorIfBool ("ChatSupported")]
	public GameObject Speech2;

	[ShowInInspectorIfBool ("ChatSupported")]
	public Text SpeechText1;

	[ShowInInspectorIfBool ("ChatSupported")]
	public Text SpeechText2;

	[Header ("Chat")]
	public bool ChatSupported = true;

	[Header ("Player 1")]
	public GameObject PlayerHolder1;
	public Image TimeBar1;
	public Text Name1;
	public ImageLoader Profile1;
	public RectTransform TurnScoreContainer1;
	public Text TurnScoreText1;
	public ImageLoader TurnScoreImage1;
	public Text TurnScore1;
	public Text Level1;
	/// <summary>
	/// Set by SetupUI from the user profile avatar URL. The opponent field is written only when a
	/// selected opponent exists; otherwise it keeps its previous value, which starts as null.
	/// </summary>
	protected string _userProfilePicture;
	protected string _opponentProfilePicture;

	public abstract void ShowGameHud ();

	public abstract void HideGameHud ();

	/// <summary>
	/// In the subclasses shown, player index 0 selects the local user's widgets and avatar, and any
	/// other index selects the opponent's.
	/// </summary>
	public abstract void ShowTurnPanel (int currentPlayer, string message, object score);

	public abstract void SetScore (int currentPlayer, object score);

	public abstract void UpdateScorePanel (int currentPlayer, int dartNum, object dartScore);

	public abstract void UpdateSetsLegsPanel (int currentPlayer, int sets, int legs);

	public abstract void UpdateTimer (int currentPlayer, float time);

	public abstract void SetActivePlayer (int currentPlayer);

	public virtual void SetGameInfo (string info)
	{
		GameInfoText.text = info;
	}

	protected virtual void Awake ()
	{
		// The prompt objects are touched only when the banner holder is assigned, so they are
		// expected to be assigned together. The banner starts at y -300, the same spot ShowSetLeg
		// returns it to. The prompt back is collapsed vertically and the text scaled to zero so
		// ShowPrompt can grow them from there.
		if (SetLegHolder != null) {
			SetLegHolder.anchoredPosition = new Vector2 (SetLegHolder.anchoredPosition.x, -300);
			PromptBack.transform.localScale = new Vector2 (1, 0);
			PromptText.transform.localScale = Vector2.zero;
		}

		var tRect = GetComponent<RectTransform> ();

		// While ads are not removed, ads are shown and the root rect is moved and shrunk by fixed
		// offsets. Otherwise ads are hidden and the rect keeps its authored layout.
		if (!SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowAds ();
			tRect.anchoredPosition = new Vector2 (tRect.anchoredPosition.x,
				50.8f);
			tRect.sizeDelta = new Vector2 (tRect.sizeDelta.x,
				-99.5f);
		} else {
			SingletonMonoBehaviour<MenuManager>.Instance.HideAds ();
		}
	}

	public virtual void HideTurnPanels ()
	{
		// The base version only plays the sound; overrides call it first and then animate their
		// own panels away.
		AudioController.Play ("woosh", 40);
	}

	private void Start ()
	{
		//Report screen
		SingletonMonoBehaviour<GameAnalytics>.Instance.LogScreen (this.name);

		// Chat is offered only when the player preference is on (default 1), the variant supports
		// it and the opponent type is ranked above AI in the enum.
		if (PlayerPrefs.GetInt ("ShowChatPref", 1) == 1 && ChatSupported && GameModeManager.Instance.SelectedOpponentType > OpponentType.AI) {
			ChatButton.SetActive (true);
			
			// One menu entry is built per chat item not flagged hidden. SetParent with false keeps
			// the item's local layout under the container instead of its world position. Config
			// receives this manager.
			foreach (var tChatItem in SingletonMonoBehaviour<UserProfile>.Instance.ChatItems.chat_items) {
				if (tChatItem.hidden) {
                    continue;
                }
                
                var itemObj = Instantiate (ChatItemPrefab);
				ChatItem tItem = itemObj.GetComponent<ChatItem> ();
				tItem.transform.SetParent (ChatMenuContainer, false);
				tItem.Config (tChatItem, this);
			}
		} else if (ChatButton != null) {
			ChatButton.SetActive (false);
		}

		// Runs last, so the subclass HUD starts off-screen until ShowGameHud slides it in.
		HideGameHud ();
	}

	public virtual void SetupUI ()
	{
		_userProfilePicture = SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL;

		if (GameModeManager.Instance.SelectedOpponent != null) {
			_opponentProfilePicture = GameModeManager.Instance.SelectedOpponent.Avatar;
		}

		// Only the first turn of a turn-based match gets the Quit label; every other case gets
		// Forfeit. LeaveButton_OnClick tests the same condition to pick its popup.
		if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased &&
			GameModeManager.Instance.CurrentTurnDetails.first_turn) {
			QuitText.text = ScriptLocalization.Get ("Game/Quit_Button");
		} else {
			QuitText.text = ScriptLocalization.Get ("Game/Forfeit_Button");
		}
	}

	public void PauseButton_OnClick ()
	{
		// The overlay is switched off while paused and back on in ResumeButton_OnClick.
		PauseScreen.SetActive (true);
		SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay (false);
	}

	public void ResumeButton_OnClick ()
	{
		PauseScreen.SetActive (false);
		SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay (true);
	}

	public void LeaveButton_OnClick ()
	{
		PauseScreen.SetActive (false);
		// Stops any tween still running on the main camera before the leave flow starts.
		LeanTween.cancel (Camera.main.gameObject);

		// Free practice leaves at once through ShowGameLoading. Other modes show a confirmation
		// popup whose confirm callback closes the popup and then calls PlayerQuit. Cancel gets a
		// null callback.
		if (GameModeManager.Instance.GetCurrentGameMode ().GetGameModeType () == GameMode.GameModeFreePractice) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading (false);
		} else if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased &&
			GameModeManager.Instance.CurrentTurnDetails.first_turn) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (
			ScriptLocalization.Get ("Game/QuitTitle"),
			ScriptLocalization.Get ("Game/QuitLower"),
			ScriptLocalization.Get ("General/Cancel"), null,
			ScriptLocalization.Get ("Game/QuitUpper"),
			ScriptLocalization.Get ("Game/Quit_Button"),
			() => {
                    SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
                    SingletonMonoBehaviour<GameManager>.Instance.PlayerQuit();
				});
		} else {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (
			ScriptLocalization.Get ("Game/ForfeitTitle"),
			ScriptLocalization.Get ("Game/ForfeitLower"),
			ScriptLocalization.Get ("General/Cancel"), null,
			ScriptLocalization.Get ("Game/ForfeitUpper"),
			ScriptLocalization.Get ("Game/Forfeit_Button"),
			() => {
                    SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
                    SingletonMonoBehaviour<GameManager>.Instance.PlayerQuit();
				});
		}
	}

	/// <summary>
	/// Timeline from the call: the banner rises to y 0 over 1 s starting at 1 s, and the prompt
	/// opens at 1.5 s with a 3 s display. The banner drops back to -300 starting at 3.5 s, ending
	/// at 4.5 s just as the prompt text shrinks. The score text reads like "2 - 1" for scores 2 and
	/// 1.
	/// </summary>
	public virtual void ShowSetLeg (string winnerName, int player1score, int player2score, bool leg)
	{
		SetLegScore.text = player1score + " - " + player2score;
		string message = string.Empty;

		HideTurnPanels ();

		if (leg) {
			SetLegTitle.text = ScriptLocalization.Get ("Game/LegsTitle");
			message = string.Format (ScriptLocalization.Get ("Game/WonLeg"), winnerName);
		} else {
			SetLegTitle.text = ScriptLocalization.Get ("Game/SetsTitle");
			message = string.Format (ScriptLocalization.Get ("Game/WonSet"), winnerName);
		}

		LeanTween.move (SetLegHolder, new Vector2 (SetLegHolder.anchoredPosition.x, 0), 1)
			.setDelay (1)
			.setEase (LeanTweenType.easeOutElastic);

		LeanTween.delayedCall (1.5f, () => ShowPrompt (message, 3));

		LeanTween.move (SetLegHolder, new Vector2 (SetLegHolder.anchoredPosition.x, -300), 1)
			.setDelay (3.5f);
	}

	/// <summary>
	/// The back grows over 0.3 s and the text grows over 0.2 s after a 0.2 s delay. timeToShow
	/// counts from this call, not from when the prompt finishes opening. The text then shrinks over
	/// 0.2 s and its completion collapses the back in 0.1 s, so the default 4 ends at about 4.3 s.
	/// </summary>
	public void ShowPrompt (string prompt, float timeToShow = 4)
	{
		PromptText.text = prompt;
		LeanTween.scale (PromptBack, Vector2.one, 0.3f).setEase (LeanTweenType.easeOutBounce);

		LeanTween.scale (PromptText.GetComponent<RectTransform> (), Vector2.one, 0.2f).setDelay (0.2f).setEase (LeanTweenType.easeOutBounce);
		LeanTween.scale (PromptText.GetComponent<RectTransform> (), Vector2.zero, 0.2f).setDelay (timeToShow).setOnComplete (() => {
			LeanTween.scale (PromptBack, new Vector2 (1, 0), 0.1f);
		});
	}

	/// <summary>
	/// ToggleStateOverlay receives the menu's previous state. Opening passes false and closing
	/// passes true, matching pause and resume.
	/// </summary>
	public void ChatMenu ()
	{
		if (ChatSupported) {
			var tUsed = ChatMenuObj.activeSelf;
			ChatMenuObj.SetActive (!tUsed);
			SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay (tUsed);
		}
	}

	public void SpeechPick (string key)
	{
		// Turns the overlay back on and hides the chat button. Bubble 1's closing callback
		// re-enables the button. The pick is also recorded with SocialTurnManager and analytics,
		// and realtime opponents additionally get it sent directly.
		SingletonMonoBehaviour<GameManager>.Instance.ToggleStateOverlay (true);
		ChatButton.SetActive (false);
		SpeechBubble (1, key);
		ChatMenuObj.SetActive (false);
		SocialTurnManager.Instance.AddChat (key);
		SingletonMonoBehaviour<GameAnalytics>.Instance.LogEvent ("Chat", key);

		if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Realtime) {
			GameModeManager.Instance.GetRemotePlayer ().SendChatMessage (key);
		}
	}

	public void SpeechBubble (int player, string key)
	{
		// Each chat key maps to a localisation term under the ChatItem/ prefix.
		string localisedString = ScriptLocalization.Get ("ChatItem/" + key);

		switch (player) {
		case 1:
			// Cancelling and resetting the scale first lets a new message restart the bubble
			// cleanly if the previous one is still animating. The bubble grows over 0.5 s, starts
			// shrinking after 3.5 s and deactivates at about 4 s. Player numbers other than 1 and
			// 2 do nothing.
			LeanTween.cancel (Speech1);
			Speech1.transform.localScale = Vector2.zero;
			Speech1.SetActive (true);
			SpeechText1.text = localisedString;
			LeanTween.scale (Speech1.GetComponent<RectTransform> (), Vector2.one, 0.5f).setEase (LeanTweenType.easeInOutElastic);
			LeanTween.scale (Speech1.GetComponent<RectTransform> (), Vector2.zero, 0.5f)
				.setEase (LeanTweenType.easeInOutElastic)
				.setDelay (3.5f).setOnComplete (() => {
					Speech1.SetActive (false);
					ChatButton.SetActive (true);
				});
			break;
		case 2:
			LeanTween.cancel (Speech2);
			Speech2.transform.localScale = Vector2.zero;
			Speech2.SetActive (true);
			SpeechText2.text = localisedString;
			LeanTween.scale (Speech2.GetComponent<RectTransform> (), Vector2.one, 0.5f).setEase (LeanTweenType.easeInOutElastic);
			LeanTween.scale (Speech2.GetComponent<RectTransform> (), Vector2.zero, 0.5f)
				.setEase (LeanTweenType.easeInOutElastic)
				.setDelay (3.5f).setOnComplete (() => {
					Speech2.SetActive (false);
				});
			break;
		}
	}

	public void ShowPlayerProfileUI_OnClick (bool player)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowPlayerProfile (player);
	}

	private void Update () {
		// Incoming chat is ignored entirely while the chat preference is 0.
		if (PlayerPrefs.GetInt("ShowChatPref", 1) == 0) {
			return;
		}
		
		// While bubble 2 is visible, the chat manager is not queried, so the next message waits
		// until the bubble deactivates.
		if (Speech2 == null || Speech2.activeSelf) {
			return;
		}
		
		var tLastMessage = ChatManager.Instance.GetLastMessage();
		if (tLastMessage != null)
		{
			SpeechBubble(2, tLastMessage);
		}
    }
}
