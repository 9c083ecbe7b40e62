/*
 * Shows a help overlay. showPage switches on one of four rule panels and sets the matching title.
 * Each tutorial button picks a game mode and calls StartTutorialGame, which closes the overlay and
 * sets up a local game with no opponent in the Bedroom environment. It then asks MenuManager to
 * show game loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpOverlayManager : BasicOverlayManager
{
	public Text Title;

	public GameObject HowToThrow;

	public GameObject X01;

	public GameObject Clock;

	public GameObject Cricket;

	public void showPage (string pageToShow)
	{
		print (pageToShow);
		// Any other key matches no case, so no panel is activated and the title keeps its previous
		// text.
		switch (pageToShow) {
		case "howToThrow":
			HowToThrow.SetActive (true);
			Title.text = "How to Throw";
			break;
		case "X01":
			X01.SetActive (true);
			Title.text = "301 & 501";
			break;
		case "Clock":
			Clock.SetActive (true);
			Title.text = "Around the Clock";
			break;
		case "Cricket":
			Cricket.SetActive (true);
			Title.text = "Cricket";
			break;
		}
	}

	public void ClosePage ()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading ();
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup (true);
		CloseOverlay ();
	}

	public void PracticePanel_OnClick ()
	{
		GameModeManager.Instance.SelectedGameMode = GameMode.GameModeFreePractice;
		StartTutorialGame ();
	}

	public void X01Tutorial_OnClick ()
	{
		GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01Tutorial;
		((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 501;
		StartTutorialGame ();
	}

	private void StartTutorialGame ()
	{
		// The help overlay and any popup are closed before the game settings are filled in and
		// loading starts.
		ClosePage ();
		GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.None;
		GameModeManager.Instance.SelectedOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.Local;
		GameModeManager.Instance.TutorialMode = true;
		EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.Bedroom;
		SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = 0;
		SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading (true, false);
	}
}
