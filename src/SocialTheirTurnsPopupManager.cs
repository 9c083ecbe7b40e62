/*
 * Popup for a social game waiting on the opponent. It shows the heading and score, plus a forfeit
 * or quit label depending on whether the game was accepted. It disables the nudge button while the
 * cooldown stored in PlayerPrefs has not passed since the last nudge. Each button plays a sound,
 * shows the loading overlay and starts a NetworkEngine coroutine keyed by the game token. The
 * matching handler hides the overlay and parses the body as QuitForfeitSocialGameResponse. On
 * success it closes the popup, refreshes the page and shows a result message; otherwise it shows
 * an error popup with the server message and code.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System;
using SIS;

/// <summary>
/// Popup manager for a social game waiting on the opponent's turn.
/// </summary>
public class SocialTheirTurnsPopupManager : SocialPopupBaseManager {
    /// <summary>
    /// The heading text.
    /// </summary>
    public Text Heading;

	/// <summary>
	/// The score text.
	/// </summary>
	public Text Score;

	/// <summary>
	/// The forfeit or quit text.
	/// </summary>
	public Text ForfeitGameText;

	public Button NudgeButton;


	/// <summary>
	/// Configuring the popup finished opponent.
	/// </summary>
	public override void ConfigurePopup(TurnsDetails details, OpponentProfileDetails opponent)
	{
		base.ConfigurePopup(details, opponent);

		// game_type is inserted straight into the localized heading.
		Heading.text = string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_Header"), _details.game_type);

		// Player one's score comes first: scores of 12 and 9 give "12 - 9".
		Score.text = string.Format("{0} - {1}", _details.player_one_score, _details.player_two_score);

		// An accepted game is forfeited and one not yet accepted is quit. ForfeitGame_OnClick
		// makes the same check, so the label always matches the request sent.
		if(_details.game_accepted)
		{
			ForfeitGameText.text = I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_PopupForfeit");
		}
		else
		{
			ForfeitGameText.text = I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_PopupQuit");
		}

        // last_nudge is a Unix timestamp in seconds, converted by Utils. secondsGone is how long
        // ago the last nudge was: a nudge 3600 seconds ago with a 7200-second cooldown keeps the
        // button disabled.
        DateTime epoc     = Utils.UnixTimeStampToDateTime (_details.last_nudge);
		double secondsGone = (DateTime.Now - epoc).TotalSeconds;

		// PlayerPrefs.GetInt returns 0 when the key is absent. The comparison below is then false
		// for any past nudge, and the button is left untouched.
		int nudgeTime = PlayerPrefs.GetInt("NudgeTime");

		if( secondsGone < nudgeTime )
		{
			NudgeButton.interactable = false;

            TimeSpan nudgeSpan = TimeSpan.FromSeconds(nudgeTime);

            // Replaces the base class's update text with the whole cooldown length in hours: 7200
            // seconds gives 2.
            Updated.text = string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_PopupNudgeIn"), nudgeSpan.TotalHours);
		}
    }


    #region Button Press Methods
    /// <summary>
    /// Method to call when the nudge game button is pressed
    /// </summary>
    public void Nudge_OnClick()
    {
        AudioController.Play("Nudge");

        SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_Nudging"));
        // The game token identifies the game to the server; the reply goes to
        // NudgeGameResponseHandler.
        StartCoroutine(NetworkEngine.Instance.NudgeSocialGame(_details.game_token, NudgeGameResponseHandler));
    }

	/// <summary>
	/// Method to call when the forfeit game button is pressed
	/// </summary>
	public void ForfeitGame_OnClick()
	{
		AudioController.Play("Forfeit");

		// The same accepted check as in ConfigurePopup picks the forfeit or quit request, each
		// with its own loading text and handler.
		if(_details.game_accepted)
		{
            SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_Forfeiting"));
			StartCoroutine(NetworkEngine.Instance.ForfeitSocialGame(_details.game_token, ForfeitGameResponseHandler));
		}
		else
		{
            SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_Quitting"));
			StartCoroutine(NetworkEngine.Instance.QuitSocialGame(_details.game_token, QuitGameResponseHandler));
		}
	}
	#endregion



	#region Networking Methods
	/// <summary>
	/// Respond to quitting the game.
	/// </summary>
	public void QuitGameResponseHandler(Response response)
	{
		bool error = false;
		string errorHeader = string.Empty;
		string errorMessage = string.Empty;

		// Hidden first, so the overlay is cleared on every outcome.
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

		if(response.Error)
		{
            error = true;
            errorHeader = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
		else
		{
			QuitForfeitSocialGameResponse result = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);
			
			// A zero code means the quit succeeded. The returned coins are added to the local
			// "coins" fund and the shown balance is refreshed before the popup closes.
			if(result.error.code == 0)
			{
				DBManager.IncreaseFunds("coins", result.response.coins);
                SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
                
				// The popup is closed and the page refreshed before the message is shown, so the
				// result popup appears on the refreshed page.
				SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(false);
				SingletonMonoBehaviour<MenuManager>.Instance.RefreshPage(false);


				// The credited coin amount is formatted into the quit message body.
				SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_QuitHeader"), 
					                                                          string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_QuitBody"), result.response.coins),
					                                                          I2.Loc.ScriptLocalization.Get("General/OK"),
					                                                          null,
					                                                          string.Empty, string.Empty, null);
				

			}
			else
			{
				// For a non-zero code, the server's message becomes the header and the code is
				// formatted into the generic error body.
				error = true;	
				errorHeader = result.error.message;
				errorMessage = result.error.code.ToString();
			}
		}

		if(error)
		{
            // Network failures show localized texts; server errors show the server's own message
            // and code.
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorMessage), 
			                                        I2.Loc.ScriptLocalization.Get("General/OK"), 
			                                        null, 
                                                    errorHeader, string.Empty, null);                                        
		}
	}
    
	/// <summary>
	/// Respond to forfeiting the game.
	/// </summary>
	private void ForfeitGameResponseHandler(Response response)
	{
		bool error = false;
		string errorHeader = string.Empty;
		string errorMessage = string.Empty;

        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

		if(response.Error)
		{
			error = true;
            errorHeader = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			QuitForfeitSocialGameResponse result = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);
			
			// A successful forfeit closes and refreshes like a quit, but result.response.coins
			// only goes into the message; no local funds or balance are changed here.
			if(result.error.code == 0)
			{
                SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(false);
                SingletonMonoBehaviour<MenuManager>.Instance.RefreshPage(false);

                SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_ForfeitHeader"), 
                                                                              string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_ForfeitBody"), result.response.coins),
                                                                              I2.Loc.ScriptLocalization.Get("General/OK"),
                                                                              null,
                                                                              string.Empty, string.Empty, null);
			}
			else
			{
				error = true;	
				errorHeader = result.error.message;
				errorMessage = result.error.code.ToString();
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

    /// <summary>
    /// Respond to nudging the opponent.
    /// </summary>
    private void NudgeGameResponseHandler(Response response)
    {
        bool error = false;
        string errorHeader = string.Empty;
        string errorMessage = string.Empty;

        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

        if (response.Error)
        {
            error = true;
            errorHeader = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            // Nudge replies are parsed with the same type as quit and forfeit replies; only
            // error.code and error.message are read.
            QuitForfeitSocialGameResponse result = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);

            switch (result.error.code)
            {
                case 0:
                    // On success the popup closes, the page refreshes, and the message names the
                    // opponent from _opponent.
                    SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(false);
                    SingletonMonoBehaviour<MenuManager>.Instance.RefreshPage(false);

                    SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_NudgedHeader"),
                                                                                  string.Format(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_NudgedBody"), _opponent.User.username),
                                                                                  I2.Loc.ScriptLocalization.Get("General/OK"),
                                                                                  null,
                                                                                  string.Empty, string.Empty, null);
                    break;
                // Code 2006 shows the server's message under the nudged header, leaves this popup
                // open and does not refresh the page.
                case 2006:
                    SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("SocialTurns/SocialTurns_NudgedHeader"), result.error.message,
                                                                                  I2.Loc.ScriptLocalization.Get("General/OK"),
                                                                                  null,
                                                                                  string.Empty, string.Empty, null);
                    break;
                // Any other code goes to the generic error popup below.
                default:
                    error = true;
                    errorHeader = result.error.message;
                    errorMessage = result.error.code.ToString();
                    break;
            }
        }

        if (error)
        {
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorMessage),
                                                    I2.Loc.ScriptLocalization.Get("General/OK"),
                                                    null,
                                                    errorHeader, string.Empty, null);
        }
    }

    #endregion
}
