/*
 * Page for starting a turn-based game against one opponent, found by username, by smart match or
 * from the friends list. Each route first sets GameModeManager to turn-based players, ranked only
 * for smart match. Network lookups run as NetworkEngine coroutines under a data-loading screen and
 * all finish in GetPlayerDetailsResponseHandler, which stores the opponent and moves to the
 * Summary page on success, or shows an error popup.
 */
using UnityEngine;
using Newtonsoft.Json;

public class SocialCreateGameMenuManager : BasicMenuManager
{
	public RectTransform Summary;

	public GameObject FriendsButton;

	public override void Start()
	{
		base.Start();

		// The friends route is offered only when the friends list has at least one entry.
		FriendsButton.SetActive(ChatManager.Instance.GetFriendsList(false).Count > 0);
	}

	public void FindByUsername_OnClick(RectTransform friendPopup)
	{
		GameModeManager.Instance.IsRanked = false;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Turnbased;
		MenuManager.Instance.ShowPopup(friendPopup);
		var getFriendPopup = MenuManager.Instance.GetCurrentPopup() as FindByUsernamePopupManager;
		// The popup gets this page, so it is configured against the page that will handle the
		// found player.
		getFriendPopup.Config(this);
	}

	public void SmartMatch_OnClick()
	{
		GameModeManager.Instance.IsRanked = true;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Turnbased;
		MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Social_Create/SocialCreate_FindingPlayer"));
		// Half the prize is sent with the request, e.g. a Prize of 100 sends 50.
		StartCoroutine(NetworkEngine.Instance.SmartMatch(GameModeManager.Instance.Prize / 2, GetPlayerDetailsResponseHandler));
	}

	public void Friends_OnClick(RectTransform nextPage)
	{
		GameModeManager.Instance.IsRanked = false;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Turnbased;
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Turnbased;
		// The new overlay is then cast to ManageFriendsManager and told to make a game, reporting
		// back to this page.
		MenuManager.Instance.ShowOverlay(nextPage);
		((ManageFriendsManager)MenuManager.Instance.GetCurrentOverlay()).MakeGame = true;
		((ManageFriendsManager)MenuManager.Instance.GetCurrentOverlay()).SocialCreateManager = this;
	}

	public void FindByUsername(string username)
	{
		MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Social_Create/SocialCreate_FindingPlayer"));
		StartCoroutine(NetworkEngine.Instance.GetPlayerByUsername(username, GetPlayerDetailsResponseHandler));
	}

	public void GotFriend()
	{
		GoToPage(Summary);
	}

	private void GetPlayerDetailsResponseHandler(Response response)
	{
		bool error = false;
		string message = string.Empty, code = string.Empty;

		MenuManager.Instance.HideDataLoading();
		// Loading and any popup on top are cleared without animation before the result is handled,
		// so an error popup opened below is the only one shown.
		MenuManager.Instance.ClosePopup(false);

		// A failed request shows a generic localized network message, not the server's.
		if (response.Error == true) //Fail "error": {"code": 20,"message": "Invalid User"}
		{
			error = true;
			message = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
			code = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
		}
		else
		{
			var getPlayerDetailsResponse = JsonConvert.DeserializeObject<GetPlayerDetailsResponse>(response.Body);

			// Code 0 means success; any other code is treated as failure and its message and
			// number are shown.
			switch (getPlayerDetailsResponse.error.code)
			{
				case 0: //Pass
                    GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(getPlayerDetailsResponse.response.User);
					GoToPage(Summary);
					break;
				default: //Fail
					error = true;
					message = getPlayerDetailsResponse.error.message;
					code = getPlayerDetailsResponse.error.code.ToString();
					break;
			}
		}

		if (error == true)
		{
			// The error code fills the ErrorCode template as the lower text, the server or network
			// message is the upper text, and OK closes with no action.
			MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), code), I2.Loc.ScriptLocalization.Get("General/OK"), null, message);
		}
	}
}
