/*
 * Page listing games that are waiting on the opponent's turn. RefreshPage shows a loading blocker
 * and starts the waiting-games request. GetSocialWaitingGamesResponseHandler hides the blocker and
 * checks the reply. On success it goes back when the list is empty and otherwise rebuilds
 * TheirTurnsContainer through ConfigureGames. On failure it shows an error popup.
 */
using UnityEngine;
using Newtonsoft.Json;
using I2.Loc;

public class SocialTurnsMenuManager : BasicMenuManager
{
	[Header("Prefabs")]
	public GameObject TheirTurnsPrefab;
    
    [Header("Page")]
	public Transform TheirTurnsContainer;

	public override void RefreshPage(bool fromNotification)
	{
		base.RefreshPage(fromNotification);
        
        // Check Social
        SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(ScriptLocalization.Get("SocialMain/SocialMain_GettingGames"));
		StartCoroutine(NetworkEngine.Instance.GetSocialWaitingGames(GetSocialWaitingGamesResponseHandler));
	}

	/// <summary>
	/// Deletes PageContent children not tagged IgnoreElement and every child of
	/// TheirTurnsContainer, then adds one SocialPopupPanel per their_turns entry. Each panel is
	/// paired with its profile by uuid.
	/// </summary>
	void ConfigureGames(GetTheirTurnsResponseDetail gameDetails)
    {
        //Generic
        foreach (Transform child in PageContent) {
            //Do not remove specific objects
            if(child.tag != "IgnoreElement")
                GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in TheirTurnsContainer) {
            GameObject.Destroy(child.gameObject);
        }        
        
        //Their Turns
        foreach(TurnsDetails detail in gameDetails.their_turns)
        {
        	//Turn summary
			SocialPopupPanel panel = Instantiate(TheirTurnsPrefab).GetComponent<SocialPopupPanel>();
			
			// A null result from Find, when no profile matches, is passed to ConfigurePanel
			// unchanged.
			OpponentProfileDetails opponent = gameDetails.user_profiles.Find(p => p.User.uuid == detail.uuid);
			
            panel.ConfigurePanel(detail, opponent);

            panel.transform.SetParent(TheirTurnsContainer.transform, false);
        }
    }

    void GetSocialWaitingGamesResponseHandler(Response response)
    {
        bool ErrorOccurred = false;
        string errorMessage = string.Empty;
        string errorCode = string.Empty;
        
        // Hidden before any branch, so the blocker from RefreshPage closes on every outcome.
        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
        if(response.Error)
        {
            ErrorOccurred = true;
            errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            // The body is parsed only when the transport succeeded; a nonzero error.code then
            // counts as a failure.
            GetTheirTurnsResponse gamesResponse = JsonConvert.DeserializeObject<GetTheirTurnsResponse>(response.Body);
            if(gamesResponse.error.code != 0)
            {
                ErrorOccurred = true;
                errorMessage = gamesResponse.error.message;
                errorCode = gamesResponse.error.code.ToString();
            }
            else
            {
                // An empty their_turns list navigates back instead of leaving an empty page; the
                // list must be non-null here because Count is read directly.
                if(gamesResponse.response.their_turns.Count == 0)
                {
                    SingletonMonoBehaviour<MenuManager>.Instance.GoBack();
                }
                else
                {
                    ConfigureGames(gamesResponse.response);
                }
            }
        }
        
        //Error?
        if(ErrorOccurred)
        {
            // errorCode fills the localized ErrorCode template, and errorMessage becomes the
            // popup's detail text.
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"),
                                                                          string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode),
                                                                          ScriptLocalization.Get("General/OK"), null,
                                                                          errorMessage);
        }
    }        
}
