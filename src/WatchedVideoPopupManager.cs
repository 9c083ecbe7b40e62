/*
 * Shows the popup that follows a rewarded video. Awake plays a coin sound and fills the texts from
 * the stored AdCoins amount, which defaults to 15. The watch button closes the popup and requests
 * another video ad for that amount.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class WatchedVideoPopupManager : BasicPopupManager {
	
	public Text PageInfo;
	public Text AdCoinsText;

	public override void Awake ()
	{
		base.Awake ();

		AudioController.Play("Coin award9");

		Config(PlayerPrefs.GetInt("AdCoins", 15));
	}

	public void Config (int coinAmount) {
		// AdCoinsText always shows the stored PlayerPrefs value, while PageInfo shows the
		// coinAmount argument.
		AdCoinsText.text = string.Format(ScriptLocalization.Get("FreeCoins/FreeCoins_Coins"), PlayerPrefs.GetInt("AdCoins", 15));
		PageInfo.text = string.Format (ScriptLocalization.Get("FreeCoins/AdWatch_Collect"), coinAmount);
	}

	public void WatchAd_OnClick () {
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(false);
		
		SingletonMonoBehaviour<GameAnalytics>.Instance.LogEvent("Ads", "WatchAgain");

		AdManager.RequestAndShowVideoAd(PlayerPrefs.GetInt("AdCoins", 15));
	}
}
