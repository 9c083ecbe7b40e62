/*
 * Backs one venue card. Awake looks up the venue's buy-in by its IAP name and shows that venue's
 * online player count. The two localization hooks then insert the buy-in and the prize into the
 * translated text.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using System;

public class LocationItem : MonoBehaviour
{
    public Text OnlinePlayers;

    public EnvironmentType LocationName;
    public String IAPName;
    public int WonXP;
    public int LossXP;

    int _buyin = 0;

    void Awake()
    {
        _buyin = DartsDBManager.GetVirtualPriceById(IAPName);

        if (OnlinePlayers != null)
        {

            OnlineDetails onlines = MenuManager.Instance.Onlines;

            switch (LocationName)
            {
                // Only these five venues have counts; any other EnvironmentType leaves the text as
                // set in the scene.
                case EnvironmentType.StandardPub: OnlinePlayers.text = Utils.IntToFormattedString(onlines.local, false); break;
                case EnvironmentType.IrishPub: OnlinePlayers.text = Utils.IntToFormattedString(onlines.speedys, false); break;
                case EnvironmentType.GracelandBar: OnlinePlayers.text = Utils.IntToFormattedString(onlines.graceland, false); break;
                case EnvironmentType.Rome: OnlinePlayers.text = Utils.IntToFormattedString(onlines.rome, false); break;
                case EnvironmentType.Beijing: OnlinePlayers.text = Utils.IntToFormattedString(onlines.beijing, false); break;
            }

        }
    }
    #region public

    public void Buyin_OnModifyLocalization()
    {
        if (string.IsNullOrEmpty(Localize.MainTranslation))
        {
            return;
        }

        // Replaces {0} in the current translation with the buy-in cached in Awake, so "Entry {0}"
        // becomes "Entry 500". An empty translation is left alone.
        Localize.MainTranslation = Localize.MainTranslation.Replace("{0}", _buyin.ToString());
    }

    public void Prize_OnModifyLocalization()
    {
        if (string.IsNullOrEmpty(Localize.MainTranslation))
        {
            return;
        }
        
        // The prize is twice the buy-in, so a 500 buy-in shows 1000.
        Localize.MainTranslation = Localize.MainTranslation.Replace("{0}", (_buyin*2).ToString());
    }

    #endregion
}
