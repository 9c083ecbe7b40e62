using UnityEngine;

public class SoloOpponentPopupManager : BasicPopupManager 
{
    LocalGameSummaryMenuManager _manager;
    
    public override void Start()
	{
        base.Start();

        // Only valid when opened over the local game summary page; on any other page the cast
        // yields null and SetupOpponent throws.
        _manager = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPage() as LocalGameSummaryMenuManager;
	}
	/// <summary>
	///  Method used to setup an AI opponent as the local game opponent.
	/// </summary>
	public void SetupOpponent()
	{
        // The AI opponent is set on the summary page before this popup closes.
        _manager.SetupAIOpponent();
		
		ClosePopup();
	}
}
