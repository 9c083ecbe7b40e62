using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Facebook.Unity;

public class MenuManager : SingletonMonoBehaviour<MenuManager>
{
	//Prefabs
	[Header("Prefabs")]
	public RectTransform SplashPagePrefab;
	public RectTransform HomePagePrefab, LoginPagePrefab, ResultsPagePrefab, SocialResultsPagePrefab, SocialHomePagePrefab;
	public RectTransform ProfilePopupPrefab;

	[Header("Message Box Prefabs")]
	public RectTransform GeneralMessagePrefab;
	public RectTransform CoinsOverlayPrefab;
	public RectTransform CoinsPurchasedPrefab;
	public RectTransform UsernamePrefab;

	public GameObject AdSpace;
	[Header("Containers")]
	public GameObject[] MenuItems, OverlayHideItems;
	public Header Header;
	public GameObject MenuContainer;
	public GameObject PopOverContainer;
	public GameObject OverlayContainer;
	public RectTransform OverlayFade;
	public LoadingOverlay LoadingScreen;
	public DataLoading DataLoading;
	public GameObject BackgroundDart;
	public ParticleSystem Strike;

	public static float TransitionSpeed = 0.2f;
	public static float OverlayTransitionSpeed = 0.4f;
	public static float PopupTransitionSpeed = 0.4f;
	public float OverlayAlpha = 0.8f;

	//Menu state
	private List<RectTransform> _menuBreadcrumb;
	private RectTransform _currentPage, _nextPage;

	//Overlay state
	private List<RectTransform> _overlayBreadcrumb;
	private RectTransform _currentOverlay, _nextOverlay;

	//Popup state
	private List<RectTransform> _popupBreadcrumb;
	private RectTransform _currentPopup, _nextPopup;

	//Menu refreshing
	private bool _dirtyPage = false;

	//Prevent animations from overlapping
	private bool _pageChanging = false, _loading = false, _overlayAnimating = false;

	public bool InGame { get; set; }
	public bool ApplicationPaused;

	public static bool CurrentPageDirty { set { Instance._dirtyPage = value; } get { return Instance._dirtyPage; } }

	public OnlineDetails Onlines { get; set; }

	public bool Menu_CanGoBack
	{
		// Home is added to the breadcrumb at startup, so a count of one means only that entry
		// remains and there is nothing to go back to.
		get { return _menuBreadcrumb.Count > 1; }
	}

	public LocationDetails LocationDetails { get; set; }

	protected override void Awake()
	{
		base.Awake();

		Utils.StartAudio();
		Utils.OpenAtlas();
	}

	public void ShowAds()
	{
		AdSpace.SetActive(true);
		AdManager.ShowBanner();
	}

	public void HideAds()
	{
		AdSpace.SetActive(false);
		AdManager.HideBanner();
	}

	public bool AdsVisible()
	{
		return AdSpace.activeInHierarchy;
	}

	private void Start()
	{
		Utils.StartGameManager();
		Utils.StartUserProfile();

		Utils.StartAdManager();

		UTNotifications.Manager.Instance.OnNotificationsReceived += onNotificationReceived;
		UTNotifications.Manager.Instance.OnNotificationClicked += onNotificationClicked;

		UserProfile.userDartChanged += DartUpdated;

		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		OverlayContainer.SetActive(true);
		MenuContainer.SetActive(true);

		//Init menu state
		_menuBreadcrumb = new List<RectTransform>();
		_overlayBreadcrumb = new List<RectTransform>();
		_popupBreadcrumb = new List<RectTransform>();

		//Force back to this page
		_menuBreadcrumb.Add(HomePagePrefab);

		//Init first page as splash, will be home/login and added into the menu manager
		_currentPage = Instantiate(SplashPagePrefab);
		// Names are copied from the prefab because the back-button check and the pages match on
		// name.
		_currentPage.name = SplashPagePrefab.name;
		_currentPage.SetParent(MenuContainer.transform, false);

		//Prevent some shenanigans with the depth of overlays
		_currentPage.SetAsFirstSibling();

		BasicMenuManager manager = _currentPage.GetComponent<BasicMenuManager>();
		manager.TransitionIn(true);
	}

	private void Update()
	{
		//Page, overlay, popup back buttons and quit dialog
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			//Only when we are not in game
			//Prevent events occurring while another menu loads
			if (!InGame && !_loading)
			{
				//Hierarchy of which probability of hitting back button
				if (_currentPopup != null)
				{
					ClosePopup();
				}
				else if (_currentOverlay != null)
				{
					CloseOverlay();
				}
				else if (_currentPage != null)
				{
					//on home page, back should ask to exit, otherwise go back a page
					if (_currentPage.name.ToLower().Contains("home"))
					{
						//Turn on the quit dialog
						ShowMessagePopup
						(
							I2.Loc.ScriptLocalization.Get("General/QuitApp"),
							I2.Loc.ScriptLocalization.Get("General/QuitAppLower"),
							I2.Loc.ScriptLocalization.Get("General/No"),
							null,
							I2.Loc.ScriptLocalization.Get("General/QuitAppUpper"),
							I2.Loc.ScriptLocalization.Get("General/Yes"),
							() =>
							{
								Application.Quit();
							}
						);
					}
					//Otherwise go back a page, only if we have somewhere to come back from
					else if (Menu_CanGoBack)
					{
						GoBack();
					}
				}
			}
		}
	}

	private void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}

	#region Menu Helpers

	public void SetMenuVisibility(bool visible)
	{
		foreach (GameObject item in MenuItems)
		{
			item.SetActive(visible);
		}
		if (visible == true)
		{
			// Showing the menu again always tears down the current game mode.
			GameModeManager.Instance.Teardown();
		}
	}

	public void ShowGameLoading(bool showGame, bool refresh = false)
	{
		_loading = true;
		LoadingScreen.SetGameLoading(true, showGame, refresh);
		AudioController.Play("chop");
	}

	public void HideGameLoading()
	{
		_loading = false;
		LoadingScreen.SetGameLoading(false, false, false);
		AudioController.Play("chop");
	}

	public void ShowDataLoading(string loadingText = "")
	{
		_loading = true;
		DataLoading.Show(loadingText);
	}

	public void HideDataLoading()
	{
		_loading = false;
		DataLoading.Hide();
	}

	public BasicMenuManager GetCurrentPage()
	{
		return _currentPage.GetComponent<BasicMenuManager>();
	}
	#endregion

	#region Pages

	/*
		Transition to a new page:
		- overlay the next page ontop of current page and slide it in
		- once at position, remove last page and next page becomes current
	*/
	public void GoToPage(RectTransform page, bool forward = true, bool animated = true)
	{
		// While a page transition runs, further calls are ignored, so the breadcrumb does not
		// change; MenuAnimationComplete clears the flag.
		if (_pageChanging == true) return;

		//Prevent this method running again whilst animating
		_pageChanging = true;

		//Add this page to breadcrumb
		_menuBreadcrumb.Add(page);

		//Create the new page
		_nextPage = Instantiate(page);
		_nextPage.name = page.name;
		_nextPage.SetParent(MenuContainer.transform, false);

		if (animated == true)
		{
			//Animate in the next page
			BaseMenuManager nextPageManager = _nextPage.GetComponent<BaseMenuManager>();
			nextPageManager.TransitionIn(forward);

			//Animate out the last page
			BasicMenuManager prevPageManager = GetCurrentPage();
			prevPageManager.TransitionOut(forward);
		}
		else
		{
			BaseMenuManager nextPageManager = _nextPage.GetComponent<BaseMenuManager>();
			nextPageManager.PageActive();

			BasicMenuManager prevPageManager = GetCurrentPage();
			prevPageManager.PageInactive();
		}
	}

	public void RefreshPage(bool fromNotification)
	{
		UTNotifications.Manager.Instance.SetBadge(0);

		// MenuItems[0] stands for the whole menu; while it is hidden in game, the page is not
		// refreshed.
		if (MenuItems[0].activeInHierarchy == true && _currentPage != null)
		{
			GetCurrentPage().RefreshPage(fromNotification);
		}
	}

	public void GoBack()
	{
		//Remove this page from breadcrumb
		_menuBreadcrumb.RemoveAt(_menuBreadcrumb.Count - 1);

		// The breadcrumb ends with the current page, so the page before it is the target; it is
		// removed too because GoToPage adds it back.
		RectTransform prevPage = _menuBreadcrumb[_menuBreadcrumb.Count - 1];
		//Remove this page from breadcrumb
		_menuBreadcrumb.RemoveAt(_menuBreadcrumb.Count - 1);

		GoToPage(prevPage, false);
	}

	#endregion
	public void GoSocialHome(bool forward = true, bool animated = false)
	{
		GoHome(forward, animated);
		GoToPage(SocialHomePagePrefab, forward, animated);
	}
	public void GoHome(bool forward = true, bool animated = false)
	{
		//Reset breadcrumb
		_menuBreadcrumb.Clear();

		//Close any overlays on the way to homepage
		CloseOverlay();
		// CloseOverlay shrinks the breadcrumb on each call while i grows, so this loop stops
		// early: with three overlays open, the animated close removes one, and this loop then
		// removes only one of the remaining two.
		for (int i = 0; i < _overlayBreadcrumb.Count; i++)
		{
			CloseOverlay(false);
		}

		//Close any popups on the way
		ClosePopup();
		// The same shrinking count applies here, so some popups can stay in the breadcrumb after
		// going home.
		for (int i = 0; i < _popupBreadcrumb.Count; i++)
		{
			ClosePopup(false);
		}

		GoToPage(HomePagePrefab, forward, animated);
	}

	public void LoginScreen(bool forward = true)
	{
		//Reset breadcrumb
		_menuBreadcrumb.Clear();

		//Close any overlays on the way to homepage
		CloseOverlay();
		for (int i = 0; i < _overlayBreadcrumb.Count; i++)
		{
			CloseOverlay(false);
		}

		GoToPage(LoginPagePrefab, forward, true);
	}

	#region Animating

	public void MenuAnimationComplete()
	{
		// Only the outgoing page is destroyed here, so the page managers must call this once each
		// transition finishes, or _pageChanging stays set and every later GoToPage is ignored.
		Destroy(_currentPage.gameObject);

		_currentPage = _nextPage;

		//Unlock animations
		_pageChanging = false;
	}

	#endregion

	#region Overlays

	public void ShowGameOverScreen()
	{
		ShowOverlay(ResultsPagePrefab, false);
	}

	public void ShowResultsScreen()
	{
		ShowOverlay(SocialResultsPagePrefab, false);
	}

	public void ShowOverlay(RectTransform overlay, bool forward = true, bool animated = true)
	{
		// A second ShowOverlay during an animation is dropped; callers that read GetCurrentOverlay
		// right after a call are then given the overlay already open.
		if (_overlayAnimating == true) return;

		//Prevent animation spam
		_overlayAnimating = true;
		AudioController.Play("woosh");
		ToggleOverlayItems(false);

		//Instantiate new overlay
		_currentOverlay = Instantiate(overlay);
		_currentOverlay.SetParent(OverlayContainer.transform, false);
		_currentOverlay.SetAsLastSibling();
		_currentOverlay.name = overlay.name;

		//Add to breadcrumb
		_overlayBreadcrumb.Add(_currentOverlay);

		//Play animation
		if (animated == true)
		{
			BaseMenuManager overlayManager = _currentOverlay.GetComponent<BaseMenuManager>();
			overlayManager.TransitionIn(forward);
		}
		else
		{
			BaseMenuManager overlayManager = _currentOverlay.GetComponent<BaseMenuManager>();
			overlayManager.PageActive();
		}
	}

	public void CloseOverlay(bool animated = true)
	{
		if (_overlayBreadcrumb.Count == 0) return;

		AudioController.Play("woosh");

		//Remove from breadcrumb
		_overlayBreadcrumb.RemoveAt(_overlayBreadcrumb.Count - 1);

		//Next overlay is new end of breadcrumb
		_nextOverlay = (_overlayBreadcrumb.Count == 0 ? null : _overlayBreadcrumb[_overlayBreadcrumb.Count - 1]);

		//Show any items we have hidden
		ToggleOverlayItems(true);

		if (animated == true)
		{
			//Play animation
			BaseMenuManager currentOverlayManager = _currentOverlay.GetComponent<BaseMenuManager>();
			currentOverlayManager.TransitionOut(false);
		}
		else
		{
			BaseMenuManager currentOverlayManager = _currentOverlay.GetComponent<BaseMenuManager>();
			currentOverlayManager.PageInactive();
		}
	}

	public void CloseAllOverlays()
	{
		CloseOverlay();
		for (int i = 0; i < _overlayBreadcrumb.Count; i++)
		{
			CloseOverlay(false);
		}
	}

	public void OverlayAnimationComplete(bool transitionOut)
	{
		_overlayAnimating = false;

		if (transitionOut == true)
		{
			//Destroy the closing overlay
			Destroy(_currentOverlay.gameObject);
			_currentOverlay = _nextOverlay;
			RefreshPage(false);
		}
	}

	public void ToggleOverlayItems(bool active)
	{
		if (InGame == true) return; //dont mess with whats shown ingame

		foreach (GameObject item in OverlayHideItems)
		{
			item.SetActive(active);
		}
	}

	public BasicOverlayManager GetCurrentOverlay()
	{
		//if no current overlay, return null
		if (_currentOverlay == null) return null;

		//Otherwise return overlay component (returns null if not valid)
		return _currentOverlay.GetComponent<BasicOverlayManager>();
	}

	#endregion

	#region Message Box

	public void ShowCoinsOverlay()
	{
		ShowOverlay(CoinsOverlayPrefab);
	}

	public void ShowMessagePopup(string title, string lowerMessage, string button1Message, Action button1Click = null, string upperMessage = "", string button2Message = "", Action button2Click = null)
	{
		ShowPopup(GeneralMessagePrefab);
		GeneralMessagePopupManager popup = _currentPopup.GetComponent<GeneralMessagePopupManager>();
		popup.ShowMessage(title, lowerMessage, button1Message, button1Click, upperMessage, button2Message, button2Click);
	}

	#endregion

	#region Popups

	public void ShowPopup(RectTransform popup, bool forward = true, bool animated = true)
	{
		//Instantiate new overlay
		_currentPopup = Instantiate(popup);
		_currentPopup.SetParent(PopOverContainer.transform, false);
		_currentPopup.SetAsLastSibling();
		_currentPopup.name = popup.name;
		// Starts at zero scale so the popup manager's transition can grow it; with animated false,
		// PageActive has to set the scale itself.
		_currentPopup.localScale = Vector2.zero;
		OverlayFade.gameObject.SetActive(true);

		//Add to breadcrumb
		_popupBreadcrumb.Add(_currentPopup);

		//Play animation
		if (animated == true)
		{
			BaseMenuManager manager = _currentPopup.GetComponent<BaseMenuManager>();
			manager.TransitionIn(forward);
		}
		else
		{
			BaseMenuManager manager = _currentPopup.GetComponent<BaseMenuManager>();
			manager.PageActive();
		}

		//Show fade
		LeanTween.color(OverlayFade, new Color(0, 0, 0, OverlayAlpha), PopupTransitionSpeed);
	}

	public void ClosePopup(bool animated = true)
	{
		if (_popupBreadcrumb.Count == 0) return;

		// The top popup is read back from the breadcrumb rather than from _currentPopup, which may
		// already point to the next popup after an earlier close.
		_currentPopup = _popupBreadcrumb[_popupBreadcrumb.Count - 1];

		//Remove from breadcrumb
		_popupBreadcrumb.RemoveAt(_popupBreadcrumb.Count - 1);

		//Next overlay is new end of breadcrumb
		_nextPopup = (_popupBreadcrumb.Count == 0 ? null : _popupBreadcrumb[_popupBreadcrumb.Count - 1]);

		//Hide fade if popups are empty
		if (_nextPopup == null)
		{
			LeanTween.color(OverlayFade, new Color(0, 0, 0, 0), PopupTransitionSpeed);
		}

		//Play animation
		if (animated == true)
		{
			BaseMenuManager manager = _currentPopup.GetComponent<BaseMenuManager>();
			manager.TransitionOut(false);
		}
		else
		{
			BaseMenuManager manager = _currentPopup.GetComponent<BaseMenuManager>();
			manager.PageInactive();
		}
	}

	public void CloseAllPopups()
	{
		// i grows while the count falls, so with four popups only two are closed.
		for (int i = 0; i < _popupBreadcrumb.Count; i++)
		{
			ClosePopup(false);
		}
	}

	public void PopupAnimationComplete(RectTransform closedPopup)
	{
		//Turn off fade if necessary
		if (_popupBreadcrumb.Count == 0)
		{
			OverlayFade.gameObject.SetActive(false);
		}

		//Destroy the closing overlay
		Destroy(closedPopup.gameObject);
		// A popup shown while this one was closing is the top of the breadcrumb, and stays.
		_currentPopup = (_popupBreadcrumb.Count == 0 ? null : _popupBreadcrumb[_popupBreadcrumb.Count - 1]);
	}

	public BasicPopupManager GetCurrentPopup()
	{
		//if no current overlay, return null
		if (_currentPopup == null) return null;

		//Otherwise return overlay component (returns null if not valid)
		return _currentPopup.GetComponent<BasicPopupManager>();
	}

	public void CoinsPurchasedPopup(string packName, Sprite image, string text)
	{
		CloseOverlay();
		ShowPopup(CoinsPurchasedPrefab);
		CoinsPurchasedPopupManager manager = _currentPopup.GetComponent<CoinsPurchasedPopupManager>();
		manager.PackName.text = packName;
		manager.Description.text = text;

		if (image != null)
		{
			manager.Icon.sprite = image;
		}
	}

	public void ShowUsernamePopup(string placeholder)
	{
		ShowPopup(UsernamePrefab);
		SetUsernamePopupManager manager = _currentPopup.GetComponent<SetUsernamePopupManager>();
		manager.Config(placeholder);
	}

	public void ShowPlayerProfile(bool player)
	{
		AudioController.Play("woosh");
		ShowPopup(ProfilePopupPrefab);
		var m = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as ProfilePopupManager;

		if (player)
			m.SetupForPlayer();
		else
			m.SetupForOpponent();

		// Hides the game-state overlay so it does not draw over the profile popup.
		GameManager.Instance.ToggleStateOverlay(false);
	}

	#endregion

	#region Unity Events
	void OnApplicationPause(bool pauseStatus)
	{
		ApplicationPaused = pauseStatus;

		//Resuming
		if (pauseStatus == false)
		{
			RefreshPage(false);

			//Perform any refresh
			if (SingletonMonoBehaviour<AdManager>.DoesInstanceExist() == true)
			{
				AdManager.CreateAndShowBanner();
			}

			//Sent facebook launch event
			if (FB.IsInitialized)
			{
				FBAppEvents.LaunchEvent();
			}
			else
			{
				// On first resume without an SDK, the launch event is sent from the init callback
				// instead.
				FB.Init(InitCallback);
			}
		}
	}
	#endregion

	#region Event Responders

	private void InitCallback()
	{
		FBAppEvents.LaunchEvent();
	}

	private void DartUpdated()
	{
		Strike.gameObject.SetActive(false);
		//Update background dartboard
		Utils.CreateUIDartFromJson(BackgroundDart.transform, SingletonMonoBehaviour<UserProfile>.Instance.DartJson);
		// Starts the dart at z 0.5 so the tween moves it to 0.096 over 0.5 seconds while it spins
		// 860 degrees, about 2.4 turns; the strike effect shows on arrival.
		BackgroundDart.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		AudioController.Play("trailer-hit", 100, 0.2f);
		LeanTween.moveLocalZ(BackgroundDart, 0.096f, 0.5f).setOnComplete(() =>
		{
			Strike.gameObject.SetActive(true);
		});
		LeanTween.rotateAroundLocal(BackgroundDart, Vector3.forward, 860f, 0.5f);
	}

	void onNotificationReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
	{
		//Handle notifications clicked when app is in foreground or running
		int i = 0;
		foreach (UTNotifications.ReceivedNotification receivedNotification in receivedNotifications)
		{
			// Notifications that arrive while paused are not queued; the app relies on the click
			// handler for those.
			if (ApplicationPaused == false) //Only if this method is running whilst in app
			{
				NotificationManager.Instance.QueueNotification(receivedNotification);
			}
			i += 1;
		}
		//Destroy all notifications
		UTNotifications.Manager.Instance.HideAllNotifications();

		RefreshPage(true);
	}

	void onNotificationClicked(UTNotifications.ReceivedNotification notification)
	{
		NotificationManager.Instance.UseNotification(notification);

		//Destroy all notifications
		UTNotifications.Manager.Instance.HideAllNotifications();

		RefreshPage(true);
	}
	#endregion
}
