// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): events and the user id are logged.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>
		/// Only logs the event; Unity sends it and returns an AnalyticsResult.
		/// </summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			StringBuilder text = new StringBuilder("Analytics: event " + customEventName);
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
					text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
			}
			Debug.Log(text.ToString());
		}

		public static void SetUserId(string userId)
		{
			Debug.Log("Analytics: user id " + userId);
		}
	}
}
