/*
 * Shows the locations whose flags are set in MenuManager.LocationDetails and, when one is picked
 * and affordable, stores its price, prize and XP values before moving to the next page.
 */
using UnityEngine;

public class SocialLocationMenuManager : BasicMenuManager
{
	public RectTransform OpponentPrefab;
	public RectTransform SummaryPrefab;

	public GameObject LocalLocation;
	public GameObject SpeedysLocation;
	public GameObject GracelandLocation;
	public GameObject RomeLocation;
	public GameObject BeijingLocation;
	
	public override void Start()
	{
		base.Start();

		var ld = SingletonMonoBehaviour<MenuManager>.Instance.LocationDetails;
		
		LocalLocation.SetActive(ld.local);
		SpeedysLocation.SetActive(ld.speedys);
		GracelandLocation.SetActive(ld.graceland);
		RomeLocation.SetActive(ld.rome);
		BeijingLocation.SetActive(ld.beijing);

	}

	public void LocationItem_OnClick(LocationItem item)
	{
		if (DartsDBManager.CanAffordPurchaseById(item.IAPName))
		{
			EnvironmentManager.Instance.SelectedEnvironment = item.LocationName;
			GameModeManager.Instance.IAPNameForRematch = item.IAPName;
			var price = DartsDBManager.GetVirtualPriceById(item.IAPName);
			
			// The prize is the combined pot of both stakes; a price of 250 gives 500, which the
			// summary page halves back into the entry fee.
			GameModeManager.Instance.Prize = (price * 2);
			
			AwardsManager.Instance.WinBaseXP = item.WonXP;
			AwardsManager.Instance.LossBaseXP = item.LossXP;
			
			GameModeManager.Instance.WonXP = item.WonXP;
			GameModeManager.Instance.LossXP = item.LossXP;
			
			// The local player is set to throw first.
			SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = 0;
			
			// A rematch skips opponent selection and goes straight to the summary page.
			if (GameModeManager.Instance.IsRematch)
			{
				SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(SummaryPrefab, true, true);
			}
			else
			{
				SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(OpponentPrefab, true, true);
			}
		}
		else
		{
			SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/InsufficientFundsHeader"),
				I2.Loc.ScriptLocalization.Get("General/BuyMore"), I2.Loc.ScriptLocalization.Get("General/No"), null,
				I2.Loc.ScriptLocalization.Get("General/InsufficientFunds_Environment"), I2.Loc.ScriptLocalization.Get("General/Yes"), BuyMore);
		}
	}
	
	/// <summary>
	/// Closes the insufficient-funds popup before opening the coins overlay.
	/// </summary>
	void BuyMore()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
		SingletonMonoBehaviour<MenuManager>.Instance.ShowCoinsOverlay();
	}
}
