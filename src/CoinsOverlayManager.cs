/*
 * Coin-store overlay that shows the user's balance and offers coin purchases or a rewarded video
 * ad. Start subscribes to purchase and balance events, and OnDestroy removes the same three
 * handlers, so the subscriptions last exactly as long as this object.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SIS;

public class CoinsOverlayManager : BasicOverlayManager
{

	public GameObject ViewAdsItem;

	public Text BalanceText;

	public override void Start()
	{
		base.Start();
		
		IAPManager.purchaseSucceededEvent += UnblockUI;
        IAPManager.purchaseFailedEvent += UnblockUI;
		IAPManager.GetInstance().OnLevelWasLoaded(-1);
		UserProfile.balanceUpdated += BalanceUpdated;
		// Fills BalanceText right away instead of waiting for the first balanceUpdated event.
		BalanceUpdated();
	}

	public void OnDestroy()
	{
		IAPManager.purchaseSucceededEvent -= UnblockUI;
		IAPManager.purchaseFailedEvent -= UnblockUI;
		UserProfile.balanceUpdated -= BalanceUpdated;
	}

	
	public void WatchAd_OnClick()
	{
		SingletonMonoBehaviour<GameAnalytics>.Instance.LogEvent("Ads", "CoinStore");
		// The reward comes from the AdCoins pref that the splash page stores from the server, or
		// 15 if it was never set.
		AdManager.RequestAndShowVideoAd(PlayerPrefs.GetInt("AdCoins",15));
		
	}
	public void BlockUI()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(ScriptLocalization.Get("CoinOverlay/Purchasing"));
	}
	
	/// <summary>
	/// Both purchase outcomes hide the blocker that BlockUI shows; the string argument is not used.
	/// </summary>
	public void UnblockUI(string ignore)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
	}
	
	void BalanceUpdated()
	{
		BalanceText.text = Utils.IntToFormattedString(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Balance);
	}
	
}
