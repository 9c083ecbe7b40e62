// Stand-in for Simple IAP System (SIS.IAPManager): the product list from Resources/SISProducts.json, virtual and real-money purchases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

namespace SIS
{
	/// <summary>
	/// Holds the product list and runs purchases. A product with a virtual price is bought through
	/// <see cref="DBManager.VerifyVirtualPurchase"/>; a real-money product goes to the billing stand-in,
	/// which answers unpaid one frame later, so <see cref="purchaseFailedEvent"/> fires. Only a test's
	/// call to <see cref="CompletePurchaseForTest"/> makes a real-money purchase succeed.
	/// </summary>
	public class IAPManager : MonoBehaviour
	{
		public const string ProductsFileName = "SISProducts.json";

		/// <summary>File form of <see cref="ProductsFileName"/>.</summary>
		class ProductFile
		{
			public List<IAPCurrency> currencies = new List<IAPCurrency>();
			public List<IAPObject> products = new List<IAPObject>();
		}

		public static bool isDebug;

		public static event Action<string> inventoryRequestFailedEvent;
		public static event Action<string> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;

		static ProductFile _file;
		static Dictionary<string, IAPObject> _products;
		static readonly HashSet<string> _pendingBilling = new HashSet<string>();
		static IAPManager _instance;

		void Awake()
		{
			if (_instance == null)
				_instance = this;
		}

		/// <summary>The scene's IAPManager; one is made (and kept across scenes) if the scene has none.</summary>
		public static IAPManager GetInstance()
		{
			if (_instance == null)
				_instance = FindObjectOfType<IAPManager>();
			if (_instance == null)
			{
				GameObject holder = new GameObject("IAPManager");
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<IAPManager>();
			}
			return _instance;
		}

		/// <summary>Fills every active shop item (IAPItem) in the scene from its product.</summary>
		public void OnLevelWasLoaded(int level)
		{
			int count = 0;
			foreach (IAPItem item in FindObjectsOfType<IAPItem>())
			{
				IAPObject obj = GetIAPObject(item.productId);
				if (obj == null)
					continue;
				item.Init(obj);
				count++;
			}
			Debug.Log("SIS: shop items initialised: " + count);
		}

		public static IAPObject GetIAPObject(string id)
		{
			IAPObject obj;
			if (id != null && Products.TryGetValue(id, out obj))
				return obj;
			Debug.LogWarning("SIS: unknown product id '" + id + "'");
			return null;
		}

		/// <summary>Buys a product: virtual products are charged at once, real-money ones go to billing.</summary>
		public static void PurchaseProduct(string productId)
		{
			IAPObject obj = GetIAPObject(productId);
			if (obj == null)
			{
				Raise(purchaseFailedEvent, "Unknown product: " + productId);
				return;
			}

			if (obj.virtualPrice != null && obj.virtualPrice.Count > 0)
			{
				if (DBManager.VerifyVirtualPurchase(obj))
					Raise(purchaseSucceededEvent, productId);
				else
					Raise(purchaseFailedEvent, "Insufficient funds.");
				return;
			}

			Debug.Log("SIS: billing request for " + productId + " (" + obj.realPrice + " " + obj.currencyCode + ")");
			_pendingBilling.Add(productId);
			GetInstance().StartCoroutine(BillingAnswer(productId));
		}

		/// <summary>
		/// Test-only: the billing service reports the product paid. Completes a pending purchase of it
		/// (or a new one) and raises <see cref="purchaseSucceededEvent"/>. The game never calls this.
		/// </summary>
		public static void CompletePurchaseForTest(string productId)
		{
			_pendingBilling.Remove(productId);
			IAPObject obj = GetIAPObject(productId);
			if (obj == null)
				return;
			if (obj.type != ProductType.Consumable)
				DBManager.RecordPurchase(productId);
			Debug.Log("SIS: billing reports " + productId + " paid (test)");
			Raise(purchaseSucceededEvent, productId);
		}

		static IEnumerator BillingAnswer(string productId)
		{
			yield return null;
			if (!_pendingBilling.Remove(productId))
				yield break;
			Debug.Log("SIS: billing reports " + productId + " unpaid");
			Raise(purchaseFailedEvent, "The purchase was not completed: no payment was made.");
		}

		/// <summary>Currencies named in the product file, with their starting amounts.</summary>
		internal static List<IAPCurrency> Currencies
		{
			get
			{
				LoadFile();
				return _file.currencies;
			}
		}

		static Dictionary<string, IAPObject> Products
		{
			get
			{
				LoadFile();
				return _products;
			}
		}

		static void LoadFile()
		{
			if (_file != null)
				return;

			string path = Path.Combine(AppContext.BaseDirectory, "Resources", ProductsFileName);
			if (File.Exists(path))
			{
				JsonSerializerSettings settings = new JsonSerializerSettings();
				settings.Converters.Add(new StringEnumConverter());
				_file = JsonConvert.DeserializeObject<ProductFile>(File.ReadAllText(path), settings);
			}
			else
			{
				Debug.LogWarning("SIS: product file not found at " + path);
			}
			if (_file == null)
				_file = new ProductFile();

			_products = new Dictionary<string, IAPObject>();
			foreach (IAPObject obj in _file.products)
				_products[obj.id] = obj;
		}

		/// <summary>Calls each handler; handlers of destroyed components are dropped instead.</summary>
		static void Raise(Action<string> handlers, string arg)
		{
			if (handlers == null)
				return;
			foreach (Action<string> handler in handlers.GetInvocationList())
			{
				Object target = handler.Target as Object;
				if (handler.Target is Object && target == null)
				{
					Unsubscribe(handler);
					continue;
				}
				handler(arg);
			}
		}

		static void Unsubscribe(Action<string> handler)
		{
			inventoryRequestFailedEvent -= handler;
			purchaseSucceededEvent -= handler;
			purchaseFailedEvent -= handler;
		}
	}
}
