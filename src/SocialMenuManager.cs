/*
 * Main social page that lists the player's turn-based games and turns a chosen game into a
 * configured match. RefreshPage shows a loading blocker and starts the server request.
 * GetSocialGamesResponseHandler hides the blocker, then either rebuilds the lists through
 * ConfigureGames or shows an error popup. StartGame copies the game's mode, environment, prizes,
 * player types and turn details into GameModeManager, AwardsManager, GameManager and
 * SocialTurnManager. It then opens the game loading screen or a summary page.
 */
using SIS;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using Newtonsoft.Json;

public class SocialMenuManager : BasicMenuManager
{
	[Header("Prefabs")]
	public RectTransform SummaryPrefab;
	public GameObject YourTurnsPrefab;
	public GameObject TurnsWaitingPrefab;
	public GameObject RecentOpponentsPrefab;
	public GameObject SpacerPrefab;
    
    [Header("Page")]
	public Transform YourTurnsContainer;

    /// <summary>
    /// Game and opponent from the latest StartGame call, kept after it returns.
    /// </summary>
    TurnsDetails _detail;
    OpponentProfileDetails _opponent;

    public override void TransitionIn(bool forward)
    {
        base.TransitionIn(forward);
        
        // Only forward entry tilts _camera; RefreshPage tweens it to the same fixed angle.
        if(forward)
            LeanTween.rotateLocal(_camera, new Vector3(339,349,28), 1f).setEase(LeanTweenType.easeInOutQuad);
    }
    
    public override void RefreshPage(bool fromNotification)
    {
        base.RefreshPage(fromNotification);
        
        LeanTween.rotateLocal(_camera, new Vector3(339,349,28), 1f).setEase(LeanTweenType.easeInOutQuad);
        
        SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(ScriptLocalization.Get("SocialMain/SocialMain_GettingGames"));
		StartCoroutine(NetworkEngine.Instance.GetSocialGames(GetSocialGamesResponseHandler));
    }

    //SOCIAL MAIN
    public void NewGame_OnClick(RectTransform nextPage)
    {
        // Fresh details with first_turn set describe a new game, and clearing IsRematch drops
        // rematch state left from an earlier match.
        GameModeManager.Instance.CurrentTurnDetails = new TurnsDetails();
        GameModeManager.Instance.CurrentTurnDetails.first_turn = true;
        GameModeManager.Instance.IsRematch = false;
        GoToPage(nextPage);
    }

    public void StartGame(TurnsDetails details, OpponentProfileDetails opponent)
    {
        _detail = details;
        _opponent = opponent;
        
        //GameMode
        switch(details.game_type)
        {
            // The server's game_type picks the mode: "501" and "301" both choose X01 with that
            // start score, and any unlisted value leaves the previous mode selected.
            case "501":
                // The cast on the next line relies on CurrentGameMode already returning the X01
                // mode chosen here.
                GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
                ((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 501;
                break;
            case "301":
                GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
                ((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 301;
                break;
            case "atc":
                GameModeManager.Instance.SelectedGameMode = GameMode.GameModeClock;
                break;
            case "cricket":
                GameModeManager.Instance.SelectedGameMode = GameMode.GameModeCricket;
                break;
        }
        
        //Environment & Prizes
        EnvironmentManager.Instance.SelectedEnvironment = (EnvironmentType)details.environment;
        // The same won_xp and loss_xp values go to both GameModeManager and AwardsManager.
        GameModeManager.Instance.WonXP = details.won_xp;
        GameModeManager.Instance.LossXP = details.loss_xp;
        GameModeManager.Instance.Prize = details.prize;
        GameModeManager.Instance.IAPNameForRematch = details.iap_name_for_rematch;
        AwardsManager.Instance.WinBaseXP = details.won_xp;
        AwardsManager.Instance.LossBaseXP = details.loss_xp;

        GameModeManager.Instance.IsRanked = details.ranked;

        //Legs & Sets
        GameModeManager.Instance.LegsRequired = 1;
        // Together with the line above, this fixes every social match at one leg and one set on
        // both managers.
        GameModeManager.Instance.SetsRequired = 1;
        AwardsManager.Instance.ChosenSets = 1;
        AwardsManager.Instance.ChosenLegs = 1;
        
        //Players
        GameModeManager.Instance.SelectedPlayerType = PlayerType.Turnbased;
        GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
        GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(_opponent);

        GameModeManager.Instance.CurrentTurnDetails = _detail;

        // The starting player is 0 when turn_data is null and 1 when it holds data.
        SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = (details.turn_data == null) ? 0 : 1;
        SocialTurnManager.Instance.NewGame(details.game_token, details.sequence_number);
        
        // A game that is accepted or has no turn data goes straight to game loading; otherwise
        // SummaryPrefab opens first.
        if(details.game_accepted || details.turn_data == null)
            SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading(true, false);
        else
            SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(SummaryPrefab, true, true);                
    }


    /// <summary>
    /// Clears PageContent, keeping children tagged IgnoreElement, and empties YourTurnsContainer
    /// before rebuilding both. Unity's Destroy runs at the end of the frame, so old children still
    /// exist while the new ones are added.
    /// </summary>
    void ConfigureGames(GetGamesResponseDetail gameDetails)
    {
        //Generic
        foreach (Transform child in PageContent) {
            //Do not remove specific objects
            if(child.tag != "IgnoreElement")
                GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in YourTurnsContainer) {
            GameObject.Destroy(child.gameObject);
        }        
        
        if(gameDetails.their_turn_count > 0)
        {
            // A spacer and a count panel are added only for a nonzero count; for example,
            // their_turn_count 0 and recent_players_count 3 yield one spacer and a
            // recent-opponents panel.
            GameObject spacer = Instantiate(SpacerPrefab) as GameObject;
            spacer.transform.SetParent(PageContent.transform, false);
            
            //Waiting Games
            SocialCountPanel newCP = Instantiate(TurnsWaitingPrefab).GetComponent<SocialCountPanel>();
            newCP.CountText.text = gameDetails.their_turn_count.ToString();
            newCP.transform.SetParent(PageContent.transform, false);
        }
        if(gameDetails.recent_players_count > 0)
        {
            GameObject spacer = Instantiate(SpacerPrefab) as GameObject;
            spacer.transform.SetParent(PageContent.transform, false);
            
            //Recent Opponents
            SocialCountPanel recentSCP = Instantiate(RecentOpponentsPrefab).GetComponent<SocialCountPanel>();
            recentSCP.CountText.text = gameDetails.recent_players_count.ToString();
            recentSCP.transform.SetParent(PageContent.transform, false);
        }
        
        //Your Turns
        foreach(TurnsDetails detail in gameDetails.your_turns)
        {
            // Games that SocialTurnManager reports as pending are left out of the list.
            if(SocialTurnManager.Instance.IsTurnPending(detail.game_token))
                continue;
        
        	//Turn summary
			YourTurnsPanel panel = Instantiate(YourTurnsPrefab).GetComponent<YourTurnsPanel>();
			
			// Find returns null when no profile has this uuid, and that null is passed to
			// ConfigurePanel.
			OpponentProfileDetails opponent = gameDetails.user_profiles.Find(p => p.User.uuid == detail.uuid);
			
            panel.ConfigurePanel(detail, opponent);
			
            panel.transform.SetParent(YourTurnsContainer.transform, false);
        }
    }

    void GetSocialGamesResponseHandler(Response response)
    {
        bool ErrorOccurred = false;
        string errorMessage = string.Empty;
        string errorCode = string.Empty;

        // The blocker is hidden first, so it disappears on success and failure alike.
        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
        // A transport failure uses localized network-failure text; otherwise a nonzero error.code
        // in the parsed body supplies the message and code.
        if(response.Error)
        {
            ErrorOccurred = true;
            errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            GetGamesResponse gamesResponse = JsonConvert.DeserializeObject<GetGamesResponse>(response.Body);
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
            // The error code fills the localized ErrorCode template, and the message is passed as
            // the popup's detail text.
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"),
                                                                          string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode),
                                                                          ScriptLocalization.Get("General/OK"), null,
                                                                          errorMessage);
        }
    }        
}
