/*
 * Adds a profile image and a sound to the basic notification, and lets a tap load the game behind
 * it through NotificationManager.
 */
using UnityEngine;

public class GameNotification : BasicNotification
{
	public ImageLoader ProfileImage;
	
	public override void Config (GameNotificationData gameData)
	{
		// The base call runs first, so _gameData is set before its avatar is read.
		base.Config(gameData);
		
		ProfileImage.ImageURL = _gameData.avatar;
		
		AudioController.Play("Pop");
	}
	
	public void TakeTurn_OnClick()
	{
		// Taps are ignored while a game is running; otherwise a loading message stays up until the
		// game lookup replies.
		if (!SingletonMonoBehaviour<MenuManager>.Instance.InGame)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialMain/SocialMain_GettingGames"));
		
			SingletonMonoBehaviour<NotificationManager>.Instance.GetGameDetails(_gameData);
		}
	}
	
	public void ViewButton_OnClick()
	{
		if (!SingletonMonoBehaviour<MenuManager>.Instance.InGame)
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("SocialMain/SocialMain_GettingGames"));
		
			SingletonMonoBehaviour<NotificationManager>.Instance.GetGameDetails(_gameData);
		}
	}
}
