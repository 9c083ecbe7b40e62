using I2.Loc;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dart shop page: a tab per part (flight, shaft, barrel, point), the style packs of that part,
/// and the series rows of the chosen style with a tile per dart part. Parts are bought with coins
/// and equipped on the player's dart.
/// </summary>
public class ShopMenuManager : BasicMenuManager
{
    [Header("Prefabs")]
    public GameObject StylePrefab;
    public GameObject SeriesPrefab;
    public GameObject ItemPrefab;

    [Header("Shop")]
    public Transform StyleContainer;
    public Transform SeriesContainer;
    public ToggleGroup StyleToggleGroup;
    public ToggleGroup ItemToggleGroup;

    [Header("Selected Item")]
    public Transform DartPreview;
    public Text ItemName;
    public Text PriceText;
    public GameObject BuyButton;

    // Part tabs in order; the name goes to the purchase analytics.
    static readonly string[] PartNames = { "Flight", "Shaft", "Barrel", "Point" };

    private ShopContents _shop;
    private int _part;
    private int _style;
    private ShopItem _selected;
    private bool _statusChanged;

    #region Page

    public override void PageActive()
    {
        base.PageActive();

        _shop = JsonConvert.DeserializeObject<ShopContents>(Utils.GetShop());
        ShowPart(_part);
    }

    /// <summary>
    /// Parts marked viewed here are saved when the page closes.
    /// </summary>
    public override void PageInactive()
    {
        if (_statusChanged)
        {
            _statusChanged = false;
            SingletonMonoBehaviour<UserProfile>.Instance.SyncProfile();
            SaveDartStatus();
        }

        base.PageInactive();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Part tab: 0 flight, 1 shaft, 2 barrel, 3 point.
    /// </summary>
    public void PartTab_OnClick(int part)
    {
        AudioController.Play("tab");
        ShowPart(part);
    }

    /// <summary>
    /// Opens a style pack: rebuilds its series rows, marks the parts that can be seen as viewed and
    /// clears the tab's new badge. A locked pack shows no rows.
    /// </summary>
    public void ChangeStyle(int index, GameObject newBadge)
    {
        _style = index;
        _selected = null;
        ClearChildren(SeriesContainer);
        UpdateSelection();

        DartStyleContents style = Packs(_part)[index];
        if (!Utils.IsDartUnlocked(style.lock_type, style.lock_target))
        {
            return;
        }

        for (int i = 0; i < style.series.Count; i++)
        {
            ShopSeriesItem seriesItem = Instantiate(SeriesPrefab).GetComponent<ShopSeriesItem>();
            seriesItem.transform.SetParent(SeriesContainer, false);
            seriesItem.ShopManager = this;
            seriesItem.Config(style.series[i], ItemPrefab, ItemToggleGroup, i);

            if (!Utils.IsDartUnlocked(style.series[i].lock_type, style.series[i].lock_target))
            {
                continue;
            }

            foreach (DartContents dart in style.series[i].darts)
            {
                if (Utils.IsDartUnlocked(dart.lock_type, dart.lock_target) && SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.IsItemNew(dart.unique_id, dart.lock_type, dart.lock_target))
                {
                    SingletonMonoBehaviour<UserProfile>.Instance.MarkDartBitAsViewed(dart.unique_id);
                    _statusChanged = true;
                }
            }
        }

        if (newBadge != null)
        {
            newBadge.SetActive(false);
        }
    }

    /// <summary>
    /// The id of the equipped part of the current tab, so its tile starts selected.
    /// </summary>
    public string GetCurrentUniqueId()
    {
        DartStructure bit = GetPart(CurrentDart(), _part);
        return bit != null ? bit.unique_id : string.Empty;
    }

    /// <summary>
    /// Previews the tile's part on the dart. An owned part is equipped at once; otherwise its price
    /// and the buy button show.
    /// </summary>
    public void ItemSelected(ShopItem item)
    {
        _selected = item;

        DartConstruction dart = CurrentDart();
        SetPart(dart, _part, item.DartBit);
        if (DartPreview != null)
        {
            Utils.CreateUIDartFromJson(DartPreview, DartToJson(dart));
        }

        if (SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.HasPurchasedDartBit(item.DartContents.unique_id))
        {
            Equip(item, true);
        }

        UpdateSelection();
    }

    /// <summary>
    /// Buys the selected part with coins and equips it. Locked parts and parts the player cannot
    /// afford are refused with a message.
    /// </summary>
    public void Buy_OnClick()
    {
        if (_selected == null) return;

        DartContents dart = _selected.DartContents;
        UserProfile profile = SingletonMonoBehaviour<UserProfile>.Instance;

        if (profile.OwnedDarts.HasPurchasedDartBit(dart.unique_id))
        {
            Equip(_selected, true);
            return;
        }

        string lockText = LockText(dart);
        if (lockText != null)
        {
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup("Locked", lockText, ScriptLocalization.Get("General/OK"));
            return;
        }

        if (!DartsDBManager.SpendCurrency("coins", dart.price))
        {
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/InsufficientFundsHeader"),
                ScriptLocalization.Get("General/BuyMore"), ScriptLocalization.Get("General/No"), null,
                "You don't have enough coins for this part. Would you like to buy more?", ScriptLocalization.Get("General/Yes"), BuyMore);
            return;
        }

        AudioController.Play("Coins_Leaving");
        profile.MarkDartBitAsOwned(dart.unique_id, PartNames[_part]);
        _selected.PriceBox.SetActive(false);
        _selected.OwnedBox.SetActive(true);

        // The balance tween ends with a profile sync, which saves the owned part and the dart.
        Equip(_selected, false);
        profile.ChangeBalance();
        SaveDartStatus();

        UpdateSelection();
    }

    #endregion

    #region Private Methods

    private void ShowPart(int part)
    {
        _part = part;
        ClearChildren(StyleContainer);

        List<DartStyleContents> styles = Packs(part);
        ShopStyleItem first = null;
        for (int i = 0; i < styles.Count; i++)
        {
            ShopStyleItem styleItem = Instantiate(StylePrefab).GetComponent<ShopStyleItem>();
            styleItem.transform.SetParent(StyleContainer, false);
            styleItem.ShopManager = this;
            styleItem.Config(styles[i], StyleToggleGroup, i);

            if (first == null)
            {
                first = styleItem;
            }
        }

        if (first != null)
        {
            first.StyleToggle.isOn = true;
            ChangeStyle(0, first.newItems);
        }
    }

    private List<DartStyleContents> Packs(int part)
    {
        switch (part)
        {
            case 1: return _shop.stem_packs;
            case 2: return _shop.barrel_packs;
            case 3: return _shop.point_packs;
            default: return _shop.flight_packs;
        }
    }

    private static DartStructure GetPart(DartConstruction dart, int part)
    {
        switch (part)
        {
            case 1: return dart.stem;
            case 2: return dart.barrel;
            case 3: return dart.point;
            default: return dart.flight;
        }
    }

    private static void SetPart(DartConstruction dart, int part, DartStructure bit)
    {
        switch (part)
        {
            case 1: dart.stem = bit; break;
            case 2: dart.barrel = bit; break;
            case 3: dart.point = bit; break;
            default: dart.flight = bit; break;
        }
    }

    private DartConstruction CurrentDart()
    {
        return JsonConvert.DeserializeObject<DartConstruction>(SingletonMonoBehaviour<UserProfile>.Instance.DartJson);
    }

    private static string DartToJson(DartConstruction dart)
    {
        return JsonConvert.SerializeObject(dart, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
    }

    /// <summary>
    /// Puts the part on the player's dart; the menu's dart redraws from the change event.
    /// </summary>
    private void Equip(ShopItem item, bool sync)
    {
        DartConstruction dart = CurrentDart();
        SetPart(dart, _part, item.DartBit);
        string json = DartToJson(dart);
        if (json == SingletonMonoBehaviour<UserProfile>.Instance.DartJson) return;

        SingletonMonoBehaviour<UserProfile>.Instance.DartJson = json;
        if (sync)
        {
            SingletonMonoBehaviour<UserProfile>.Instance.SyncProfile();
        }
    }

    /// <summary>
    /// Why the part cannot be bought yet, checking its style, its series and itself; null when it
    /// is unlocked.
    /// </summary>
    private string LockText(DartContents dart)
    {
        DartStyleContents style = Packs(_part)[_style];
        DartSeriesContents series = style.series.Find(s => s.darts.Exists(d => d.unique_id == dart.unique_id));

        DartLockType[] types = { style.lock_type, series != null ? series.lock_type : DartLockType.Level, dart.lock_type };
        int[] targets = { style.lock_target, series != null ? series.lock_target : 0, dart.lock_target };

        for (int i = 0; i < types.Length; i++)
        {
            if (!Utils.IsDartUnlocked(types[i], targets[i]))
            {
                return types[i] == DartLockType.Level ? string.Format("Unlocked at Lv{0}", targets[i]) : string.Format("Beat {0} to unlock", Utils.OpponentNameFromEnum((OpponentNamesEnum)targets[i]));
            }
        }
        return null;
    }

    /// <summary>
    /// Sends the changed owned and viewed flags to the server when online.
    /// </summary>
    private void SaveDartStatus()
    {
        if (!SingletonMonoBehaviour<UserProfile>.Instance.Offline)
        {
            SingletonMonoBehaviour<UserProfile>.Instance.UpdateDarts();
        }
    }

    private void UpdateSelection()
    {
        bool owned = _selected != null && SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.HasPurchasedDartBit(_selected.DartContents.unique_id);

        if (BuyButton != null) BuyButton.SetActive(_selected != null && !owned);
        if (PriceText != null) PriceText.text = _selected != null && !owned ? Utils.IntToFormattedString(_selected.DartContents.price, false) : string.Empty;
        if (ItemName != null) ItemName.text = _selected != null ? _selected.DartContents.name : string.Empty;
    }

    private void BuyMore()
    {
        SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup();
        SingletonMonoBehaviour<MenuManager>.Instance.ShowCoinsOverlay();
    }

    private static void ClearChildren(Transform container)
    {
        for (int i = container.childCount - 1; i >= 0; i--)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    #endregion
}
