/*
 * Shows the live-play locations whose flags are set in the LocationDetails that the home page
 * stored on MenuManager. Picking an affordable location writes environment, game mode, prize and
 * XP settings to shared managers before it opens matchmaking. Otherwise an insufficient-funds
 * prompt offers the coins overlay.
 */
using UnityEngine;

public class LiveLocationMenuManager : BasicMenuManager 
{
	public RectTransform MatchmakingPagePrefab;
	public GameObject LocalLocation;
	public GameObject SpeedysLocation;
	public GameObject GracelandLocation;
	public GameObject RomeLocation;
	public GameObject BeijingLocation;
	
	#region Scene Function
	
	public override void Start()
	{
		base.Start();
		
		LocationDetails details = SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails;
		// Each location object is shown or hidden by its flag, read once in Start.
		LocalLocation.SetActive(details.local);
		SpeedysLocation.SetActive(details.speedys);
		GracelandLocation.SetActive(details.graceland);
		RomeLocation.SetActive(details.rome);
		BeijingLocation.SetActive(details.beijing);
	}
	
	public void LocationItem_OnClick(LocationItem item)
	{
		if(DartsDBManager.CanAffordPurchaseById(item.IAPName))
		{
			EnvironmentManager.Instance.SelectedEnvironment = item.LocationName;
			GameModeManager.Instance.IAPNameForRematch = item.IAPName;
			// The mode is selected before the next line casts GameModeManager.CurrentGameMode to
			// GameModeX01 to set a 501 start score.
			GameModeManager.Instance.SelectedGameMode = GameMode.GameModeX01;
			((GameModeX01)GameModeManager.CurrentGameMode).StartScore = 501;
			
			int cost = DartsDBManager.GetVirtualPriceById(item.IAPName);
			// The prize is twice the virtual entry price, for example 1000 for an entry of 500.
			GameModeManager.Instance.Prize = cost * 2;
			// The location's XP values go to both AwardsManager base XP and GameModeManager.
			AwardsManager.Instance.WinBaseXP = item.WonXP;
			AwardsManager.Instance.LossBaseXP = item.LossXP;
			
			GameModeManager.Instance.WonXP = item.WonXP;
			GameModeManager.Instance.LossXP = item.LossXP;
			
			SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(MatchmakingPagePrefab, true, true);
		}
		else
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(
				I2.Loc.ScriptLocalization.Get("General/InsufficientFundsHeader"), 
				I2.Loc.ScriptLocalization.Get("General/BuyMore"), 
				I2.Loc.ScriptLocalization.Get("General/No"), 
				null, 
				I2.Loc.ScriptLocalization.Get("General/InsufficientFunds_Environment"), 
				I2.Loc.ScriptLocalization.Get("General/Yes"), 
				() => 
				{ 
					BuyMore();
				});
		}
	}
	
	private void BuyMore()
	{
		// The prompt is closed before the coins overlay opens.
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(true);
		SingletonMonoBehaviour<MenuManager>.Instance.ShowCoinsOverlay();
	}
	
	#endregion
	
	#region Public Methods From Tween
	
	public override void TransitionIn(bool forward)
	{
		base.TransitionIn(forward);
		
		// The camera turns 60 degrees about Y and moves to the location view over one second.
		LeanTween.rotateY(_camera, 60.0f, 1.0f).setEase(LeanTweenType.easeInOutQuad);
		LeanTween.move(_camera, new Vector3(-15, -10, -19.5f), 1.0f).setEase(LeanTweenType.easeInOutQuad);
	}
	
	#endregion
	
	#region Public Methods
	
	public void ShowOverlay_OnClick(RectTransform overlay)
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ShowOverlay(overlay, true, true);
	}
	
	#endregion
}
