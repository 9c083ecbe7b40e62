/*
 * Base for the social-game popups. ConfigurePopup fills in both players' names and avatars and the
 * last-update line, and keeps the turn and opponent records in protected fields that subclasses
 * and the profile button read later. Profile_OnClick shows a loading overlay and fetches the
 * opponent by uuid in a coroutine. GetPlayerResponseHandler hides the overlay, then either opens
 * the opponent's profile or shows an error popup. ConfigurePopup must run before any button is
 * pressed, because the handlers dereference _opponent.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// Social turns.
/// </summary>
public class SocialPopupBaseManager : BasicPopupManager {
    /// Player 1 (current user)'s details.
    [Header("Player 1")]
	public ImageLoader Player1Image;
	public Text Player1Username;
	
	[Header("Player 2")]
	public ImageLoader Player2Image;
	public Text Player2Username;
	
	[Header("General")]
	public Text Updated;

	/// <summary>
	/// Set only by ConfigurePopup; subclasses read these in their own overrides and button
	/// handlers.
	/// </summary>
	protected TurnsDetails _details;
	protected OpponentProfileDetails _opponent;

	/// <summary>
	/// Base Method to configure the display of any popup.
	/// </summary>
	/// <param name="details">Turn details.</param>
	/// <param name="opponent">Opponent details.</param>
	public virtual void ConfigurePopup(TurnsDetails details, OpponentProfileDetails opponent)
	{	
		_details  = details;
		_opponent = opponent;

		// details.updated goes into the localized format string unchanged.
		Updated.text = string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_PopupUpdated"), details.updated);

		Player1Image.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL;
        Player1Username.text  = SingletonMonoBehaviour<UserProfile>.Instance.Username;
		
		Player2Image.ImageURL = opponent.User.avatar;
		Player2Username.text  = opponent.User.username;
	}
	
	#region Networking Methods
	/// <summary>
	/// Method to call when the view profile button is pressed.
	/// </summary>
	public void Profile_OnClick()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Leaderboard/Leaderboard_GettingPlayer"));
		// The coroutine runs on this component, so it stops if the popup is deactivated before the
		// reply arrives. HideDataLoading in the handler is the counterpart of the ShowDataLoading
		// call above.
		StartCoroutine(NetworkEngine.Instance.GetPlayerById(_opponent.User.uuid, GetPlayerResponseHandler));
	}
	
	// Getting Opponent handler
	private void GetPlayerResponseHandler(Response response)
	{
		bool error = false;
		string errorHeader = string.Empty;
		string errorMessage = string.Empty;
		// Hidden before any branch, so the overlay is cleared on success and on both failure
		// paths.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
		
		if(response.Error)
		{
			error = true;
			errorHeader = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
			errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			GetPlayerDetailsResponse details = JsonConvert.DeserializeObject<GetPlayerDetailsResponse>(response.Body);
			// A zero code means success. For any other code, the server message becomes the popup
			// header and the code is formatted into the generic error body.
			if(details.error.code == 0)
			{
				// Stores the server's fresh copy of the player, converted by
				// Utils.ConvertOpponent, as the selected opponent before the profile page is
				// shown.
				GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(details.response.User);
				SingletonMonoBehaviour<MenuManager>.Instance.ShowPlayerProfile(false);
			}
			else
			{
				error = true;				
				errorHeader = details.error.message;
				errorMessage = details.error.code.ToString();
			}
		}
		
		if(error)
		{			
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorMessage), 
					                                        			  I2.Loc.ScriptLocalization.Get("General/OK"), 
					                                        			  null, 
					                                        			  errorHeader, string.Empty, null);	        						                                    
		}
	}
	#endregion
}
