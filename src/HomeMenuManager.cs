/*
 * Runs the home menu page: it unfolds its panels and moves the camera on entry, binds profile,
 * balance and friend-list events while active, and fills the profile, level, balance and shop
 * widgets from the UserProfile singleton. RefreshPage either reveals the offline panel or starts
 * one home-status request at a time. The response handler updates notifications, the live-player
 * count and shared MenuManager state, then opens at most one result popup. A once-per-second
 * coroutine counts down the leaderboard timer that the response sets. TransitionIn and
 * TransitionOut run PageActive and PageInactive after a delay of MenuManager.TransitionSpeed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using Newtonsoft.Json;

public class HomeMenuManager : BasicMenuManager 
{
	[Header("Prefabs")]
	public RectTransform UserPayoutPrefab;
	public RectTransform LeaderboardResultPrefab;
	public RectTransform TablePositionPrefab;
	public RectTransform LocationOpenPrefab;
	
	[Header("General")]
	public RectTransform PageIcon;
	public RectTransform[] PagePanels;
	public RectTransform SocialPanel;
	public RectTransform LocalPanel;
	
	[Header("Buttons")]
	public RectTransform[] NoAdItems;
	
	[Header("CoinButton")]
	public Text BalanceText;
	
	[Header("Profile Button")]
	public ImageLoader ProfilePicture;
	public Text Username;
	public Slider LevelSlider;
	public Text LevelText;
	public Text FansRangeText;
	
	[Header("Shop")]
	public GameObject ShopNotification;

	[Header("Friends")]
	public PendingGameNotification FriendsNotification;
	
	[Header("FreeCoins")]
	public GameObject FreeCoinNotification;
	
	[Header("Social")]
	public PendingGameNotification SocialNotification;

	[Header("Live")]
	public Text TotalLivePlayers;
	
	[Header("Leaderboard")]
	public Text LeaderboardTime;
	/// <summary>
	/// Seconds left on the current leaderboard, set by the home-status response and lowered once
	/// per PageUpdater tick; at zero or below the timer text is blank.
	/// </summary>
	int _leaderboardTime;

	/// <summary>
	/// Set when a home-status request starts and cleared when a response arrives without a
	/// transport error, so RefreshPage does not start overlapping requests.
	/// </summary>
	private bool _refreshing = false;
	
	#region Scene Functions
	
	public override void Start()
	{
		base.Start();
		
		// Each panel starts with zero height and grows to full height over the transition time, so
		// the panels unfold as the page opens.
		foreach (RectTransform pagePanel in PagePanels)
		{
			pagePanel.localScale = new Vector2(1.0f, 0.0f);
			LeanTween.scale(pagePanel, new Vector2(1.0f, 1.0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad);
		}
	}
	
	public override void PageActive()
	{
		base.PageActive();
		
		// These handlers are removed in PageInactive, so they only fire while the page is active.
		UserProfile.balanceUpdated += BalanceUpdated;
		UserProfile.userLoggedIn += SetupUI;
		UserProfile.userProfileChanged += SetupUI;
		ChatManager.friendListUpdated += FriendsNotificationsChanged;
		
		SingletonMonoBehaviour<UserProfile>.Instance.SyncProfile();
		
		// Called directly so the widgets show the current profile without waiting for an event.
		BalanceUpdated();
		SetupUI();
		
		LeanTween.rotateLocal(_camera, Vector3.zero, 1.0f).setEase(LeanTweenType.easeInOutQuad);
		LeanTween.move(_camera, new Vector3(0, 17.3f, -24), 1.0f).setEase(LeanTweenType.easeInOutQuad);
		
		AdManager.ShowInsterstitialAd();
		
		// Each call starts another PageUpdater loop, which refreshes the free-coin badge and
		// leaderboard timer every second.
		StartCoroutine(PageUpdater());
	}
	
	public override void RefreshPage(bool fromNotification)
	{
		base.RefreshPage(fromNotification);
		
		// Offline players get the local panel moved to the first sibling position and unfolded,
		// and no network request is made.
		if(SingletonMonoBehaviour<UserProfile>.Instance.Offline)
		{
			LocalPanel.SetAsFirstSibling();
			LocalPanel.localScale = new Vector2(1.0f, 0.0f);
			LeanTween.scale(LocalPanel, new Vector2(1.0f, 1.0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad);
		}
		else if(!SingletonMonoBehaviour<UserProfile>.Instance.IsLoggingOut && !_refreshing)
		{
			// The flag is set before the request starts, so a RefreshPage during the request is
			// ignored. No request is made while logging out.
			_refreshing = true;
			StartCoroutine(NetworkEngine.Instance.GetHomeStatus(GetHomeStatusResponseHandler));
		}
	}
	
	public override void PageInactive()
	{
		base.PageInactive();
		
		UserProfile.balanceUpdated -= BalanceUpdated;
		UserProfile.userLoggedIn -= SetupUI;
		UserProfile.userProfileChanged -= SetupUI;
		ChatManager.friendListUpdated -= FriendsNotificationsChanged;
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Offline players get a prompt whose login button closes the popup and opens the login screen;
	/// online players go to nextPage.
	/// </summary>
	public void PageRequiresOnline(RectTransform nextPage)
	{
		AudioController.Play("soft1");
		if(SingletonMonoBehaviour<UserProfile>.Instance.Offline)
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("Home/Home_OfflineHeader"), ScriptLocalization.Get("Home/Home_OfflineLowerMessage"), ScriptLocalization.Get("Home/Home_PlayOffline"), null, ScriptLocalization.Get("Home/Home_OfflineUpperMessage"), ScriptLocalization.Get("Home/Home_Login"), () => { SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(true); SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(false); });
		else
			SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(nextPage, true, true);
	}
	
	public override void GoToPage(RectTransform nextPage)
	{
		AudioController.Play("soft1");
		base.GoToPage(nextPage);
	}
	
	public void OpenPopup_OnClick(RectTransform popup)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(popup, true, true);
	}
	
	public void OpenUserProfile(RectTransform overlay)
	{
		OpenPopup_OnClick(overlay);
		
		// ShowPopup must run first so that GetCurrentPopup returns the new popup, which is then
		// set up for the player.
		ProfilePopupManager profile = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as ProfilePopupManager;
		profile.SetupForPlayer();
	}
	
	public void OverlayRequiresOnline(RectTransform overlay)
	{
		if(SingletonMonoBehaviour<UserProfile>.Instance.Offline)
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("Home/Home_OfflineHeader"), ScriptLocalization.Get("Home/Home_OfflineLowerMessage"), ScriptLocalization.Get("Home/Home_PlayOffline"), null, ScriptLocalization.Get("Home/Home_OfflineUpperMessage"), ScriptLocalization.Get("Home/Home_Login"), () => { SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(true); SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(false); });
		else
			ShowOverlay_OnClick(overlay);
	}
	
	public void DartsTV_OnClick()
	{
		SingletonMonoBehaviour<GameAnalytics>.Instance.LogEvent("Everyplay", "DartsTV");
		
		// Opens the URL stored under "EveryplayLink" in PlayerPrefs when Everyplay is not
		// supported.
		if(Everyplay.IsSupported())
			Everyplay.Show();
		else
			Application.OpenURL(PlayerPrefs.GetString("EveryplayLink"));
	}
	
	public void ShowOverlay_OnClick(RectTransform overlay)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowOverlay(overlay, true, true);
	}
	
	#endregion
	
	#region Public Methods From Tween
	
	public override void TransitionIn(bool forward)
	{
		PageIcon.transform.localScale = Vector2.zero;
		LeanTween.scale(PageIcon, Vector3.one, 0.2f);

		// PageActive runs only after the full transition time, so events are bound and the refresh
		// starts once the page has moved in.
		LeanTween.delayedCall(MenuManager.TransitionSpeed, PageActive);
	}
	
	public override void TransitionOut(bool forward)
	{
		LeanTween.scale(PageIcon, Vector3.zero, 0.2f);

		foreach (RectTransform pagePanel in PagePanels)
		{
			LeanTween.scale(pagePanel, new Vector2(1.0f, 0.0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad);
		}

		// Deferred by the same delay, so the handlers stay bound while the panels collapse.
		LeanTween.delayedCall(MenuManager.TransitionSpeed, PageInactive);
	}
	
	#endregion
	
	#region Private Methods
	
	private void SetupUI()
	{
		ProfilePicture.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
		Username.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		
		LevelSlider.value = AwardsManager.Instance.PercentageThroughLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP, SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
		LevelText.text = string.Format("{0}", SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
		
		// The text reads "XP into this level / XP needed", for example "150 / 400".
		int nextLevel = AwardsManager.Instance.XPNeeded(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
		int thisLevel = AwardsManager.Instance.XPThroughCurrentLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP, SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
		FansRangeText.text = string.Format("{0} / {1}", thisLevel, nextLevel);

		ShopNotification.SetActive(SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.NewItemsAvailable());
	}
	
	private void BalanceUpdated()
	{
		BalanceText.text = Utils.IntToFormattedString(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Balance, false);
	}
	
	private IEnumerator PageUpdater()
	{
		while(true)
		{
			FreeCoinNotification.SetActive(SingletonMonoBehaviour<UserProfile>.Instance.FreeCoinsAvailable);
		
			// The count drops before it is tested, so it starts at -1 (blank) until a response
			// sets it. Example: 90061 s drops to 90060 s, which is 1 day and 1 hour. Because Days
			// is not above 1, the day is folded into hours and the text shows "25h 01m 00s". Three
			// days or more use the "03d 04h 05m" form.
			_leaderboardTime--;
			
			if (_leaderboardTime > 0)
			{
				TimeSpan t = TimeSpan.FromSeconds(_leaderboardTime);
                if (t.Days > 1)
                {
                    LeaderboardTime.text = string.Format("{0:D2}d {1:D2}h {2:D2}m",t.Days,t.Hours, t.Minutes);
                }
                else
                {
                    LeaderboardTime.text = string.Format("{0:D2}h {1:D2}m {2:D2}s",t.Days*24 + t.Hours, t.Minutes, t.Seconds);
                }
			}
			else
			{
				LeaderboardTime.text = string.Empty;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	#endregion
	
	#region Notifications
	
	private void FriendsNotificationsChanged()
	{
		FriendsNotification.Configure(ChatManager.Instance.GetNewFriendsCount());
	}
	
	#endregion
	
	#region Response Handlers
	
	private void GetHomeStatusResponseHandler(Response response)
	{
		// Transport failures and nonzero API codes both set this flag, and the method ends by
		// calling RefreshPage(false).
		bool error = false;
		
		if(response.Error == true)
		{
			error = true;
		}
		else
		{
			_refreshing = false;
			
			// The body is parsed with Json.NET. Error code 0 is the only success case.
			GetHomeStatusResponse apiResponse = JsonConvert.DeserializeObject<GetHomeStatusResponse>(response.Body);
			switch(apiResponse.error.code)
			{
				case 0:
				{
					ChatManager.Instance.GetFriendsList(true);
					
					SocialNotification.Configure(apiResponse.response.pending_turns);
					SetupUI();
					
					// The app badge shows the number of pending turns.
					UTNotifications.Manager.Instance.SetBadge(apiResponse.response.pending_turns);
					
					if(apiResponse.response.pending_turns > 0)
					{
						// The social panel is raised and unfolded only when there are pending
						// turns.
						SocialPanel.SetAsFirstSibling();
						SocialPanel.localScale = new Vector2(1.0f, 0.0f);
						LeanTween.scale(SocialPanel, new Vector2(1.0f, 1.0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad);
					}
					
					_leaderboardTime = apiResponse.response.leaderboard_seconds_remaining;
					
					TotalLivePlayers.text = string.Format(ScriptLocalization.Get("Home/Home_OnlinePlayers"), Utils.IntToFormattedString(apiResponse.response.online.total_players, false));
					
					// LiveLocationMenuManager reads LocationDetails from here in its Start.
					SingletonMonoBehaviour<MenuManager>.Instance.Onlines = apiResponse.response.online;
					SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails = apiResponse.response.location;
					
					// Popups are checked in priority order: last board results, then a payout with
					// a nonzero count, then a leaderboard move, then a newly opened location. Only
					// the first match is shown.
					if(apiResponse.response.last_board != null)
					{
						SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(LeaderboardResultPrefab, true, true);
						
						LeaderboardResultsPopupManager manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as LeaderboardResultsPopupManager;
						manager.Configure(apiResponse.response.last_board);
					}
					else if((apiResponse.response.payout != null) && (apiResponse.response.payout.count > 0) )
					{
						SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(UserPayoutPrefab, true, true);
						// Winnings are stored before the payout popup is given its cash, count and
						// XP.
						SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Winnings = apiResponse.response.payout.general_winnings;

						UserPayoutPopupManager manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as UserPayoutPopupManager;
						manager.SetCashCount(apiResponse.response.payout.cash, apiResponse.response.payout.count, apiResponse.response.payout.xp);
					}
					else if(apiResponse.response.leaderboard != null)
					{
						// Both entries must exist. Otherwise no popup is shown, and the location
						// check is also skipped because leaderboard is not null.
						if( (apiResponse.response.leaderboard.user != null) && (apiResponse.response.leaderboard.opponent != null) )
						{
							SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(TablePositionPrefab, true, true);
							
							TablePositionManager manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as TablePositionManager;
							// A larger position number means the user ranks below the opponent.
							// For example, user 12 and opponent 8 call GoDown.
							if(apiResponse.response.leaderboard.user.position > apiResponse.response.leaderboard.opponent.position)
							{
								manager.GoDown(apiResponse.response.leaderboard.user, apiResponse.response.leaderboard.opponent);
							}
							else
							{
								manager.GoUp(apiResponse.response.leaderboard.user, apiResponse.response.leaderboard.opponent);
							}
						}
					}
					else
					{
						bool showPopup = false;
						EnvironmentType environment = EnvironmentType.StandardPub;
						
						// The stored flag for a location is compared with its current
						// availability. The first time rome is true, the stored 0 reads as false,
						// so they differ: 1 is written and the Rome popup opens. Later responses
						// match and skip it. Beijing is checked only when Rome did not trigger.
						if((PlayerPrefs.GetInt(string.Format("LiveLocked_{0}", "rome"), 0) == 1) != SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails.rome)
						{
 							PlayerPrefs.SetInt(string.Format("LiveLocked_{0}", "rome"), 1);
							showPopup = true;
							environment = EnvironmentType.Rome;
						}				
						else if(showPopup == false && (PlayerPrefs.GetInt(string.Format("LiveLocked_{0}", "beijing"), 0) == 1) != SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails.beijing)
						{
 							PlayerPrefs.SetInt(string.Format("LiveLocked_{0}", "beijing"), 1);
							showPopup = true;
							environment = EnvironmentType.Beijing;
						}
						
						if(showPopup == true)
						{
													
							// The popup is shown first so GetCurrentPopup returns it, and then it
							// is set up for the chosen environment.
							SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(LocationOpenPrefab, true, true);
										
							LocationOpenedPopupManager manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as LocationOpenedPopupManager;
							manager.Config(environment);
						}
						
					}
					break;
				}
				default:
				{
					error = true;
					break;
				}
			}
		}
		
		// A failure goes back through RefreshPage, which retries unless offline, logging out or
		// _refreshing is still set.
		if(error == true)
			RefreshPage(false);
	}
	
	#endregion
}
