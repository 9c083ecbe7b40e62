/*
 * Free-coins popup that checks UserProfile.FreeCoinsAvailable every second and shows either a
 * collect-now button or a countdown text. It also offers a video ad for the PlayerPrefs ad reward
 * (default 15). Collecting plays a sound, shows a coins effect and marks the coins collected on
 * UserProfile at once. After 0.3 seconds it replaces this popup with the coins-collected popup.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GiftsPopupManager : BasicPopupManager
{
    public RectTransform CoinsCollectedPrefab;
    public GameObject CollectNow;
    public GameObject CollectIn;
    public GameObject Coins;
    public Text CollectText;
    public Text AdCoinsText;

    public override void Start()
    {
        base.Start();
        AdCoinsText.text = string.Format(ScriptLocalization.Get("FreeCoins/FreeCoins_Coins"), PlayerPrefs.GetInt("AdCoins", 15));
        StartCoroutine(CountdownText());
    }

    public void WatchAd_OnClick()
    {
        GameAnalytics.Instance.LogEvent("Ads", "FreeCoins");
        AudioController.Play("Click");
        AdManager.RequestAndShowVideoAd(PlayerPrefs.GetInt("AdCoins", 15));
    }

    public void CollectCoins_OnClick()
    {
        AudioController.Play("CollectCash");
        Coins.SetActive(true);
        // The delay lets the coins effect show before this popup closes and the collected popup
        // opens.
        LeanTween.delayedCall(0.3f, () =>
        {
            MenuManager.Instance.ClosePopup(false);
            MenuManager.Instance.ShowPopup(CoinsCollectedPrefab, true, true);
            Coins.SetActive(false);
        });
        // Runs right away, before the delayed callback above fires.
        UserProfile.Instance.CollectCoins();
    }

    private IEnumerator CountdownText()
    {
        while (true)
        {
            // Checked again each second, so the view switches to collect-now while the popup stays
            // open.
            if (UserProfile.Instance.FreeCoinsAvailable)
            {
                CollectNow.SetActive(true);
                CollectIn.SetActive(false);
            }
            else
            {
                CollectNow.SetActive(false);
                CollectIn.SetActive(true);
                // Shows the localized label with LastCollectTime on a second line.
                CollectText.text = $"{ScriptLocalization.Get("FreeCoins/FreeCoins_CollectIn")}\n{UserProfile.Instance.LastCollectTime}";
            }
            yield return new WaitForSeconds(1.0f);
        }
    }
}
