/*
 * Overlay page that fits itself around an optional ad bar and slides its content in and out. Awake
 * checks the profile's ad-removal flag and AdbarEnabled, then shows or hides ads and sets yPos.
 * Every later tween uses yPos as its target height. Forward transitions move the content
 * vertically and backward ones move it horizontally. Each tween's completion callback reports to
 * MenuManager through PageActive or PageInactive.
 */
using UnityEngine;

public class BasicOverlayManager : BaseMenuManager
{
	/// <summary>
	/// Vertical anchored offset of the content; it stays 0 unless the ad-bar branch in Awake sets
	/// it to 47.
	/// </summary>
	float yPos;

	public override void Awake ()
	{
		base.Awake();

		RectTransform rt = GetComponent<RectTransform>();
		// Ads show only when the user has not removed them and this page enables the ad bar; both
		// other paths hide them.
		if (!SingletonMonoBehaviour<UserProfile>.Instance.RemovedAds)
        {
            if(AdbarEnabled)
			{
                SingletonMonoBehaviour<MenuManager>.Instance.ShowAds();
				yPos = 47;
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, yPos);
				// With the bar on, the rect moves up 47 and its height shrinks by 95, so the
				// content clears the bar.
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, -95);

				Camera cam = GetComponentInChildren<Camera>(true);
				if (cam != null)
				{
					// Raises the child camera's viewport by 10% of the screen so the rendered view
					// lines up with the raised UI.
					cam.rect = new Rect(0, 0.1f, 1, 1);
				}
			}
			else
				SingletonMonoBehaviour<MenuManager>.Instance.HideAds();
        }
		else
			SingletonMonoBehaviour<MenuManager>.Instance.HideAds();
	}

	public virtual void CloseOverlay()
	{
		SingletonMonoBehaviour<MenuManager>.Instance.CloseOverlay();
	}

	public override void PageActive()
	{
		base.PageActive();
		// Reports an opened overlay with false; PageInactive reports a closed one with true.
		SingletonMonoBehaviour<MenuManager>.Instance.OverlayAnimationComplete(false);
	}
    
	public override void PageInactive()
	{
		base.PageInactive();
		SingletonMonoBehaviour<MenuManager>.Instance.OverlayAnimationComplete(true);
	}
	
	public override void TransitionIn(bool forward)
	{
        AudioController.Play("woosh");
		if(forward)
		{
			// Forward entry starts one content height below and rises to yPos; backward entry
			// starts one width to the left at yPos.
			PageContent.anchoredPosition = new Vector2(0,-PageContent.rect.height);
			LeanTween.move(PageContent, new Vector2(0,yPos), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageActive);
		}
		else
		{
			PageContent.anchoredPosition = new Vector2(-PageContent.rect.width,yPos);
			LeanTween.move(PageContent, new Vector2(0,yPos), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageActive);
		}
	}
	
	public override void TransitionOut(bool forward)
	{
        AudioController.Play("woosh");
		if(forward)
		{
			// Mirrors TransitionIn: forward exits to the left, backward drops below.
			LeanTween.move(PageContent, new Vector2(-PageContent.rect.width,yPos), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
		}
		else
		{
			LeanTween.move(PageContent, new Vector2(0,-PageContent.rect.height), MenuManager.TransitionSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(PageInactive);
		}
	}
}
