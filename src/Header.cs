/*
 * Slides the top header bar in and out and shows the user's balance. Initialise moves the bar to y
 * 0 when HeaderVisible is set and to y 140 otherwise, either tweened or at once. HeaderClickOK
 * blocks back clicks until the move finishes, and a finished slide-out deactivates the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Header : MonoBehaviour
{
    public BaseButtonTween BackButton;
    public Text BalanceText;

    private RectTransform _cachedTransform;

    public bool HeaderVisible
    {
        get;
        set;
    }
    
    public bool HeaderClickOK
    {
        get;
        set;
    }

    void Awake()
    {
        _cachedTransform = GetComponent<RectTransform>();
        // The bar starts in the hidden position, the same y 140 that Initialise moves it to when
        // hiding.
        _cachedTransform.anchoredPosition = new Vector2(0f, 140f);
    }

    void Start()
    {
        UserProfile.balanceUpdated += BalanceUpdated;
    }

    private void OnDestroy()
    {
        // Removing the handler keeps the event from calling a destroyed header.
        UserProfile.balanceUpdated -= BalanceUpdated;
    }

    public void Initialise(bool animated = true)
    {
        if (HeaderVisible)
        {
            BalanceUpdated();
            gameObject.SetActive(true);
            // The back button appears only when the menu reports that it can go back.
            BackButton.gameObject.SetActive(MenuManager.Instance.Menu_CanGoBack);

            if (animated)
            {
                LeanTween.move(_cachedTransform, new Vector3(0, 0, 0), MenuManager.TransitionSpeed).setEase(
                    LeanTweenType.easeInOutQuad).setOnComplete(TransitionFinished);
            }
            else
            {
                _cachedTransform.anchoredPosition = new Vector2(0f, 0f);
                HeaderClickOK = true;
            }
        }
        else
        {
            if (animated)
            {
                LeanTween.move(_cachedTransform, new Vector3(0, 140, 0), MenuManager.TransitionSpeed).setEase(
                    LeanTweenType.easeInOutQuad).setOnComplete(TransitionFinished);
            }
            else
            {
                _cachedTransform.anchoredPosition = new Vector2(0f, 140f);
                HeaderClickOK = true;
            }
        }
    }

    public void OpenPopup_OnClick(RectTransform popup)
    {
        MenuManager.Instance.ShowPopup(popup, true, true);
    }

    public void OpenOverlay_OnClick(RectTransform overlay)
    {
        MenuManager.Instance.ShowOverlay(overlay, true, true);
    }

    public void GoBack_OnClick()
    {
        if (HeaderClickOK)
        {
            // The flag is cleared before going back so repeated taps trigger only one GoBack,
            // until a transition or a non-animated Initialise sets it again.
            HeaderClickOK = false;
            MenuManager.Instance.GoBack();  
        }
    }

    private void TransitionFinished()
    {
        HeaderClickOK = true;

        // Deactivation waits for the slide-out to end so the hide animation stays visible.
        if(!HeaderVisible)
            gameObject.SetActive(false);
    }

    private void BalanceUpdated()
    {
        BalanceText.text = Utils.IntToFormattedString(UserProfile.Instance.GeneralStats.Balance, false);
    }
}
