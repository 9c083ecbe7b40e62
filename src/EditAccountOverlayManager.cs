/*
 * Lets the user edit their username, email, password and profile picture, checks the fields and
 * writes the results to the shared UserProfile singleton. PageActive fills the fields from the
 * profile and subscribes to NativeToolkit's image-pick and camera events, which keep the chosen
 * texture in _currentImage. PageInactive removes those handlers. ApplyChanges_OnClick checks the
 * fields and stores each value that passes. If nothing failed, it subscribes UserProfileChanged,
 * calls SyncProfile and shows a loading message. UserProfileChanged then shows a confirmation
 * whose OK button closes the page. Offline profiles hide the online-only controls and skip the
 * email and password checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Crosstales.BadWord;
using I2.Loc;

public class EditAccountOverlayManager : BasicOverlayManager 
{
	public RectTransform ProfilePicturePopup;
	public GameObject[] OnlineOnly;
	public ImageLoader ProfilePicture;
	public InputField UsernameText;
	public InputField EmailText;
	public InputField PasswordText;
	public InputField ConfirmPasswordText;
	/// <summary>
	/// Holds the texture picked or shot while this page is open. Null means the picture was not
	/// changed, so ApplyChanges_OnClick skips the image step.
	/// </summary>
	Texture2D _currentImage;
	public override void PageActive ()
	{
		base.PageActive ();
		NativeToolkit.OnImagePicked += ImagePicked;
		NativeToolkit.OnCameraShotComplete += CameraShotComplete;
		ProfilePicture.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
		UsernameText.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		if(SingletonMonoBehaviour<UserProfile>.Instance.Offline){
			foreach(GameObject obj in OnlineOnly)
				obj.SetActive(false);
		}else{
			EmailText.text = SingletonMonoBehaviour<UserProfile>.Instance.Email;
		}
	}
	public override void PageInactive ()
	{
		base.PageInactive ();
		// This handler is added only in ApplyChanges_OnClick after a successful check, and
		// removing it here stops a closed page from reacting to later profile changes.
		UserProfile.userProfileChanged -= UserProfileChanged;
		NativeToolkit.OnImagePicked -= ImagePicked;
		NativeToolkit.OnCameraShotComplete -= CameraShotComplete;
	}
	public void ChangeProfilePicture_OnClick ()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup (ProfilePicturePopup, true, true);
	}
	public void ApplyChanges_OnClick ()
	{
		bool isError = false;
		bool isProfane = false;
		string errorMessage = string.Empty;
		// Each missing field appends its localized name plus ", " to errorMessage. For example, a
		// missing username and email give "A, B, ", which is trimmed before it is shown.
		if(string.IsNullOrEmpty(UsernameText.text)){
			isError = true;
			errorMessage += ScriptLocalization.Get ("Login/Login_UserMissing") + ", ";
		} else if (BadWordManager.Contains (UsernameText.text)) {
			isProfane = true;
			isError = true;
		} else {
			SingletonMonoBehaviour<UserProfile>.Instance.Username = UsernameText.text;
		}
		if(!SingletonMonoBehaviour<UserProfile>.Instance.Offline){
			if(string.IsNullOrEmpty(EmailText.text)){
				isError = true;
				errorMessage += ScriptLocalization.Get ("EditAccount/EditAccount_EmailMissing") + ", ";
			}else{
				SingletonMonoBehaviour<UserProfile>.Instance.Email = EmailText.text;
			}
			// An error is raised when only one of the two password fields is filled. When both are
			// empty they compare equal, so the final branch stores the empty text as the password.
			if(!string.IsNullOrEmpty(PasswordText.text) && string.IsNullOrEmpty(ConfirmPasswordText.text)){
				isError = true;
				errorMessage += ScriptLocalization.Get ("EditAccount/EditAccount_ConfirmPassMissing") + ", ";
			}else if(string.IsNullOrEmpty(PasswordText.text) && !string.IsNullOrEmpty(ConfirmPasswordText.text)){
				isError = true;
				errorMessage += ScriptLocalization.Get ("EditAccount/EditAccount_PassMissing") + ", ";
			}else if(!PasswordText.text.Equals(ConfirmPasswordText.text)){
				isError = true;
				// Unlike the other checks, the mismatch popup is shown here, while the fields are
				// still being checked.
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get ("General/Error"),errorMessage,ScriptLocalization.Get ("General/OK"),null,ScriptLocalization.Get ("EditAccount/EditAccount_PasswordMismatch"),string.Empty,null);
			}else{
				SingletonMonoBehaviour<UserProfile>.Instance.Password = PasswordText.text;
			}
		}
		if(_currentImage != null){
			byte[] imageData = _currentImage.EncodeToPNG();
			// Offline, the PNG is stored as base64 in PlayerPrefs, and both avatar URLs are set to
			// that same key. Online, the raw bytes are placed in ImageData for SyncProfile to
			// send.
			if(SingletonMonoBehaviour<UserProfile>.Instance.Offline == true){
				string encodedTexture = Convert.ToBase64String(imageData);
				PlayerPrefs.SetString("LocalUserProfile",encodedTexture);
				SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL = "LocalUserProfile";
				SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL = "LocalUserProfile";
			}else{
				SingletonMonoBehaviour<UserProfile>.Instance.ImageData = imageData;
			}
		}
		if(!isError){
			// The handler is subscribed before SyncProfile so that a change event raised during
			// that call is still handled.
			UserProfile.userProfileChanged += UserProfileChanged;
			SingletonMonoBehaviour<UserProfile>.Instance.SyncProfile();
			SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(ScriptLocalization.Get ("EditAccount/Updating"));
		}else{
			//if we did set a bad name, show inappropriate language message
			if (isProfane) {
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (ScriptLocalization.Get ("General/Error"), string.Empty, ScriptLocalization.Get ("General/OK"), null, ScriptLocalization.Get ("EditAccount/EditAccount_Inappropriate"), string.Empty, null);
			} else {
				//otherwise, some required fields were not set
				errorMessage = errorMessage.Trim (' ');
				// Trimming the spaces first and then the commas removes the trailing ", ", so "A,
				// B, " becomes "A, B".
				errorMessage = errorMessage.Trim (',');
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (ScriptLocalization.Get ("General/Error"), errorMessage, ScriptLocalization.Get ("General/OK"), null, ScriptLocalization.Get ("EditAccount/EditAccount_MissingFields"), string.Empty, null);
			}

		}
	}
	void UserProfileChanged ()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
		SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get ("EditAccount/Updated"),ScriptLocalization.Get ("EditAccount/UpdateMessage"),ScriptLocalization.Get ("General/OK"),ClosePage,string.Empty,string.Empty,null);	
	}
	/// <summary>
	/// Closes the source-picker popup. A null texture leaves the current preview and _currentImage
	/// unchanged.
	/// </summary>
	void CameraShotComplete (Texture2D tex, string path)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup (true);
		if(tex != null){
			ProfilePicture.SetImage(tex);
			_currentImage = tex;
		}
	}
	/// <summary>
	/// Works the same way as CameraShotComplete, but for images chosen from the device picker.
	/// </summary>
	void ImagePicked (Texture2D tex, string path)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup (true);
		if(tex != null){
			ProfilePicture.SetImage(tex);
			_currentImage = tex;
		}
	}
	/// <summary>
	/// Used as the OK callback of the success popup. It clears the loading indicator and the popup
	/// before closing the overlay.
	/// </summary>
	public void ClosePage ()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(true);
		CloseOverlay();
	}
}
