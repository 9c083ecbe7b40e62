/*
 * Shows the picture of a newly opened location; Play Now closes the popup and opens the live
 * location page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LocationOpenedPopupManager : BasicPopupManager
{

    public Sprite[] Locations;
    public RectTransform LiveLocationPrefab;

    public Image LocationImage;

    public void Config(EnvironmentType type)
    {
        // The sprite array must follow the EnvironmentType order, because the enum value is used
        // as the index.
        LocationImage.sprite = Locations[(int)(type)];
    }

    public void PlayNow_OnClick()
    {
        ClosePopup();
        MenuManager.Instance.GoToPage(LiveLocationPrefab);
    }

}
