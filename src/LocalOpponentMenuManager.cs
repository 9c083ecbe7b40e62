/*
 * Picks an AI opponent by key, marks the game unranked and opens the summary page, whose
 * SetupAIOpponent then sets IsRanked again from the entry fee.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LocalOpponentMenuManager : BasicMenuManager {
        public RectTransform GameSummaryPrefab;

	public void OpponentPick_OnClick(OpponentNamesEnum key) {
			GameModeManager.Instance.IsRanked = false;
			GameModeManager.Instance.SelectedOpponentType = OpponentType.AI;
			GameModeManager.Instance.SelectedOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(key);
			MenuManager.Instance.GoToPage(GameSummaryPrefab);
	}



}
