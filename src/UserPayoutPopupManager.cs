/*
 * Shows a payout popup. SetCashCount stores the cash and XP and builds a localized message.
 * Collect credits the coins locally and asks the server to record the collection. When the server
 * confirms, the XP is added, and the popup either closes or gives way to a level-up popup that
 * receives the previous XP.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using I2.Loc;
using SIS;

public class UserPayoutPopupManager : BasicPopupManager {

	public RectTransform LevelUpPrefab;

	public GameObject Particles;
	public GameObject CollectButton;
	public Text Message;
	int _cash;
	int _xp;
	
	/// <summary>
	/// count chooses the plural or singular message, and xp greater than 0 chooses the variant with
	/// XP. A count of 0 or less leaves the message empty. For example, count 3, cash 1500 and xp 0
	/// use UserPayoutMany_Message with 3 and the formatted 1500.
	/// </summary>
	public void SetCashCount (int cash, int count, int xp) {
		_cash = cash;
		_xp = xp;

		string message = string.Empty; 

		if (count > 1) {
			if (_xp > 0) {
				message = string.Format (ScriptLocalization.Get("UserPayout/UserPayoutMany_Message_XP"), count, Utils.IntToFormattedString(cash, false), _xp);	
			}
			else {
				message = string.Format (ScriptLocalization.Get("UserPayout/UserPayoutMany_Message"), count, Utils.IntToFormattedString(cash, false));
			}
		}
		else if (count == 1) {
			if (_xp > 0) {
				message = string.Format (ScriptLocalization.Get("UserPayout/UserPayout_Message_XP"), Utils.IntToFormattedString(cash, false), _xp);	
			}
			else {
				message = string.Format (ScriptLocalization.Get("UserPayout/UserPayout_Message"), Utils.IntToFormattedString(cash, false));
			}
		}
		
		Message.text = message;
	}

	public void Collect_OnClick () {
		Particles.SetActive(true);
		AudioController.Play("CollectCash");
		// After 0.1 s the server request starts and the button hides. The coins are added locally
		// without waiting for the response.
		LeanTween.delayedCall(0.1f, () => 
		{
			StartCoroutine(NetworkEngine.Instance.CollectPayout(CollectPayoutResponseHandler));
			CollectButton.SetActive(false);
			
			DBManager.IncreaseFunds("coins", _cash);
			SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
		});
	}

	private void CollectPayoutResponseHandler (Response response) {
		bool retry = false;

		if (response.Error == true) {
			retry = true;
		} else {
			EmptyResponse payoutResponse = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);

			switch (payoutResponse.error.code) {
			case 0:
				// Level-up is checked before the XP is added, and currXP keeps the old value to
				// pass as PrevXP.
				bool levelUp = AwardsManager.Instance.WillPlayerLevelUpWithXP(_xp);

				int currXP = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP;
				SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP += _xp;

				if (levelUp) {
					SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(false);
					SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.SetupItems();
					SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(LevelUpPrefab, true, true);
					LevelUpPopupManager levelUpManager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as LevelUpPopupManager;
					levelUpManager.PrevXP = currXP;
				}
				else {
					ClosePopup();
				}
				break;
			default:
				retry = true;
				break;
			}
		}		

		// Any failure repeats the collect request at once.
		if (retry == true) {
			StartCoroutine(NetworkEngine.Instance.CollectPayout(CollectPayoutResponseHandler));
		}
	}
}
