/*
 * Splash page that starts core managers, fetches startup settings from the server, stores them and
 * routes the user to login or home. TransitionIn waits for the engine splash, and after a 2 second
 * delay PageActive starts the managers and the init request. InitResponseHandler saves the server
 * settings in PlayerPrefs and on singleton managers. It then compares versions and either starts
 * UserProfile init or shows an update popup. PageInactive removes the login handlers that the
 * response handler subscribed.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using I2.Loc;

public class SplashMenuManager : BasicMenuManager
{
	/// <summary>
	/// Download URL from the init reply; UpdateNow_OnClick opens it.
	/// </summary>
	string _download;
	
	public override void PageActive()
	{
		base.PageActive();
		
		//Initialize Managers
        Utils.StartGameManager();
        // The managers start before the init request, whose handler configures AdManager and
        // initialises UserProfile.
        Utils.StartUserProfile();
        Utils.StartAdManager();
        
        //Init the Shop.
        Utils.SetShop(null);

        //Kick off Init
        StartCoroutine(NetworkEngine.Instance.Init(InitResponseHandler));
	}

	/// <summary>
	/// This empty override replaces the base Start; setup runs in PageActive after the splash
	/// delay.
	/// </summary>
	public override void Start()
	{
		//No Op on Start
	}

	public override void PageInactive()
	{
		// Removes the handlers added in InitResponseHandler; removing a handler that was never
		// added has no effect on a C# event.
		UserProfile.userLoggedIn -= UserLoggedInEventHandler;
		UserProfile.userLoginFailed -= UserLoginFailedEventHandler;
		base.PageInactive();
	}
    
	public override void TransitionIn(bool forward)
	{
		// Direction is ignored and no tween plays; activation comes only from the delayed call.
		StartCoroutine(WaitForUnitySplash());
	}
	
	private IEnumerator WaitForUnitySplash()
	{		
		// This waits a single 0.1 second step only while the engine splash is showing; the 2
		// second delayed call follows either way.
		if (Application.isShowingSplashScreen) {
			yield return new WaitForSeconds(0.1f);
		}

        // Delay before activating the page.
        LeanTween.delayedCall(2.0f, () =>
                                    {
                                        PageActive();
                                    }
        );
	}
	
	public override void TransitionOut(bool forward)
	{
		// Deactivates at once, with no exit animation.
		PageInactive();
	}

	void InitResponseHandler(Response response)
	{
		bool ErrorOccurred = false;
		// A transport error and a nonzero error.code both lead to the Init(true) branch at the
		// end.
		if(response.Error)
		{
			ErrorOccurred = true;
		}
		else
		{
			InitResponse LogResponse = JsonConvert.DeserializeObject<InitResponse>(response.Body);
			if(LogResponse.error.code != 0)
			{
				ErrorOccurred = true;
			}
			else
			{
				//Store the download url
				_download = LogResponse.response.download_url;

                //Shop Version and Config
                PlayerPrefs.SetString("ShopVersion", LogResponse.response.shop_version);
                // Only a non-empty shop_config replaces the null shop set in PageActive.
                if(!string.IsNullOrEmpty(LogResponse.response.shop_config))
                {
                    Utils.SetShop(LogResponse.response.shop_config);
                }
               
                //Nudge time, server version, coin rates, links and timeouts
                PlayerPrefs.SetInt("NudgeTime", LogResponse.response.nudge_time);
                PlayerPrefs.SetString("ServerVersion", LogResponse.response.server_version);
                PlayerPrefs.SetInt("HourlyCoins", LogResponse.response.hourly_coins_earned);
                PlayerPrefs.SetInt("AdCoins", LogResponse.response.ad_coins_earned);
                PlayerPrefs.SetString("ShareLink", LogResponse.response.share_url);
				PlayerPrefs.SetInt("MissedTurnsPref", LogResponse.response.missed_turns);
				PlayerPrefs.SetInt("TimeoutTimePref", LogResponse.response.timeout_time);
                PlayerPrefs.SetString("EveryplayLink", LogResponse.response.darts_tv_link);
				PlayerPrefs.SetString("AppleId", LogResponse.response.share_url);

				// Ads
                SingletonMonoBehaviour<AdManager>.Instance.ConfigureAds(LogResponse.response.ads);
				
				//Location
				SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails = LogResponse.response.location;
								
				//Networking
				NetworkEngine.Instance.serverURL = LogResponse.response.api_url;
				
				//Coin Packs
				foreach(CoinPack pack in LogResponse.response.coin_packs)
				{
					//Bonus
					PlayerPrefs.SetInt(string.Format("FreePercentPref_{0}",pack.product_id), pack.extra_free);
					
					//Ad Removal
					PlayerPrefs.SetInt(string.Format("AdRemovePref_{0}",pack.product_id), pack.remove_ads);
				}
								
			//Version check
			int comparisonResult = Utils.CompareVersion(CurrentBundleVersion.version, LogResponse.response.version);
			// A comparison result of 0 or above subscribes the login handlers and calls
			// Init(false); a negative result shows the update popup instead.
			if (comparisonResult >= 0)
                {
                    // Yes it is
                    // Check User
                    UserProfile.userLoggedIn += UserLoggedInEventHandler;
                    UserProfile.userLoginFailed += UserLoginFailedEventHandler;
                    SingletonMonoBehaviour<UserProfile>.Instance.Init(false);
                }
                else
                {
                    //No its not
                    SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/ErrorHeader"),
                    ScriptLocalization.Get("General/VersionSubError"),
                    ScriptLocalization.Get("General/UpdateNow"), UpdateNow_OnClick,
                    ScriptLocalization.Get("General/VersionError"),
                    ScriptLocalization.Get("General/UpdateLater"), UpdateLater_OnClick);
                }
			}
		}
	
		//Error?
		if(ErrorOccurred)
		{
			// The failure path subscribes the same handlers but calls Init(true).
			UserProfile.userLoggedIn += UserLoggedInEventHandler;
			UserProfile.userLoginFailed += UserLoginFailedEventHandler;
			//Check User
			SingletonMonoBehaviour<UserProfile>.Instance.Init(true);
		}
	}
	
	void UpdateNow_OnClick()
	{
        SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
		// Opens the download URL stored from the last successful init reply.
		Application.OpenURL(_download);
	}	
	
	void UpdateLater_OnClick()
	{
        SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
		// Choosing to update later marks the profile offline before going home.
		SingletonMonoBehaviour<UserProfile>.Instance.Offline = true;
        SingletonMonoBehaviour<MenuManager>.Instance.GoHome(true);
	}
	void UserLoggedInEventHandler()
	{
		// Only an unauthenticated user who is not offline goes to the login screen; every other
		// user goes home.
		if(SingletonMonoBehaviour<UserProfile>.Instance.Unauthed && !SingletonMonoBehaviour<UserProfile>.Instance.Offline)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(true);
		}
		else
		{
			SingletonMonoBehaviour<MenuManager>.Instance.GoHome(true);
		}
	}
	
	void UserLoginFailedEventHandler(string error, string message)
	{
		// Any login failure opens the login screen, whatever the error and message are.
		SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(true);
	}
}
