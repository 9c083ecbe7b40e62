/*
 * Game-mode menu. Each game button records the chosen mode and, when a turn is in progress, resets
 * both players' scores and the pre-throw score to that mode's starting value. It then moves to the
 * given page. With AgainstComputer set, the choice also fixes a local player against the pilot AI
 * opponent in the standard pub. Practice skips page navigation and starts loading the bedroom
 * free-practice game directly.
 */
using UnityEngine;

public class GameModesMenuManager : BasicMenuManager
{
    public bool AgainstComputer;

    public void Game501_OnClick(RectTransform nextPage)
    {
        // The StartScore assignment that follows casts CurrentGameMode to GameModeX01, so the X01
        // mode has to be selected first.
        GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
        ((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 501;

        // Turn details may be null, in which case only the mode and start score are set.
        if (GameModeManager.Instance.CurrentTurnDetails != null)
        {
            GameModeManager.Instance.CurrentTurnDetails.player_one_score = 501;
            GameModeManager.Instance.CurrentTurnDetails.player_two_score = 501;
            GameModeManager.Instance.CurrentTurnDetails.prethrow_score = 501;
        }

        PanelChosen(nextPage);
    }

    public void Game301_OnClick(RectTransform nextPage)
    {
        GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
        ((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 301;

        if (GameModeManager.Instance.CurrentTurnDetails != null)
        {
            GameModeManager.Instance.CurrentTurnDetails.player_one_score = 301;
            GameModeManager.Instance.CurrentTurnDetails.player_two_score = 301;
            GameModeManager.Instance.CurrentTurnDetails.prethrow_score = 301;
        }

        PanelChosen(nextPage);
    }

    public void GameClock_OnClick(RectTransform nextPage)
    {
        GameModeManager.Instance.SelectedGameMode = GameMode.GameModeClock;

        if (GameModeManager.Instance.CurrentTurnDetails != null)
        {
            // Clock scores start at 1, while cricket starts at 0.
            GameModeManager.Instance.CurrentTurnDetails.player_one_score = 1;
            GameModeManager.Instance.CurrentTurnDetails.player_two_score = 1;
            GameModeManager.Instance.CurrentTurnDetails.prethrow_score = 1;
        }

        PanelChosen(nextPage);
    }

    public void GameCricket_OnClick(RectTransform nextPage)
    {
        GameModeManager.Instance.SelectedGameMode = GameMode.GameModeCricket;

        if (GameModeManager.Instance.CurrentTurnDetails != null)
        {
            GameModeManager.Instance.CurrentTurnDetails.player_one_score = 0;
            GameModeManager.Instance.CurrentTurnDetails.player_two_score = 0;
            GameModeManager.Instance.CurrentTurnDetails.prethrow_score = 0;
        }

        PanelChosen(nextPage);
    }

    void PanelChosen(RectTransform nextPage)
    {
        // Without AgainstComputer, only the page change happens.
        if (AgainstComputer)
        {
            GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
            GameModeManager.Instance.SelectedOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(OpponentNamesEnum.pilot);
            GameModeManager.Instance.SelectedOpponentType = OpponentType.AI;
            // Uses the same name pattern that SoloOpponentPicker builds from an opponent's enum
            // value.
            GameModeManager.Instance.IAPNameForRematch = "solo_single_opponent_1";

            EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.StandardPub;
        }

        SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(nextPage);
    }

    public void PracticePanel_OnClick()
    {
        GameModeManager.Instance.SelectedGameMode = GameMode.GameModeFreePractice;
        GameModeManager.Instance.SelectedPlayerType = PlayerType.Local;
        GameModeManager.Instance.SelectedOpponentType = OpponentType.None;

        EnvironmentManager.Instance.SelectedEnvironment = EnvironmentType.Bedroom;

        // Goes straight to loading instead of to another menu page.
        SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading(true, false);
    }
}
