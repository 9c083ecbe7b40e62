/*
 * Returns the cached component, fetching it from gameObject only while the cache is null.
 */
using UnityEngine;

public class Helper 
{  
   	public static T GetCachedComponent<T>(GameObject gameObject, ref T cachedComponent) where T : MonoBehaviour
	{
		if (cachedComponent == null)
			cachedComponent = gameObject.GetComponent<T>();
		
		return cachedComponent;
	}
}
