// Stand-in for Simple IAP System (SIS.IAPListener): scene component that hooks the purchase events on start.
using UnityEngine;

namespace SIS
{
	public class IAPListener : MonoBehaviour
	{
		protected virtual void Start()
		{
			Init();
		}

		/// <summary>Subclasses subscribe to the IAPManager/ShopManager events here.</summary>
		public virtual void Init()
		{
		}
	}
}
