/*
 * Sends each screen, social, event and purchase record to Google Analytics, Unity Analytics and
 * Facebook in turn, except real purchases, which skip Unity Analytics. The Google tracker is
 * looked up by tag in Start, so every Log method depends on Start having run and on an object
 * tagged GoogleAnalytics being in the scene. Each call builds fresh parameter dictionaries, and
 * nothing else is kept between calls.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class GameAnalytics : SingletonMonoBehaviour<GameAnalytics>
{
	private GoogleAnalyticsV4 _googleAnalytics;	
	
	public void Start()
	{
		// Fails if no object carries the GoogleAnalytics tag, because the lookup then has no
		// object to read the component from.
		_googleAnalytics = GameObject.FindGameObjectWithTag("GoogleAnalytics").GetComponent<GoogleAnalyticsV4>();
	}
	
	public void LogScreen(string name)
	{
		// Google Analytics
		_googleAnalytics.LogScreen(name);
		
		// Unity Analytics
	
		Dictionary<string, object> values = new Dictionary<string, object>();
		
		values.Add("ScreenName", name);
		
		Analytics.CustomEvent("Screen", values);	
		
		// Facebook Analytics
				
		var screenParams = new Dictionary<string, object>();
		
		screenParams ["ScreenName"] = name;
		
		Facebook.Unity.FB.LogAppEvent ("fb_mobile_content_view", null, screenParams);			
	}
	
	public void LogSocial(string network, string type, string url = null)
	{
		// Google Analytics
		
		if (url == null)
		{
			// Without a url, the hit builder sends only the network and the action; the
			// three-argument overload is used otherwise.
			_googleAnalytics.LogSocial(new SocialHitBuilder().SetSocialNetwork(network).SetSocialAction(type));
		}
		else
		{
			_googleAnalytics.LogSocial(network, type, url);
		}		
		
		// Unity Analytics
	
		Dictionary<string, object> values = new Dictionary<string, object>();
		
		values.Add("Network", network);
		values.Add("Action", type);
		// The url is added even when it is null, so Target can carry a null value here and in the
		// Facebook parameters.
		values.Add("Target", url);
		
		Analytics.CustomEvent("Social", values);		
		
		// Facebook Analytics
				
		var screenParams = new Dictionary<string, object>();
		
		screenParams ["Network"] = network;
		screenParams ["Action"] = type;
		screenParams ["Target"] = url;
		
		Facebook.Unity.FB.LogAppEvent ("fb_mobile_content_view", null, screenParams);
	}
	
	public void LogEvent(string eventCategory, string eventAction)
	{		
		// Google Analytics
		
		_googleAnalytics.LogEvent (new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction));
		
		// Unity Analytics
	
		Dictionary<string, object> values = new Dictionary<string, object>();
		
		values.Add("EventAction", eventAction);
		
		// The category becomes the event name itself, both here and on Facebook, instead of being
		// sent as a parameter.
		Analytics.CustomEvent (eventCategory, values);
		
		// Facebook Analytics
		
		var screenParams = new Dictionary<string, object>();
		
		screenParams ["EventAction"] = eventAction;
				
		Facebook.Unity.FB.LogAppEvent (eventCategory, null, screenParams);
	}
	
	public void LogVirtualPurchase(string source, string type, int price)
	{		
		// Google Analytics
		
		_googleAnalytics.LogEvent (new EventHitBuilder().SetEventCategory("VirtualPurchase").SetEventLabel(source).SetEventAction(type).SetEventValue(price));
		
		// Unity Analytics
	
		Dictionary<string, object> values = new Dictionary<string, object>();
		
		values.Add("EventLabel", source);
		values.Add("EventAction", type);
		values.Add("EventValue", price);
		
		Analytics.CustomEvent ("VirtualPurchase", values);
		
		// Facebook Analytics
		
		var screenParams = new Dictionary<string, object>();
		
		screenParams ["item"] = type;
				
		// The price is passed to Facebook as the value to sum, converted to float.
		Facebook.Unity.FB.LogAppEvent ("fb_mobile_spent_credits", (float)price, screenParams);
	}
	
	public void LogRealPurchase(string type, string currency, decimal price)
	{		
		// Google Analytics
		
		_googleAnalytics.LogEvent (new EventHitBuilder().SetEventCategory("IAPPurchase").SetEventAction(type).SetEventValue((long)price));
		
		// Facebook Analytics
		
		var screenParams = new Dictionary<string, object>();

		screenParams ["item"] = type;
		
		// The long cast in the Google event drops the fraction, so 4.99 is logged there as 4,
		// while Facebook receives 4.99 as a float.
		Facebook.Unity.FB.LogPurchase ((float)price, currency, screenParams);
	}
}
