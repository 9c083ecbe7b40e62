/*
 * Adds static virtual-currency helpers on top of the SIS database manager. Each helper looks up
 * the item and the player's balances, then checks prices against those balances.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SIS;

public class DartsDBManager : DBManager {
	public static bool VerifyVirtualPurchaseById(string id) {
		IAPObject kit = IAPManager.GetIAPObject (id);
		return VerifyVirtualPurchase (kit);
	}

	/// <summary>
	/// Returns the amount of the first price entry whose currency the player has a balance for, or
	/// −1 if none match.
	/// </summary>
	public static int GetVirtualPriceById(string id) {
		IAPObject iap = IAPManager.GetIAPObject (id);
		Dictionary<string, int> currencies = GetAllCurrencies ();
		
		for(int i = 0; i < iap.virtualPrice.Count; ++i) {
			IAPCurrency ic = iap.virtualPrice[i];
			
			if(currencies.ContainsKey(ic.name)) {
				return ic.amount;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Returns false as soon as any price in a held currency exceeds the balance. Prices in
	/// currencies the player has no entry for are skipped, so an item with no matching entries
	/// counts as affordable.
	/// </summary>
	public static bool CanAffordPurchaseById(string id) {
		IAPObject kit = IAPManager.GetIAPObject (id);
		Dictionary<string, int> currencies = GetAllCurrencies ();
		for(int i = 0; i < kit.virtualPrice.Count; ++i) {
			IAPCurrency ic = kit.virtualPrice[i];
			if(currencies.ContainsKey(ic.name)) {
				if(ic.amount > currencies[ic.name]) {
					return false;
				}
			}
		}

		return true;
	}

	public static bool SpendCurrency(string currency, int price) {
		// This function will return false if the user's funds are too low to spend
		Dictionary<string, int> currencies = GetAllCurrencies ();

		if (currencies.ContainsKey(currency)) {
			if(price > currencies[currency]) {
				return false;
			}
		}

		((DartsDBManager)instance).gameData["Currency"][currency].AsInt -= price;
		return true;
	}
}
