/*
 * Provides a popup whose leave button first closes the menu overlay and then closes the popup
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using I2.Loc;
using SIS;

public class UnpurchasedItemsPopupManager : BasicPopupManager
{
    public void Leave_OnClick()
    {
        SingletonMonoBehaviour<MenuManager>.Instance.CloseOverlay(true);
        ClosePopup();
    }
}
