// Stand-in for Simple IAP System (SIS.IAPObject, SIS.IAPCurrency): one product of the shipped product list.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace SIS
{
	[Serializable]
	public class IAPObject
	{
		public string id;
		public string title;
		/// <summary>For the coin packs this is the number of coins (the game parses it).</summary>
		public string description;
		public ProductType type = ProductType.Consumable;
		/// <summary>Store price of a real-money product, e.g. "0.99"; empty for virtual products.</summary>
		public string realPrice;
		public string currencyCode;
		/// <summary>Prices in virtual currencies; empty for real-money products.</summary>
		public List<IAPCurrency> virtualPrice = new List<IAPCurrency>();
	}

	[Serializable]
	public class IAPCurrency
	{
		public string name;
		public int amount;
	}
}
