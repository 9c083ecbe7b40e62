/*
 * One series row in the dart shop. Config labels the row, decides whether the whole series is
 * locked, and creates a ShopItem cell for each dart inside SeriesContents. It shows the new badge
 * only when the series is open and holds at least one new dart. ShopManager must be assigned
 * before Config, because each cell receives it and the current selection is read from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSeriesItem : MonoBehaviour
{
    [HideInInspector]
    public ShopMenuManager ShopManager;
    public GameObject SeriesContents;
    public GridLayoutGroup SeriesGrid;

    public Text SeriesText;
    public Text LockedText;
    public GameObject LockedItem;
    public GameObject NewItem;

    #region public void Config(DartSeriesContents item ,GameObject ItemPrefab, ToggleGroup toggleGroup, int index)
    public void Config(DartSeriesContents item ,GameObject ItemPrefab, ToggleGroup toggleGroup, int index)
    {
        SeriesText.text = item.series_name;
        bool isLocked = false;

        // The series lock is checked once here and passed to every cell, where it overrides each
        // dart's own lock.
        if (item.lock_type == DartLockType.Level && !Utils.IsDartUnlocked(item.lock_type, item.lock_target))
        {
            isLocked = true;
            LockedItem.SetActive(true);
            GetComponent<Image>().color = Utils.ConvertColor(0, 10, 19, 255);
            LockedText.text = string.Format("Unlocked at Lv{0}", item.lock_target);
        }
        else if (item.lock_type == DartLockType.Opponent && !Utils.IsDartUnlocked(item.lock_type, item.lock_target))
        {
            isLocked = true;
            LockedItem.SetActive(true);
            GetComponent<Image>().color = Utils.ConvertColor(0, 10, 19, 255);
            LockedText.text = string.Format("Beat {0} to unlock", Utils.OpponentNameFromEnum((OpponentNamesEnum)item.lock_target));
        }

        bool isAllOld = true;

        foreach (DartContents dart in item.darts)
        {
            ShopItem shopItem = Instantiate(ItemPrefab).GetComponent<ShopItem>();
            // Sharing one ToggleGroup across the cells lets only one dart be selected at a time.
            shopItem.SeriesToggle.group = toggleGroup;
            shopItem.transform.SetParent(SeriesContents.transform, false);
            shopItem.ShopManager = ShopManager;
            shopItem.ConfigureCell(dart, isLocked);

            // Only the dart matching ShopManager's current id starts switched on; every other one
            // is set off explicitly.
            if (dart.unique_id == ShopManager.GetCurrentUniqueId())
            {
                shopItem.SeriesToggle.isOn = true;
            }
            else
            {
                shopItem.SeriesToggle.isOn = false;
            }

            // Once a new dart is found the flag stays false, and the remaining IsItemNew lookups
            // are skipped.
            if (isAllOld)
            {
                if (SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.IsItemNew(dart.unique_id, dart.lock_type, dart.lock_target))
                {
                    isAllOld = false;
                }
            }
        }

        // A locked series never shows the new badge, even if it holds new darts.
        if (isAllOld || isLocked)
        {
            NewItem.SetActive(false);
        }
        else
        {
            NewItem.SetActive(true);
        }
    }
    #endregion
}
