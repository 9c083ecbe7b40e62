/*
 * Base behaviour for popups: PageContent scales in and out with LeanTween, and each tween ends by
 * calling PageActive or PageInactive. Closing goes through MenuManager and plays a sound, and
 * optional Tab and Shift+Tab keys move focus between selectables. In Awake, a moveable popup is
 * shrunk and shifted while ads are visible. PageInactive reports the finished close animation to
 * MenuManager, so subclasses that override it need to call the base.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BasicPopupManager : BaseMenuManager
{
    /// <summary>
    /// When true, Update handles Tab and Shift+Tab focus navigation each frame.
    /// </summary>
    public bool TabbedInput;

    /// <summary>
    /// When false, Awake leaves the layout alone even when ads are visible.
    /// </summary>
    public bool Moveable = true;

    public override void Awake()
    {
        base.Awake();
        if (!Moveable)
        {
            return;
        }
        var rect = GetComponent<RectTransform>();
        // Layout changes only while the user still has ads and an ad is currently showing.
        if (UserProfile.Instance.RemovedAds || !MenuManager.Instance.AdsVisible()) return;
        // With a centred pivot, raising the centre by 62 and cutting the height by 124 keeps the
        // top edge in place and lifts the bottom edge by 124.
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, 62);
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, -124);

        // The search includes inactive children, so a disabled particles camera is found too; its
        // viewport then starts 10% up from the bottom of the screen.
        var particlesCamera = GetComponentInChildren<Camera>(true);
        if (particlesCamera != null)
        {
            particlesCamera.rect = new Rect(0.0f, 0.1f, 1.0f, 1.0f);
        }
    }

    public virtual void ClosePopup()
    {
        MenuManager.Instance.ClosePopup(true);
        AudioController.Play("popupAway");
    }

    public override void PageInactive()
    {
        base.PageInactive();
        // Passes this popup's rect to MenuManager once the close tween has finished.
        MenuManager.Instance.PopupAnimationComplete(GetComponent<RectTransform>());
    }

    public override void TransitionIn(bool forward)
    {
        AudioController.Play("popIn");
        // Both directions scale PageContent up to full size; PageActive runs only when the tween
        // completes.
        if (forward)
        {
            LeanTween.scale(PageContent, Vector2.one, MenuManager.PopupTransitionSpeed).setEase(LeanTweenType.easeOutExpo).setOnComplete(PageActive);
        }
        else
        {
            LeanTween.scale(PageContent, Vector2.one, MenuManager.PopupTransitionSpeed).setEase(LeanTweenType.easeOutExpo).setOnComplete(PageActive);
        }
    }

    public override void TransitionOut(bool forward)
    {
        // PageInactive runs only after PageContent has shrunk to zero.
        LeanTween.scale(PageContent, Vector3.zero, MenuManager.PopupTransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
    }

    public virtual void Update()
    {
        if (!TabbedInput)
        {
            return;
        }
        Selectable next = null;
        // Acts only on the frame Tab goes down while something is selected.
        if (Input.GetKeyDown(KeyCode.Tab) && EventSystem.current.currentSelectedGameObject != null)
        {
            var current = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
            // Shift+Tab follows the navigation link upward and plain Tab follows it downward; a
            // selected object without a Selectable leaves next null, so nothing changes.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                if (current != null)
                {
                    next = current.FindSelectableOnUp();
                }
            }
            else
            {
                if (current != null)
                {
                    next = current.FindSelectableOnDown();
                }
            }
        }
        if (next != null)
        {
            var inputField = next.GetComponent<InputField>();
            if (inputField != null)
            {
                inputField.OnPointerClick(new PointerEventData(EventSystem.current)); //move it forward, this is a trick
            }
            // Selection moves only after any InputField has been activated.
            EventSystem.current.SetSelectedGameObject(next.gameObject, new BaseEventData(EventSystem.current));
        }
    }
}
