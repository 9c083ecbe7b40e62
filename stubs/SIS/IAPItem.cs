// Stand-in for Simple IAP System (SIS.IAPItem): a shop entry in the scene showing one product.
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SIS
{
	public class IAPItem : MonoBehaviour
	{
		public string productId;
		public Text title;
		public Text description;
		public Image icon;

		[HideInInspector]
		public string currencyCode;
		[HideInInspector]
		public decimal realPrice;

		bool _purchased;

		/// <summary>Shows the product's title and description and takes its store price.</summary>
		public virtual void Init(IAPObject obj)
		{
			productId = obj.id;
			if (title != null)
				title.text = obj.title;
			if (description != null)
				description.text = obj.description;
			currencyCode = obj.currencyCode;
			decimal.TryParse(obj.realPrice, NumberStyles.Number, CultureInfo.InvariantCulture, out realPrice);

			if (obj.type != ProductType.Consumable && DBManager.IsPurchased(obj.id))
				Purchased(true);
		}

		/// <summary>The buy button.</summary>
		public virtual void Purchase()
		{
			IAPManager.PurchaseProduct(productId);
		}

		public void Purchased(bool state)
		{
			_purchased = state;
			Debug.Log("SIS: item " + productId + (state ? " marked purchased" : " marked not purchased"));
		}
	}
}
