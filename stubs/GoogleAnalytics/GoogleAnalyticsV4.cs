// Stand-in for Google Analytics Plugin for Unity (GoogleAnalyticsV4): a scene component whose hits are logged.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	/// <summary>
	/// Hits are only written to the log here and are not sent to Google Analytics.
	/// </summary>
	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: screen " + title);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("GoogleAnalytics: event category=" + builder.GetEventCategory() + " action=" + builder.GetEventAction() + " label=" + builder.GetEventLabel() + " value=" + builder.GetEventValue());
	}

	public void LogSocial(SocialHitBuilder builder)
	{
		Debug.Log("GoogleAnalytics: social network=" + builder.GetSocialNetwork() + " action=" + builder.GetSocialAction() + " target=" + builder.GetSocialTarget());
	}

	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		LogSocial(new SocialHitBuilder().SetSocialNetwork(socialNetwork).SetSocialAction(socialAction).SetSocialTarget(socialTarget));
	}
}
