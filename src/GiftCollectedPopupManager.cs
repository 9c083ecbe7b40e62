/*
 * Free-coins popup shown after collecting. It reads the ad and hourly coin amounts from
 * PlayerPrefs (defaults 15 and 25) and shows the ad reward. Every second it rewrites the info text
 * with the last collect time and both amounts. The watch-ad button logs an analytics event and
 * requests a video ad for the ad amount.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GiftCollectedPopupManager : BasicPopupManager
{
    public Text AdCoinsText;
    public Text InfoText;

    private int _hourlyCoins;
    private int _adCoins;

    public override void Start()
    {
        base.Start();
        _adCoins = PlayerPrefs.GetInt("AdCoins", 15);
        _hourlyCoins = PlayerPrefs.GetInt("HourlyCoins", 25);
        AdCoinsText.text = string.Format(ScriptLocalization.Get("FreeCoins/FreeCoins_Coins"), _adCoins);
        // The loop never ends by itself; Unity stops it when the object is disabled or destroyed.
        StartCoroutine(CountdownText());
    }

    public void WatchAd_OnClick()
    {
        GameAnalytics.Instance.LogEvent("Ads", "FreeCoinsCollected");
        // Reads PlayerPrefs again here instead of using _adCoins.
        AdManager.RequestAndShowVideoAd(PlayerPrefs.GetInt("AdCoins", 15));
    }

    private IEnumerator CountdownText()
    {
        while (true)
        {
            InfoText.text = string.Format(ScriptLocalization.Get("FreeCoins/FreeCoinsCollected_Info"), UserProfile.Instance.LastCollectTime, _hourlyCoins, _adCoins);
            yield return new WaitForSeconds(1.0f);
        }
    }
}
