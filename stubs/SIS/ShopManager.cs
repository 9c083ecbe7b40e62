// Stand-in for Simple IAP System (SIS.ShopManager): the scene's shop, giving access to its items.
using System;
using UnityEngine;

namespace SIS
{
	public class ShopManager : MonoBehaviour
	{
		public static event Action<string> itemSelectedEvent;
		public static event Action<string> itemDeselectedEvent;

		static ShopManager _instance;

		void Awake()
		{
			if (_instance == null)
				_instance = this;
		}

		/// <summary>The scene's ShopManager, or null when the scene has none.</summary>
		public static ShopManager GetInstance()
		{
			if (_instance == null)
				_instance = FindObjectOfType<ShopManager>();
			return _instance;
		}

		/// <summary>The active shop item showing the product, or null.</summary>
		public static IAPItem GetIAPItem(string id)
		{
			if (GetInstance() == null)
				return null;
			foreach (IAPItem item in FindObjectsOfType<IAPItem>())
			{
				if (item.productId == id)
					return item;
			}
			return null;
		}
	}
}
