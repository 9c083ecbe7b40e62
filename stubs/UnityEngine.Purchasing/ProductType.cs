// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductType): the kinds of store product.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}
}
