/*
 * Loads the stored settings into the switches each time the overlay becomes active, and each
 * switch change is written straight back to PlayerPrefs, with audio switches also applied at once
 * through AudioController. The notifications switch instead changes UserProfile and raises a flag,
 * so the profile is synced only once, when the overlay closes. The buttons hand navigation to
 * MenuManager: they open further overlays and popups, go to the login screen or log out.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenuManager : BasicOverlayManager
{
	//Setting Items
	[Header("Settings Items")]
	public Toggle MusicToggle;
	public Toggle SFXToggle, CommentaryToggle, OutshotToggle, IgnoreChatToggle, NotificationsToggle;

	public Text GameVersionNumber, ServerVersionNumber;

	public GameObject LogoutContainer, SignupContainer;

	public RectTransform HelpPage;

	/// <summary>
	/// Set by the notifications switch and read in CloseOverlay to decide whether a profile sync is
	/// needed.
	/// </summary>
	private bool _notificationsChanged = false;

	public override void PageActive()
	{
		base.PageActive();

		//Set switch values
		MusicToggle.isOn = (PlayerPrefs.GetInt("MusicPref", 1) == 1);
		// A missing key reads as 1, so each switch starts on until the player has changed it.
		SFXToggle.isOn = (PlayerPrefs.GetInt("SFXPref", 1) == 1);
		CommentaryToggle.isOn = (PlayerPrefs.GetInt("CommentaryPref", 1) == 1);
		OutshotToggle.isOn = (PlayerPrefs.GetInt("OutshotPref", 1) == 1);
		// The ignore-chat switch is stored under the ShowChatPref key, which
		// ToggleIgnoreChat_OnValueChanged writes with the same 1/0 meaning.
		IgnoreChatToggle.isOn = (PlayerPrefs.GetInt("ShowChatPref", 1) == 1);

		NotificationsToggle.isOn = UserProfile.Instance.Notifications;

		//Display version numbers
		GameVersionNumber.text = I2.Loc.ScriptLocalization.Get("Settings/Settings_Version").Replace("{0}", CurrentBundleVersion.version);
		// Both lines fill the same localized template by replacing {0}; the server version comes
		// from PlayerPrefs rather than the build.
		ServerVersionNumber.text = I2.Loc.ScriptLocalization.Get("Settings/Settings_Version").Replace("{0}", PlayerPrefs.GetString("ServerVersion"));

		//Only show logout if logged in
		LogoutContainer.SetActive(!UserProfile.Instance.Offline);
		// Sign-up is the complement of logout: offline players see only sign-up, logged-in players
		// see only logout.
		SignupContainer.SetActive(UserProfile.Instance.Offline);
	}

	public override void CloseOverlay()
	{
		base.CloseOverlay();

		//Have we changed notifications and need to update profile
		if (_notificationsChanged == true)
		{
			// Runs after the base close, so any number of notification switch flips results in one
			// sync.
			UserProfile.Instance.SyncProfile();
		}
	}

	public void EditChat_OnClick(RectTransform editChat)
	{
		MenuManager.Instance.ShowOverlay(editChat);
	}

	public void EditAccount_OnClick(RectTransform editAccount)
	{
		MenuManager.Instance.ShowOverlay(editAccount);
	}

	public void Logout_OnClick()
	{
		UserProfile.Instance.Logout(string.Empty);
	}

	public void SignUp_OnClick()
	{
		MenuManager.Instance.LoginScreen(false);
	}

	public void ShowPopup_OnClick(RectTransform popup)
	{
		MenuManager.Instance.ShowPopup(popup);
	}

	//Toggles
	public void ToggleMusic_OnValueChanged(bool toggle)
	{
		AudioController.Play("switch");
		AudioController.EnableMusic(toggle);
		PlayerPrefs.SetInt("MusicPref", toggle ? 1 : 0);
	}

	public void ToggleSFX_OnValueChanged(bool toggle)
	{
		AudioController.SetCategoryVolume("sfx", toggle ? 1f : 0f);
		AudioController.SetCategoryVolume("ui", toggle ? 1f : 0f);
		PlayerPrefs.SetInt("SFXPref", toggle ? 1 : 0);
		// The click plays only when turning on, after the sfx and ui volumes are back at 1, so it
		// can be heard.
		if (toggle == true)
		{
			AudioController.Play("switch");
		}
	}

	public void ToggleCommentary_OnValueChanged(bool toggle)
	{
		AudioController.Play("switch");
		AudioController.SetCategoryVolume("commentary", toggle ? 1f : 0f);
		PlayerPrefs.SetInt("CommentaryPref", toggle ? 1 : 0);
	}

	public void ToggleOutshot_OnValueChanged(bool toggle)
	{
		AudioController.Play("switch");
		PlayerPrefs.SetInt("OutshotPref", toggle ? 1 : 0);
	}

	public void ToggleIgnoreChat_OnValueChanged(bool toggle)
	{
		AudioController.Play("switch");
		PlayerPrefs.SetInt("ShowChatPref", toggle ? 1 : 0);
	}

	//Always sync to profile when navigating away
	public void ToggleNotifications_OnValueChanged(bool toggle)
	{
		AudioController.Play("switch");
		_notificationsChanged = true;
		UserProfile.Instance.Notifications = toggle;
	}

	public void OpenURL_OnClick(string urlToOpen)
	{
		Application.OpenURL(urlToOpen);
	}

	public void ShowHelp_OnClick(string HelpInfo) {
		MenuManager.Instance.ShowOverlay(HelpPage);
		// ShowOverlay makes the new instance current, so GetCurrentOverlay returns it here and
		// showPage picks the help content named by HelpInfo.
		var helper = MenuManager.Instance.GetCurrentOverlay() as HelpOverlayManager;
		helper.showPage(HelpInfo);
	}

	public void Credits_OnClick(RectTransform creditsScreen)
	{
		MenuManager.Instance.ShowOverlay(creditsScreen);
	}
}
