/*
 * One dart cell in the shop grid. ConfigureCell chooses a locked or unlocked display from the
 * series lock, the player's level and beaten opponents, then shows the overlay matching the dart's
 * shape. The unlocked path builds coloured sprite layers, copies the dart into DartBit and shows
 * the price or owned box. The locked path builds black silhouettes and disables the toggle.
 * Item_OnClick passes the cell to ShopManager only when it is unlocked.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{
    public Transform ItemHolder;
    public Text Price;
    public GameObject PriceBox;
    public GameObject OwnedBox;
    public Text LockedText;
    public GameObject LockedItem;
    public GameObject OwnedItem;
    public GameObject NotOwnedItem;
    public Toggle SeriesToggle;
    public Image Mask;
    public Image Block;
    public GameObject Selected;
    /// <summary>
    /// Indexed by the dart_shape value; ConfigureCell activates only the entry at that index.
    /// </summary>
    public GameObject[] Overlays;

    [HideInInspector]
    public ShopMenuManager ShopManager;
    /// <summary>
    /// Built by ConfigureUnlocked and not set for locked cells.
    /// </summary>
    public DartStructure DartBit;

    bool _isLocked;
    public DartContents DartContents;

    #region public

    /// <summary>
    /// Check order matters. A locked series wins over the dart's own lock, and only the level and
    /// opponent cases show the LockedItem banner and reason text.
    /// </summary>
    public void ConfigureCell(DartContents item, bool seriesLocked)
    {
        this.DartContents = item;
        if (seriesLocked)
        {
            ConfigureLocked(item);
        }
        else if (item.lock_type == DartLockType.Level && SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level < item.lock_target)
        {
            LockedItem.SetActive(true);
            GetComponent<Image>().color = Utils.ConvertColor(0, 10, 19, 255);
            LockedText.text = string.Format("Unlocked at Lv{0}", item.lock_target);
            ConfigureLocked(item);
        }
        else if (item.lock_type == DartLockType.Opponent && !SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.HasPlayerBeatenOpponent((OpponentNamesEnum)item.lock_target))
        {
            LockedItem.SetActive(true);
            GetComponent<Image>().color = Utils.ConvertColor(0, 10, 19, 255);
            LockedText.text = string.Format("Beat {0} to unlock", Utils.OpponentNameFromEnum((OpponentNamesEnum)item.lock_target));
            ConfigureLocked(item);
        }
        else
        {
            ConfigureUnlocked(item);
        }

        if (Overlays != null)
        {
            for (int i = 0; i < Overlays.Length; i++)
            {
                // With a dart_shape value of 2, only Overlays[2] is active and all the others are
                // hidden.
                Overlays[i].SetActive(i == (int)item.dart_shape);
            }
        }
    }

    #endregion

    #region private

    /// <summary>
    /// Builds a single black layer with no sprite, stretched over ItemHolder.
    /// </summary>
    private void ConfigureLocked()
    {
        _isLocked = true;
        SeriesToggle.enabled = false;

        PriceBox.SetActive(false);
        OwnedBox.SetActive(false);

        if (Mask != null)
        {
            Mask.color = Utils.ConvertColor(0, 30, 68, 255);
        }

        Block.color = Utils.ConvertColor(0, 30, 68, 255);

        GameObject partGO = new GameObject();
        partGO.transform.SetParent(ItemHolder, false);
        partGO.name = "Part_" + 1;
        Image partImage = (Image)partGO.AddComponent<Image>();
        partImage.rectTransform.anchorMin = new Vector2(0f, 0f);
        partImage.rectTransform.anchorMax = new Vector2(1f, 1f);
        partImage.rectTransform.anchoredPosition = Vector2.zero;
        partImage.rectTransform.offsetMax = Vector2.zero;
        partImage.rectTransform.offsetMin = Vector2.zero;
        partImage.preserveAspect = true;
        partImage.color = Color.black;
    }

    private void ConfigureLocked(DartContents item)
    {
        _isLocked = true;
        SeriesToggle.enabled = false;

        PriceBox.SetActive(false);
        OwnedBox.SetActive(false);

        if (Mask != null)
        {
            Mask.color = Utils.ConvertColor(0, 30, 68, 255);
        }

        Block.color = Utils.ConvertColor(0, 30, 68, 255);
        // Adds one stretched layer per sprite, stacked over ItemHolder; the black colour turns
        // them into a silhouette of the dart.
        for (int i = 0; i < item.sprites.Count; i++)
        {
            GameObject partGO = new GameObject();
            partGO.transform.SetParent(ItemHolder, false);
            partGO.name = "Part_" + (i + 1);
            Image partImage = (Image)partGO.AddComponent<Image>();
            Atlas.AssignSprite(partImage, item.sprites[i]);
            partImage.rectTransform.anchorMin = new Vector2(0f, 0f);
            partImage.rectTransform.anchorMax = new Vector2(1f, 1f);
            partImage.rectTransform.anchoredPosition = Vector2.zero;
            partImage.rectTransform.offsetMax = Vector2.zero;
            partImage.rectTransform.offsetMin = Vector2.zero;
            partImage.preserveAspect = true;
            partImage.color = Color.black;
        }
    }

    private void ConfigureUnlocked(DartContents item)
    {
        _isLocked = false;

        Price.text = Utils.IntToFormattedString(item.price, false);

        // DartBit is a fresh copy of the dart's display fields for ShopManager to use after
        // selection.
        DartBit = new DartStructure();
        DartBit.unique_id = item.unique_id;
        DartBit.mesh = item.mesh;
        DartBit.texture = item.texture;
        DartBit.normal = item.normal;
        DartBit.tricolor = item.triColor;
        DartBit.shine = item.shine;
        DartBit.brightness = item.brightness;
        DartBit.cubestrength = item.cubestrength;
        DartBit.price = item.price;
        DartBit.extras = item.extras;

        List<string> colourList = new List<string>();
        // colours is read with the sprite index, so it needs at least as many entries as sprites.
        for (int i = 0; i < item.sprites.Count; i++)
        {
            GameObject partGO = new GameObject();
            partGO.transform.SetParent(ItemHolder, false);
            partGO.name = "Part_" + (i + 1);
            Image partImage = (Image)partGO.AddComponent<Image>();
            Atlas.AssignSprite(partImage, item.sprites[i]);
            partImage.rectTransform.anchorMin = new Vector2(0f, 0f);
            partImage.rectTransform.anchorMax = new Vector2(1f, 1f);
            partImage.rectTransform.anchoredPosition = Vector2.zero;
            partImage.rectTransform.offsetMax = Vector2.zero;
            partImage.rectTransform.offsetMin = Vector2.zero;
            partImage.preserveAspect = true;

            colourList.Add(item.colours[i]);

            Color color = Color.white;
            // Colours are stored as hex without the leading "#", so "FF8800" is parsed as
            // "#FF8800".
            ColorUtility.TryParseHtmlString("#" + item.colours[i], out color);
            partImage.color = color;
        }

        DartBit.colours = colourList.ToArray();

        // DartContents was set to item at the start of ConfigureCell, so this checks the same
        // dart.
        if (SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.HasPurchasedDartBit(DartContents.unique_id))
        {
            PriceBox.SetActive(false);
            OwnedBox.SetActive(true);
        }
        else
        {
            PriceBox.SetActive(true);
            OwnedBox.SetActive(false);
        }
    }

    public void Item_OnClick()
    {
        // Locked cells ignore clicks entirely and play no sound.
        if (!_isLocked)
        {
            ShopManager.ItemSelected(this);
            AudioController.Play("Click");
        }
    }

    #endregion

    public void toggleTest()
    {
        // Mirrors this object's Toggle state onto the Selected marker.
        Selected.SetActive(GetComponent<Toggle>().isOn);
    }
}
