/*
 * Base for menu pages: Start logs the page's GameObject name as a screen. PageActive shows help
 * once per page, tracked by a PlayerPrefs flag keyed on that name that starts at 1 and is set to 0
 * after the first showing.
 */
using UnityEngine;

public abstract class BaseMenuManager : MonoBehaviour
{
    public RectTransform PageContent;
    public bool AdbarEnabled = true;

    public virtual void Awake()
    {

    }

    public virtual void Start()
    {
        SingletonMonoBehaviour<GameAnalytics>.Instance.LogScreen(name);
    }

    public virtual void PageActive()
    {
        if (FirstTimeOpen)
        {
            SingletonMonoBehaviour<HelpManager>.Instance.ShowHelp(this.transform, true);
            PlayerPrefs.SetInt(string.Format("{0}_firsttime", name), 0);
        }
    }

    public virtual void PageInactive()
    {

    }

    public bool FirstTimeOpen
    {
        get
        {
            // A missing key reads as 1, so a page that has never been opened counts as a
            // first-time open.
            return PlayerPrefs.GetInt(string.Format("{0}_firsttime", name), 1) == 1;
        }
    }

    public abstract void TransitionIn(bool forward);
    public abstract void TransitionOut(bool forward);

    //Basic methods
    public void ShowPlayerProfileUI_OnClick(bool player)
    {
        SingletonMonoBehaviour<MenuManager>.Instance.ShowPlayerProfile(player);
    }
}
