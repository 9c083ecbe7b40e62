/*
 * Handles store events for the darts app. Init must run to hook its handlers onto the SIS purchase
 * and shop events. A successful coin-pack purchase credits the pack's base amount plus a stored
 * bonus percentage. It may also switch off ads, shows a popup, and then refreshes the displayed
 * balance. Failures are shown as an error popup only when a menu manager exists.
 */
using SIS;
using UnityEngine;
using UnityEngine.Purchasing;

using I2.Loc;

public class DartsIAPListener : IAPListener {

	/// <summary>
	/// Each call adds another subscription to the static events, so the handlers run once per call
	/// made.
	/// </summary>
	public override void Init() {
		IAPManager.inventoryRequestFailedEvent += DartsHandleFailedInventory;
		IAPManager.purchaseSucceededEvent += DartsHandleSuccessfulPurchase;
		IAPManager.purchaseFailedEvent  += DartsHandleFailedPurchase;

		ShopManager.itemSelectedEvent += DartsHandleSelectedItem;
		ShopManager.itemDeselectedEvent += DartsHandleDeselectedItem;
	}

	/// <summary>
	/// Works even without a shop UI open. The item lookup is then skipped, the popup gets an empty
	/// name and no image, and analytics is not logged.
	/// </summary>
	public void DartsHandleSuccessfulPurchase(string id) {
		if(IAPManager.isDebug) {
			Debug.Log("HandleSuccessfulPurchase: " + id);
		}

		IAPObject iapKit = IAPManager.GetIAPObject(id);
		
		IAPItem iapItem = null;
		if(ShopManager.GetInstance()) {
			iapItem = ShopManager.GetIAPItem(id);
		}

		string packName = string.Empty;
		Sprite packImage = null;
		if (iapItem != null) {
			packName = iapItem.title.text;
			if (iapItem.icon) {
				packImage = iapItem.icon.sprite;
			}

			// Only non-consumable products are marked as owned on the item; coin packs can be
			// bought again.
			if (iapKit != null && iapKit.type != ProductType.Consumable) {
				//set this purchase to be been purchased
				iapItem.Purchased (true);
			}
		}

		if (iapItem != null) {
			SingletonMonoBehaviour<GameAnalytics>.Instance.LogRealPurchase (iapItem.productId, iapItem.currencyCode, iapItem.realPrice);
		}
		
		switch(id) {
			case "com.selrinia.darts2.pileofcoins":
			case "com.selrinia.darts2.bundleofcoins":
			case "com.selrinia.darts2.bagofcoins":
			case "com.selrinia.darts2.caseofcoins":
			case "com.selrinia.darts2.chestofcoins":
			case "com.selrinia.darts2.mountainofcoins":
				int percent = PlayerPrefs.GetInt(string.Format(Constants.FreePercentPref, id), 50);
				// The kit description must parse as an integer; it is the pack's base coin count.
				int originalPrice = int.Parse(iapKit.description);

				string message = ScriptLocalization.Get("General/CoinsAdded");
				if( PlayerPrefs.GetInt(string.Format(Constants.AdRemovePref, id), 0) == 1) {
					SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds = true;
					message = ScriptLocalization.Get("General/CoinsAddedAndAdsRemoved");
				}

				// Same arithmetic as the item display, with truncation; for example, a base of 333
				// at 50% credits 499 coins.
				int newTotal = (int)(originalPrice + (originalPrice * (percent / 100f)));
				DBManager.IncreaseFunds("coins", newTotal);

				ShowPopoverMessage(packName, packImage, string.Format(message, Utils.IntToFormattedString(newTotal, false)));
				break;
		}

		// Runs for every successful purchase, not only coin packs.
		SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance ();
	}

	private void ShowPopoverMessage(string packName, Sprite image, string text) {
		if (SingletonMonoBehaviour<MenuManager>.DoesInstanceExist ()) {
			SingletonMonoBehaviour<MenuManager>.Instance.CoinsPurchasedPopup(packName, image, text);
		}
	}
	
	private void DartsHandleFailedInventory(string error) {
		if (SingletonMonoBehaviour<MenuManager>.DoesInstanceExist ()) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (
				ScriptLocalization.Get ("General/Error"),
				error,
				ScriptLocalization.Get ("General/OK"), 
				null
				);
		}
	}
	
	private void DartsHandleFailedPurchase(string error) {
		if (SingletonMonoBehaviour<MenuManager>.DoesInstanceExist ()) {
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup (
				ScriptLocalization.Get ("General/Error"),
				error,
				ScriptLocalization.Get ("General/OK"), 
				null
				);
		}
	}

	private void DartsHandleSelectedItem(string id) {
		if(IAPManager.isDebug) {
			Debug.Log("Selected: " + id);
		}
	}

	private void DartsHandleDeselectedItem(string id) {
		if(IAPManager.isDebug) {
			Debug.Log("Deselected: " + id);
		}
	}
}
