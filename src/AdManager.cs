using System.Collections;
using UnityEngine;

/// <summary>
/// Ads for the game. This build has no ad network: it is a plain stand-in for one. No ad is shown;
/// banners and interstitials are only logged, and a rewarded video reports finished at once, which
/// credits its coins and shows the WatchedVideo popup. Players who bought ad removal get no banners
/// or interstitials.
/// </summary>
public class AdManager : SingletonMonoBehaviour<AdManager>
{
	[Header("Prefabs")]
	public RectTransform WatchedVideoPrefab;

	public int LocalGamesPlayed { get; set; }
	public int LiveGamesPlayed { get; set; }
	public int SocialGamesPlayed { get; set; }

	public bool BannerVisible { get; private set; }

	private AdsDetails _details;
	private bool _interstitialReady;

	// Games of each kind to play before the next interstitial, drawn between lower and upper.
	private int _localTarget, _liveTarget, _socialTarget;

	#region Banner

	public static void ShowBanner()
	{
		if (AdsRemoved()) return;

		Instance.BannerVisible = true;
		Debug.Log("Ads: banner shown");
	}

	public static void HideBanner()
	{
		if (!DoesInstanceExist() || !Instance.BannerVisible) return;

		Instance.BannerVisible = false;
		Debug.Log("Ads: banner hidden");
	}

	/// <summary>
	/// After a resume the banner is made again and shown only if the menu still has room for it.
	/// </summary>
	public static void CreateAndShowBanner()
	{
		if (SingletonMonoBehaviour<MenuManager>.Instance.AdsVisible())
		{
			ShowBanner();
		}
	}

	#endregion

	#region Interstitial

	public static void RequestInterstitialAd()
	{
		if (AdsRemoved()) return;

		Instance._interstitialReady = true;
		Debug.Log("Ads: interstitial loaded");
	}

	/// <summary>
	/// Shown back on the home page once enough games of one kind have been played since the last
	/// one; that kind's count then starts again.
	/// </summary>
	public static void ShowInsterstitialAd()
	{
		if (AdsRemoved() || !Instance._interstitialReady || Instance._details == null) return;

		AdManager ads = Instance;
		if (Due(ads._details.local, ads.LocalGamesPlayed, ads._localTarget))
		{
			ads.LocalGamesPlayed = 0;
			ads._localTarget = ads.NextTarget(ads._details.local);
		}
		else if (Due(ads._details.live, ads.LiveGamesPlayed, ads._liveTarget))
		{
			ads.LiveGamesPlayed = 0;
			ads._liveTarget = ads.NextTarget(ads._details.live);
		}
		else if (Due(ads._details.social, ads.SocialGamesPlayed, ads._socialTarget))
		{
			ads.SocialGamesPlayed = 0;
			ads._socialTarget = ads.NextTarget(ads._details.social);
		}
		else
		{
			return;
		}

		ads._interstitialReady = false;
		Debug.Log("Ads: interstitial shown");
	}

	#endregion

	#region Rewarded video

	/// <summary>
	/// Plays a rewarded video worth coins. Ad removal does not stop these, since the player asks
	/// for them.
	/// </summary>
	public static void RequestAndShowVideoAd(int coins)
	{
		Debug.Log("Ads: rewarded video requested for " + coins + " coins");
		Instance.StartCoroutine(Instance.PlayVideo(coins));
	}

	/// <summary>
	/// The video reports finished on the next frame, as the network's callback would.
	/// </summary>
	private IEnumerator PlayVideo(int coins)
	{
		yield return null;

		Debug.Log("Ads: rewarded video finished");

		SIS.DBManager.IncreaseFunds("coins", coins);
		SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();

		if (WatchedVideoPrefab != null)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(WatchedVideoPrefab);
			WatchedVideoPopupManager popup = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as WatchedVideoPopupManager;
			if (popup != null)
			{
				popup.Config(coins);
			}
		}
	}

	#endregion

	/// <summary>
	/// Settings from the server (or the offline defaults): for each kind of game whether
	/// interstitials run, and between how many games.
	/// </summary>
	public void ConfigureAds(AdsDetails details)
	{
		if (details == null) return;

		_details = details;
		_localTarget = NextTarget(details.local);
		_liveTarget = NextTarget(details.live);
		_socialTarget = NextTarget(details.social);
	}

	private static bool Due(AdsPlacementDetails placement, int played, int target)
	{
		return placement != null && placement.enabled && played >= target;
	}

	private int NextTarget(AdsPlacementDetails placement)
	{
		if (placement == null) return 0;

		return Random.Range(Mathf.Min(placement.lower, placement.upper), Mathf.Max(placement.lower, placement.upper) + 1);
	}

	private static bool AdsRemoved()
	{
		return SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds;
	}
}
