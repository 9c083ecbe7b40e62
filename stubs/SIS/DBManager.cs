// Stand-in for Simple IAP System (SIS.DBManager): currencies and purchases kept for real, saved in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
	/// <summary>
	/// Local store of virtual currencies and purchases. The data is one JSON text in PlayerPrefs
	/// (<see cref="PrefsKey"/>): <c>{"Currency":{"coins":120},"Purchase":{"solo_single_opponent_2":1}}</c>.
	/// Currencies named in the product file start at their initial amount.
	/// </summary>
	public class DBManager : MonoBehaviour
	{
		public const string PrefsKey = "SISData";

		static DBManager _instance;

		/// <summary>The scene's DBManager (the game's DartsDBManager component).</summary>
		public static DBManager instance
		{
			get
			{
				if (_instance == null)
					_instance = FindObjectOfType<DBManager>();
				return _instance;
			}
		}

		/// <summary>The stored data; changes made through it are saved at once.</summary>
		public JSONNode gameData
		{
			get { return Load(); }
		}

		protected virtual void Awake()
		{
			if (_instance == null)
				_instance = this;
		}

		public static void IncreaseFunds(string currency, int amount)
		{
			JSONNode node = Load()["Currency"][currency];
			node.AsInt += amount;
			Debug.Log("SIS: " + currency + " " + (amount >= 0 ? "+" : "") + amount + " = " + node.AsInt);
		}

		public static void SetFunds(string currency, int amount)
		{
			Load()["Currency"][currency].AsInt = amount;
			Debug.Log("SIS: " + currency + " set to " + amount);
		}

		public static int GetFunds(string currency)
		{
			JSONNode currencies = Load()["Currency"];
			return currencies.HasKey(currency) ? currencies[currency].AsInt : 0;
		}

		public static Dictionary<string, int> GetAllCurrencies()
		{
			JSONNode currencies = Load()["Currency"];
			Dictionary<string, int> result = new Dictionary<string, int>();
			foreach (string name in currencies.Keys)
				result[name] = currencies[name].AsInt;
			return result;
		}

		/// <summary>
		/// Charges the product's virtual price if every currency in it covers its amount, and records the
		/// purchase. False (nothing charged) when funds are short, the product is unknown or has no
		/// virtual price.
		/// </summary>
		public static bool VerifyVirtualPurchase(IAPObject obj)
		{
			if (obj == null)
			{
				Debug.LogWarning("SIS: virtual purchase of an unknown product refused");
				return false;
			}
			if (obj.virtualPrice == null || obj.virtualPrice.Count == 0)
			{
				Debug.LogWarning("SIS: " + obj.id + " has no virtual price");
				return false;
			}

			JSONNode data = Load();
			JSONNode currencies = data["Currency"];
			foreach (IAPCurrency price in obj.virtualPrice)
			{
				int funds = currencies.HasKey(price.name) ? currencies[price.name].AsInt : 0;
				if (price.amount > funds)
				{
					Debug.Log("SIS: " + obj.id + " refused, costs " + price.amount + " " + price.name + ", funds " + funds);
					return false;
				}
			}

			foreach (IAPCurrency price in obj.virtualPrice)
				currencies[price.name].AsInt -= price.amount;
			data["Purchase"][obj.id].AsInt += 1;

			Debug.Log("SIS: bought " + obj.id + " for " + PriceText(obj) + ", " + FundsText(currencies));
			return true;
		}

		/// <summary>Records a purchase made with real money (called by IAPManager when billing reports it paid).</summary>
		internal static void RecordPurchase(string id)
		{
			Load()["Purchase"][id].AsInt += 1;
		}

		internal static bool IsPurchased(string id)
		{
			JSONNode purchases = Load()["Purchase"];
			return purchases.HasKey(id) && purchases[id].AsInt > 0;
		}

		static JSONNode Load()
		{
			JSONNode data = JSONNode.Parse(PlayerPrefs.GetString(PrefsKey, string.Empty));
			JSONNode currencies = data["Currency"];
			foreach (IAPCurrency currency in IAPManager.Currencies)
			{
				if (!currencies.HasKey(currency.name))
					currencies[currency.name].AsInt = currency.amount;
			}
			data.Changed += () => Save(data);
			return data;
		}

		static void Save(JSONNode data)
		{
			PlayerPrefs.SetString(PrefsKey, data.ToString());
			PlayerPrefs.Save();
		}

		static string PriceText(IAPObject obj)
		{
			List<string> parts = new List<string>();
			foreach (IAPCurrency price in obj.virtualPrice)
				parts.Add(price.amount + " " + price.name);
			return string.Join(", ", parts.ToArray());
		}

		static string FundsText(JSONNode currencies)
		{
			List<string> parts = new List<string>();
			foreach (string name in currencies.Keys)
				parts.Add(name + " " + currencies[name].AsInt);
			return string.Join(", ", parts.ToArray());
		}
	}
}
