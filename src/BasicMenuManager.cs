/*
 * A sliding menu page. Transitions tween PageContent across by its own width, then call PageActive
 * or PageInactive when the slide ends. PageActive sets up the shared header, allows clicks and
 * refreshes the page. A refresh starts the background music if needed and reapplies the ad
 * spacing, which moves and shrinks the page and raises any child camera's viewport when ads are
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicMenuManager : BaseMenuManager
{
    protected bool _clickOK;

    protected Header _header;

    protected GameObject _camera;
    protected GameObject _dart;

    [Header("Basic Menu")]
    public bool PlaysMusic = true;
    public bool HeaderVisible = true;

    public override void Awake()
    {
        base.Awake();
        
        _camera = Camera.main.gameObject;
        _dart = SingletonMonoBehaviour<MenuManager>.Instance.BackgroundDart;

        // Applied in Awake, so the layout is already sized for ads before the first slide-in.
        SetAdSpace();
    }

    public override void PageActive()
    {
        base.PageActive();
       
        // The header is shared through MenuManager, so each page reapplies its own visibility
        // setting and reinitialises the header when it becomes active.
        _header = SingletonMonoBehaviour<MenuManager>.Instance.Header;
        _header.HeaderVisible = HeaderVisible;
        _header.Initialise();

        _clickOK = true;

        RefreshPage(false);
    }

    public override void PageInactive()
    {
        base.PageInactive();

        // Reports the end of the outgoing slide to MenuManager.
        SingletonMonoBehaviour<MenuManager>.Instance.MenuAnimationComplete();
    }

    public override void TransitionIn(bool forward)
    {
        if (forward)
        {
            AudioController.Play("forward");
            // A forward entry starts one page-width to the right and slides left to zero; a
            // backward entry comes in from the left.
            PageContent.anchoredPosition = new Vector2(PageContent.rect.width, 0f);
            LeanTween.move(PageContent, Vector2.zero, MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageActive);
        }
        else
        {
            AudioController.Play("back");
            PageContent.anchoredPosition = new Vector2(-PageContent.rect.width, 0f);
            LeanTween.move(PageContent, Vector2.zero, MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageActive);
        }
    }

    public override void TransitionOut(bool forward)
    {
        if (forward)
        {
            AudioController.Play("forward");
            // A forward exit leaves to the left, matching a forward entry that comes in from the
            // right.
            LeanTween.move(PageContent, new Vector2(-PageContent.rect.width, 0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
        }
        else
        {
            AudioController.Play("back");
            LeanTween.move(PageContent, new Vector2(PageContent.rect.width, 0f), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
        }
    }

    public virtual void GoToPage(RectTransform page)
    {
        SingletonMonoBehaviour<MenuManager>.Instance.GoToPage(page);
    }

    public void SetAdSpace()
    {
        RectTransform rt = GetComponent<RectTransform>();

        // Ads are shown only when they haven't been removed and this page allows the bar. Both
        // other cases hide ads and reset the offset and height to 0.
        if (!SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds)
        {
            if (AdbarEnabled)
            {
                SingletonMonoBehaviour<MenuManager>.Instance.ShowAds();
                // Raises the page by 50.8 and reduces its height by 99.5 to leave room for the
                // bar.
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 50.8f);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, -99.5f);

                Camera cam = GetComponentInChildren<Camera>(true);
                if (cam != null)
                {
                    // The viewport now starts 10% up the screen, leaving the bottom strip
                    // uncovered.
                    cam.rect = new Rect(0f, 0.1f, 1f, 1f);
                }
            }
            else
            {
                SingletonMonoBehaviour<MenuManager>.Instance.HideAds();
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0f);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, 0f);
            }
        }
        else
        {
            SingletonMonoBehaviour<MenuManager>.Instance.HideAds();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, 0f);
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, 0f);
        }
    }

    public virtual void RefreshPage(bool fromNotification)
    {
        // The track starts only when it isn't already playing, so a refresh doesn't restart it.
        if (PlaysMusic && !AudioController.IsPlaying("darts-rock"))
        {
            AudioController.PlayMusic("darts-rock");
        }
        
        SetAdSpace();
    }
}
