using UnityEngine;
using UnityEngine.UI;
using Crosstales.BadWord;

/// <summary>
/// A popup manager which is used to setup the username of a user.
/// </summary>
public class SetUsernamePopupManager : BasicPopupManager 
{
	public InputField Username;
	public Text Placeholder;
	
	
	/// <summary>
	/// Sets the hint shown in the empty name field; an empty submission later adopts this text as
	/// the username.
	/// </summary>
	public void Config(string placeholder)
	{
		Placeholder.text = placeholder;
	}

	/// <summary>
	/// Button used to set, store and sync the username.
	/// </summary>
	public void UseName_OnClick()
	{
		bool error = false;
	
		// An empty entry falls back to the placeholder, so the placeholder is never run through
		// the bad-word check.
		if(string.IsNullOrEmpty(Username.text))
		{
            SingletonMonoBehaviour<UserProfile>.Instance.Username = Placeholder.text;
		}
		else
		{
			if(BadWordManager.Contains(Username.text))
			{
				error = true;
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Empty, 
				                                        				      I2.Loc.ScriptLocalization.Get("General/OK"), 
				                                        				      null, 
				                                        				      I2.Loc.ScriptLocalization.Get("Login/Login_Inappropriate"), string.Empty, null); 
			}
			else
			{
                SingletonMonoBehaviour<UserProfile>.Instance.Username = Username.text;
			}
		}
		
		// Sync only runs when a name was actually assigned; a rejected name leaves the profile
		// unchanged.
		if(!error)
		{
            SingletonMonoBehaviour<UserProfile>.Instance.SyncUsername();
		}
	}
}
