/*
 * Login page: the login events are subscribed only while the page is active and removed in
 * PageInactive. A successful login goes to the home page. A failure shows an error popup that
 * offers offline play or another attempt.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LoginMenuManager : BasicMenuManager {
	
	public RectTransform LoginPopupPrefab;
	public GameObject FBButton;
	
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void PageActive ()
	{
		base.PageActive ();
		// Each PageActive adds one handler and the matching PageInactive removes it, so the
		// handlers do not pile up across visits.
		UserProfile.userLoggedIn += UserLoggedInEventHandler;
		UserProfile.userLoginFailed += UserLoginFailedEventHandler;
	}


	
	public override void PageInactive ()
	{
		base.PageInactive ();
		UserProfile.userLoggedIn -= UserLoggedInEventHandler;
		UserProfile.userLoginFailed -= UserLoginFailedEventHandler;
	}

	//========== event handlers
	public void LoginFacebook_OnClick() {
		SingletonMonoBehaviour<UserProfile>.Instance.LoginWithFacebook ();
	}
	
	public void LoginSydalor_OnClick() {
		MenuManager.Instance.ShowPopup(LoginPopupPrefab, true);
	}
	
	public void PlayOffline_OnClick() {
		// Init(true) starts the profile in offline mode.
		SingletonMonoBehaviour<UserProfile>.Instance.Init(true);
	}


	
	private void UserLoggedInEventHandler()
	{
		MenuManager.Instance.GoHome(true, true);
	}
	
	private void UserLoginFailedEventHandler(string errorCode, string message)
	{
		// The error code is formatted into the localized ErrorCode text. "Play offline" runs
		// PlayOffline_OnClick, while "Try again" only closes the popup with no action.
		MenuManager.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"), string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode),  ScriptLocalization.Get("Login/PlayOffline"), () => PlayOffline_OnClick(),  message, ScriptLocalization.Get("Login/TryAgain"), null);
	}
	
}
