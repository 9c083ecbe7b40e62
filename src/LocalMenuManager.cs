/*
 * Entry points of the local play hub. The quick match and tournament panels set the player type,
 * tournament flag and a standard pub environment before moving to the given page. Pass and play
 * skips the menus and loads a fixed game.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LocalMenuManager : BasicMenuManager {

	//==== event handlers
	
	public void QuickMatchPanel_OnClick(RectTransform nextPage) {
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
		GameModeManager.Instance.IsTournament = false;

		EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.StandardPub;


		MenuManager.Instance.GoToPage(nextPage, forward:true);
	}

	public void PassAndPlay_OnClick() {
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Local;
		// Pass and play uses the local profile held among the AI opponent profiles.
		GameModeManager.Instance.SelectedOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.Local;
		GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
		EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.Bedroom;
		((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 301;

		// The game loads directly as X01 starting from 301 in the bedroom, with no summary page.
		MenuManager.Instance.ShowGameLoading(true, false);
	}

	public void TournamentPanel_OnClick(RectTransform nextPage) {
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
		GameModeManager.Instance.IsTournament = true;

		EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.StandardPub;
		
		MenuManager.Instance.GoToPage(nextPage, forward:true);
	}

	public override void TransitionIn (bool forward)
	{
		base.TransitionIn(forward);

		// Alongside the base page transition, the camera turns to 60 degrees on Y over 1 second.
		LeanTween.rotateY(_camera, 60, 1).setEase(LeanTweenType.easeInOutQuad);
	}

}
