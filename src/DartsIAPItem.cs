/*
 * Shows one coin pack in the shop with its bonus percentage, total coin value, highlight state and
 * ad-removal badge. The base coin amount is read from the item's description text.
 */
using SIS;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class DartsIAPItem : IAPItem {

	public Color NormalColour;
	public Color HighlightColour;
	public Image Background;
	public Text PercentFreeText;
	public Text TotalValueText;
	public GameObject HighlightItem;
	public GameObject ExtraFree;
	public GameObject RemovesAds;

	private CoinsOverlayManager _manager;

	public override void Init(IAPObject obj) {
		base.Init (obj);

		// If the current overlay is not a CoinsOverlayManager, the "as" cast gives null, and
		// Purchase depends on this field.
		_manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentOverlay () as CoinsOverlayManager;

		RemovesAds.SetActive( !SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds &&  PlayerPrefs.GetInt(string.Format(Constants.AdRemovePref, productId), 0) == 1 );

		int percent = PlayerPrefs.GetInt (string.Format (Constants.FreePercentPref, productId), 50);
		if (percent == 0) {
			ExtraFree.SetActive (false);
		}

		if (percent >= 100) {
			Background.color = HighlightColour;
			HighlightItem.SetActive (true);
		} else {
			Background.color = NormalColour;
			HighlightItem.SetActive (false);
		}

		// description.text must hold a plain integer at this point. It is overwritten with the
		// formatted amount below, so calling Init a second time would fail to parse.
		int originalPrice = int.Parse(description.text);

		PercentFreeText.text = string.Format (ScriptLocalization.Get ("CoinOverlay/CoinOverlay_FreePercent"), percent.ToString ());
		// The bonus is added and the result truncated; for example, 1000 coins at the default 50%
		// shows 1500.
		int newTotal = (int)(originalPrice + (originalPrice * (percent / 100f)));
		TotalValueText.text = Utils.IntToFormattedString (newTotal, true);
		description.text = Utils.IntToFormattedString (originalPrice, true);
	}

	public override void Purchase () {
		// Blocks the overlay before the purchase flow starts.
		_manager.BlockUI ();
		base.Purchase ();
	}
}
