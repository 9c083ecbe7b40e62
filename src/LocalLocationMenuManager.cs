/*
 * Handles picking a location: if the player can afford it, the page records the environment and
 * purchase name, chooses that location's fixed AI opponent and opens the summary page. Otherwise
 * it offers a way to buy more coins.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LocalLocationMenuManager : BasicMenuManager {
	public RectTransform SummaryPrefab;

	public void LocationItem_OnClick (LocationItem item)
	{

        if(DartsDBManager.CanAffordPurchaseById(item.IAPName)) {

            EnvironmentManager.Instance.SelectedEnvironment = item.LocationName;
            GameModeManager.Instance.IAPNameForRematch = item.IAPName;
            // Prize is cleared here; the summary page sets it again from the entry fee.
            GameModeManager.Instance.Prize = 0;

            OpponentProfile aiOpponent = null;

            // Each of the three locations maps to one AI opponent; any other location leaves the
            // opponent null.
            switch(item.LocationName) {
			    case EnvironmentType.StandardPub:
				    aiOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(OpponentNamesEnum.pilot);
				    break;
			    case EnvironmentType.IrishPub:
				    aiOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(OpponentNamesEnum.wizard);
				    break;
			    case EnvironmentType.GracelandBar:
				    aiOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(OpponentNamesEnum.pressure);
				    break;
			}

			GameModeManager.Instance.SelectedOpponentType = OpponentType.AI;
			GameModeManager.Instance.SelectedOpponent = aiOpponent;

            MenuManager.Instance.GoToPage(SummaryPrefab);
		}
        else {
			// The "Buy more" button runs BuyMore, while the "No" button is given no action.
			MenuManager.Instance.ShowMessagePopup(
				ScriptLocalization.Get("General/InsufficientFundsHeader"),
				ScriptLocalization.Get("General/BuyMore"),
				ScriptLocalization.Get("General/No"),
				null,
				ScriptLocalization.Get("General/InsufficientFunds_Environment"),
				ScriptLocalization.Get("General/Yes"),
				BuyMore);
		}
	}

	/// <summary>
	/// The message popup is closed first, then the coins overlay is opened.
	/// </summary>
	void BuyMore() {
		MenuManager.Instance.ClosePopup();
		MenuManager.Instance.ShowCoinsOverlay();
	}
}
