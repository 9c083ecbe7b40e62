/*
 * Recent-opponents page that requests the player's recent opponents from the server each time it
 * becomes active. The response handler hides the loading blocker. It then either rebuilds
 * RecentPlayersContainer through ConfigureGames or shows an error popup with the server's message
 * or a localized network-failure message.
 */
using UnityEngine;
using Newtonsoft.Json;
using I2.Loc;

public class SocialRecentPlayersMenuManager : BasicMenuManager
{
	[Header("Prefabs")]
	public GameObject RecentPlayersPrefab;
    
    [Header("Page")]
	public Transform RecentPlayersContainer;

	public override void PageActive()
	{
		// The request starts on every activation, so the list is refetched each time the page
		// opens.
		base.PageActive();
        
        //Check Social
        StartCoroutine(NetworkEngine.Instance.GetSocialRecentPlayers(GetSocialRecentPlayersResponseHandler));
	}

	/// <summary>
	/// Clears PageContent except children tagged IgnoreElement, empties RecentPlayersContainer,
	/// then adds one SocialPopupPanel per recent_players entry. Each panel is paired with its
	/// profile by uuid.
	/// </summary>
	void ConfigureGames(GetRecentPlayersResponseDetail gameDetails)
    {
        //Generic
        foreach (Transform child in PageContent) {
            //Do not remove specific objects
            if(child.tag != "IgnoreElement")
                GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in RecentPlayersContainer) {
            GameObject.Destroy(child.gameObject);
        }        
        
        //Recent players
        foreach(TurnsDetails detail in gameDetails.recent_players)
        {
            //Recent player summary
			SocialPopupPanel panel = Instantiate(RecentPlayersPrefab).GetComponent<SocialPopupPanel>();
			
			// Find yields null when no profile matches, and ConfigurePanel receives that null.
			OpponentProfileDetails opponent = gameDetails.user_profiles.Find(p => p.User.uuid == detail.uuid);
			
            panel.ConfigurePanel(detail, opponent);

            panel.transform.SetParent(RecentPlayersContainer.transform, false);
        }
    }

    void GetSocialRecentPlayersResponseHandler(Response response)
    {
        bool ErrorOccurred = false;
        string errorMessage = string.Empty;
        string errorCode = string.Empty;
        
        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
        // A transport failure is reported with localized text and code, not with a parsed body.
        if(response.Error)
        {
            ErrorOccurred = true;
            errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            GetRecentPlayersResponse gamesResponse = JsonConvert.DeserializeObject<GetRecentPlayersResponse>(response.Body);
            // Code 0 means success and leads to ConfigureGames; any other code fills the popup
            // with the server's message and code.
            if(gamesResponse.error.code != 0)
            {
                ErrorOccurred = true;
                errorMessage = gamesResponse.error.message;
                errorCode = gamesResponse.error.code.ToString();
            }
            else
            {
                ConfigureGames(gamesResponse.response);
            }
        }
        
        //Error?
        if(ErrorOccurred)
        {
            // The code fills the localized ErrorCode template, and errorMessage is shown as the
            // popup's detail.
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"),
                                                                          string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode),
                                                                          ScriptLocalization.Get("General/OK"), null,
                                                                          errorMessage);
        }
    }        
}
