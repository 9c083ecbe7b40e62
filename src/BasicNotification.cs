/*
 * Shows a text notification that drops in with an elastic tween to y -140, optionally waits 3
 * seconds, then rises to y 80 and destroys itself; subclasses extend Config and may override the
 * animations.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicNotification : MonoBehaviour
{
	public Text Message;	

	protected GameNotificationData _gameData;
	
	public virtual void Config (GameNotificationData notification)
	{
		_gameData = notification;
		
		Message.text = notification.message;
	}
	
	public virtual void Hide()
	{
		// Cancelling here also removes the pending auto-hide delay, so calling Hide by hand does
		// not make it run a second time.
		LeanTween.cancel(gameObject);
			
		LeanTween.move(GetComponent<RectTransform>(), new Vector2(0f, 80f), 0.2f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
			{  
			    Destroy(gameObject);
	        });
	}
	
	public virtual void Animate(bool autohide)
	{
		LeanTween.move(GetComponent<RectTransform>(), new Vector2(0f, -140f), 0.3f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() =>
		{			
			if (autohide)
			{
				LeanTween.delayedCall(gameObject, 3f, () => 
				{  
				    Hide();
		        });
			}		
	    });		
	}
}
