/*
 * Button for one AI opponent. On Start it builds the purchase id from the opponent's enum value,
 * reads that id's virtual price and shows twice the price as the prize. A click selects the
 * opponent, its type and the rematch id, then has the manager set up the match, but only when the
 * player can afford it.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SoloOpponentPicker : BasicControl 
{
    public OpponentType OpponentType;
    public OpponentNamesEnum OpponentName;

    public Text PrizeText;

    public int WonXP;
    public int LossXP;

    public SoloOpponentPopupManager Manager;

    private string IAPName;
    private int _buyin;

    void Start()
    {
        IAPName = string.Format("solo_single_opponent_{0}", (int)OpponentName);

        _buyin = DartsDBManager.GetVirtualPriceById(IAPName);
        
        if (PrizeText != null)
        {
            // For example, a price of 50 shows a prize of 100.
            PrizeText.text = string.Format(ScriptLocalization.Get("General/PrizeWithAmount"), _buyin * 2);
        }
    }

    public void Opponent_OnClick()
    {
        if (DartsDBManager.CanAffordPurchaseById(IAPName))
        {
            GameModeManager.Instance.SelectedOpponent = SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.GetOpponentProfile(OpponentName);
            GameModeManager.Instance.SelectedOpponentType = OpponentType;
            GameModeManager.Instance.IAPNameForRematch = string.Format("solo_single_opponent_{0}", (int)OpponentName);

            Manager.SetupOpponent();
        }
    }
}
