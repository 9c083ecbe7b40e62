/*
 * One style tab in the dart shop. Config shows the pack title and series count, sets the new badge
 * from the darts of all its series, joins the tab to the toggle group and keeps its index for
 * TabSelected. An unlocked style draws a preview, either the pack image or the layered sprites of
 * its default dart; a locked style shows only the lock banner. TabSelected then reports the index
 * and the badge object to ShopManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopStyleItem : MonoBehaviour
{
    [HideInInspector]
    public ShopMenuManager ShopManager;
    public Transform ItemHolder;
    public Text SeriesText;
    public Text StyleTitle;
    public GameObject newItems;

    public Text LockedText;
    public GameObject LockedItem;
    public Toggle StyleToggle;

    public GameObject[] Overlays;

    private int _index;

    #region public

    public void Config(DartStyleContents item, ToggleGroup toggleGroup, int index)
    {
        StyleTitle.text = item.pack_title;
        // Counts series, not darts, so three series read "3 Series".
        SeriesText.text = string.Format("{0} Series", item.series.Count);

        bool isAllOld = true;

        foreach (DartSeriesContents series in item.series)
        {
            foreach (DartContents dart in series.darts)
            {
                // A single new dart in any series is enough to show the badge.
                if (SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.IsItemNew(dart.unique_id, dart.lock_type, dart.lock_target))
                {
                    isAllOld = false;
                    break;
                }
            }
        }
        
        newItems.SetActive(!isAllOld);
        StyleToggle.group = toggleGroup;
        _index = index;

        // A locked style builds no preview image and keeps its overlays as set in the scene.
        if (item.lock_type == DartLockType.Level && !Utils.IsDartUnlocked(item.lock_type, item.lock_target))
        {
            LockedItem.SetActive(true);
            LockedText.text = string.Format("Unlocked at Lv{0}", item.lock_target);
        }
        else if (item.lock_type == DartLockType.Opponent && !Utils.IsDartUnlocked(item.lock_type, item.lock_target))
        {
            LockedItem.SetActive(true);
            LockedText.text = string.Format("Beat {0} to unlock", Utils.OpponentNameFromEnum((OpponentNamesEnum)item.lock_target));
        }
        else
        {
            LockedItem.SetActive(false);

            // Without a pack image, the preview uses the dart at default_item_index in the series
            // at default_series_index; both indices must be in range.
            if (string.IsNullOrEmpty(item.pack_image))
            {
                DartContents dart = item.series[item.default_series_index].darts[item.default_item_index];
                if (Overlays != null)
                {
                    for (int i = 0; i < Overlays.Length; i++)
                    {
                        // Only the overlay at the dart's shape value stays active, as in the shop
                        // cells.
                        Overlays[i].SetActive(i == (int)dart.dart_shape);
                    }
                }
                for (int i = 0; i < dart.sprites.Count; i++)
                {
                    GameObject partGO = new GameObject();
                    partGO.transform.SetParent(ItemHolder, false);
                    partGO.name = "Part_" + (i + 1);
                    Image partImage = (Image)partGO.AddComponent<Image>();
                    Atlas.AssignSprite(partImage, dart.sprites[i]);
                    partImage.rectTransform.anchorMin = new Vector2(0f, 0f);
                    partImage.rectTransform.anchorMax = new Vector2(1f, 1f);
                    partImage.rectTransform.anchoredPosition = Vector2.zero;
                    partImage.rectTransform.offsetMax = Vector2.zero;
                    partImage.rectTransform.offsetMin = Vector2.zero;
                    partImage.preserveAspect = true;

                    Color color = Color.white;
                    // The stored hex colours lack the "#", which is added before parsing; colours
                    // is read with the sprite index.
                    ColorUtility.TryParseHtmlString("#" + dart.colours[i], out color);
                    partImage.color = color;
                }
            }
            else
            {
                GameObject partGO = new GameObject();
                partGO.transform.SetParent(this.transform, false);
                // Making it the first sibling puts the backing image behind every other child, so
                // labels and badges draw on top of it.
                partGO.transform.SetAsFirstSibling();
                partGO.name = "BackingImage";
                Image partImage = (Image)partGO.AddComponent<Image>();
                Atlas.AssignSprite(partImage, item.pack_image);
                partImage.rectTransform.anchorMin = new Vector2(0f, 0f);
                partImage.rectTransform.anchorMax = new Vector2(1f, 1f);
                partImage.rectTransform.anchoredPosition = Vector2.zero;
                partImage.rectTransform.offsetMax = Vector2.zero;
                partImage.rectTransform.offsetMin = Vector2.zero;
                // A pack image takes the place of the shape overlays, so all of them are hidden.
                foreach(GameObject go in Overlays)
                {
                    go.gameObject.SetActive(false);

                }
            }
        }
    }

    public void TabSelected()
    {
        // Passes the stored index and this tab's new badge object to ShopManager.
        ShopManager.ChangeStyle(_index, newItems);
    }

    #endregion
}
