/*
 * Plays a padlock-unlocking sequence when the popup starts, then reveals the unlocked item with a
 * text chosen by UnlockType. Start calls Reset to shrink and hide the animated parts, then chains
 * LeanTween tweens on delays. The padlock grows and tilts, the arm springs up at 0.4 s, the
 * new-unlock label pops in at 0.8 s and the lock fades from 1.1 s; the fade's completion calls
 * ShowUnlocked. ClosePopup defers to a showing game-results overlay. The share buttons post to
 * Twitter directly, or to Facebook after shortening a link.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockPopUpManager : BasicPopupManager
{
	public GameObject Padlock;
    public Image PadBody;
	public Image PadlockArm;
	public Image PadlockFlare;
	public Text NewUnlock;
    public GameObject UnlockedItem;
    public Text ShopText;
	public GameObject OkButton;
    public Image Spinner;
    public GameObject[] unlockTypeObj;

    public UnlockTypeEnum UnlockType;
		
    public override void Start()
    {   
        base.Start();

        // Must run before the tweens, since they scale parts up from zero and the OK button slides
        // in from -900.
        Reset();

        AudioController.Play("pop");

		LeanTween.scale(Padlock, Vector2.one, 0.3f);
		LeanTween.rotateAroundLocal(Padlock.transform.gameObject, Vector3.forward, -20f, 0.3f);
		LeanTween.scale(PadlockFlare.rectTransform, Vector2.one, 0.3f).setDelay(0.2f);
		// The flare turns once every 4 seconds and keeps looping until ShowUnlocked shrinks it.
		LeanTween.rotateAroundLocal(PadlockFlare.rectTransform, Vector3.forward, 360f, 4f).setLoopClamp();

		LeanTween.move(PadlockArm.rectTransform, new Vector2(0f, 108f), 0.4f).setEase(LeanTweenType.easeInOutElastic).setDelay(0.4f);
		AudioController.Play("unlock", 1f, 0.4f, 0f);

		LeanTween.scale(NewUnlock.rectTransform, Vector2.one, 0.3f).setEase(LeanTweenType.easeInOutElastic).setDelay(0.8f);
		AudioController.Play("pop", 1f, 0.9f, 0f);
		AudioController.Play("Coin award4", 0f, 1f, 0f);

		LeanTween.alpha(PadBody.rectTransform, 0f, 0.4f).setDelay(1.1f);
		// Only this tween has a completion callback, so ShowUnlocked runs once, when the arm has
		// faded at about 1.5 s.
		LeanTween.alpha(PadlockArm.rectTransform, 0f, 0.4f).setDelay(1.1f).setOnComplete(ShowUnlocked);
    }

	void ShowUnlocked()
	{
        // Every listed case activates unlockTypeObj[0]. ShopItem uses a plain text; the others
        // fill SpecialUnlockFormat with an opening rich-text color tag, the type name and the
        // closing tag. Style entries share one color, series entries another, and the opponent
        // flight has its own. An UnlockType not listed leaves ShopText and the objects unchanged,
        // but the tweens below still run.
        switch (UnlockType)
        {
		case UnlockTypeEnum.ShopItem:
                unlockTypeObj[0].SetActive(true);
                ShopText.text = I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_GeneralNewItems");
                break;
		case UnlockTypeEnum.ShopItemFlightStyle:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#00ffffff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_FlightStyle"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemFlightSeries:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#ffff00ff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_FlightSeries"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemShaftStyle:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#00ffffff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_ShaftStyle"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemShaftSeries:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#ffff00ff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_ShaftSeries"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemBarrelStyle:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#00ffffff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_BarrelStyle"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemBarrelSeries:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#ffff00ff>", I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_BarrelSeries"), "</color>");
				break;
		case UnlockTypeEnum.ShopItemOpponentFlight:
				unlockTypeObj[0].SetActive(true);
				ShopText.text = string.Format(I2.Loc.ScriptLocalization.Get("NewUnlock/SpecialUnlockFormat"), "<color=#00FFA0FF>",I2.Loc.ScriptLocalization.Get("NewUnlock/NewUnlock_OpponentFlight"), "</color>");
				break;
		}

		// Lifts the label to make room, slides the OK button from its reset position up to -237,
		// and grows the item after a 0.1 s delay.
		LeanTween.move(NewUnlock.rectTransform, new Vector2(0f, 170f), 0.3f).setEase(LeanTweenType.easeInOutQuad);
		AudioController.Play("woosh", 1f, 0.2f, 0f);

		LeanTween.moveLocal(OkButton, new Vector2(0f, -237f), 0.3f).setEase(LeanTweenType.easeInOutQuad);

		LeanTween.scale(UnlockedItem, Vector2.one, 0.3f).setEase(LeanTweenType.easeInOutElastic).setDelay(0.1f);
        AudioController.Play("pop", 1f, 0.4f, 0f);
        AudioController.Play("synth1", 1f, 0.4f, 0f);

		LeanTween.scale(PadlockFlare.rectTransform, Vector2.zero, 0.3f).setDelay(0.1f);
	}

	public override void ClosePopup()
	{
		// if we are displaying level up overlay then show unlocks after that has closed.
		var currentOverlay = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentOverlay();
		// The type comparison is exact, so a subclass of GameResultsOverlayManager takes the else
		// branch and closes normally.
		if(currentOverlay != null && currentOverlay.GetType() == typeof(GameResultsOverlayManager))
		{
			// When CheckForLevelUp returns true, this popup is not closed here.
			if(!((GameResultsOverlayManager)SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentOverlay()).CheckForLevelUp())
			{
				base.ClosePopup();
			}
		}
		else
		{
			base.ClosePopup();
		}
	}

	void Reset()
	{
        PadlockFlare.rectTransform.localScale = Vector2.zero;
        Padlock.transform.localScale = Vector2.zero;
        NewUnlock.rectTransform.localScale = Vector2.zero;
        OkButton.transform.localPosition = new Vector2(0f, -900f);
        UnlockedItem.transform.localScale = Vector2.zero;
	}

	

    public override void Update()
	{
        // The null check lets the spinner be left unassigned.
        if(Spinner != null)
        {
		// Turns the spinner 300 degrees per second clockwise, scaled by frame time so the speed
		// does not depend on frame rate.
		Spinner.transform.Rotate(Vector3.forward, -300f * Time.deltaTime);
        }
	}


	#region Share Methods
	/// <summary>
	/// Sharing the text posted to Twitter.
	/// </summary>
	public void TwitterShare_OnClick()
	{	
        SocialShare.TwitterShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareTwitter"), PlayerPrefs.GetString("ShareLink")));
	}

	/// <summary>
	/// Sharing the text posted to Facebook.
	/// </summary>
	public void FacebookShare_OnClick()
	{		
        SingletonMonoBehaviour<MenuManager>.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_Loading"));
        // The "level" sharing URL is shortened first; the handler below shares whichever URL is
        // available.
        StartCoroutine(NetworkEngine.Instance.ShortenURL(Utils.GetSharingURL("level"), ShareResponseHandler));
    }
    private void ShareResponseHandler(Response response)
    {
        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
        // On a network error the long, unshortened URL is shared; otherwise the response body is
        // used as the short link.
        if (response.Error)
        {
            SocialShare.FBShareBrag (I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBDescription"), Utils.GetSharingURL("level"));
        }
        else
        {
            SocialShare.FBShareBrag (I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBDescription"), response.Body);   
        }
    }
	#endregion
}
