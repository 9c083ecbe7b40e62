/*
 * Plays a level-up animation for the local player and pays a coin reward for each level gained.
 * PrevXP must be set before Start, because Start calls LevelUp. LevelUp's ClearAll derives the
 * previous level and the number of levels gained from PrevXP and resets the visuals to that
 * previous state. The animation then fills the bar, flashes, and shows the new level with the
 * collect button; Collect pays the reward and reveals share and close. ClosePopup uses the same
 * previous level to decide whether to chain into an unlock popup.
 */
using System;
using SIS;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopupManager : BasicPopupManager
{
    public RectTransform UnlockPopup;
    public Text Level;
    public Image Bar;
    public RectTransform Flare1, Flare2;
    public GameObject Particles;
    public Image Flash;
    public GameObject CollectButton;
    public Text CollectCoinVal;
    public GameObject Share, Close;
    public Text levelUp, NewLeague;
    /// <summary>
    /// XP before the level-up; ClearAll turns it into the starting level and the starting bar fill.
    /// </summary>
    public int PrevXP;
    public GameResultsOverlayManager Manager;
    private int _levelsIncreased;
    private int _prevLevel;
    /// <summary>
    /// Delay in seconds before the collect button pops in; the flash fade waits this plus 0.5 s.
    /// </summary>
    float StartDelay = 0.8f;

    public override void Start()
    {
        base.Start();
        LevelUp();
    }

    public override void ClosePopup()
    {
        // The awards between the previous level and the current level decide what happens on
        // close.
        var unlocks = AwardsManager.Instance.AwardsForLevel(_prevLevel, SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
        if (unlocks.Count == 0)
        {
            if (Manager != null)
            {
                Manager.RevealScreen();
            }
            base.ClosePopup();
        }
        else
        {
            // The current popup is closed before the unlock popup is shown and fetched as current;
            // the cast assumes UnlockPopup carries an UnlockPopUpManager.
            MenuManager.Instance.ClosePopup(false);
            MenuManager.Instance.ShowPopup(UnlockPopup);
            var popup = (UnlockPopUpManager)MenuManager.Instance.GetCurrentPopup();
            // A single award shows its own unlock type; several awards collapse into the generic
            // ShopItem type.
            popup.UnlockType = unlocks.Count == 1 ? unlocks[0] : UnlockTypeEnum.ShopItem;
        }
    }

    public void LevelUp()
    {
        // ClearAll must come first, because it sets _prevLevel and _levelsIncreased, which Collect
        // and ClosePopup read later.
        ClearAll();
        AudioController.Play("LevelUp");

        // The level shown is derived from XP here, while the reward count in ClearAll uses the
        // stored Level.
        int newLevel = AwardsManager.Instance.GetLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

        // Stage one fills the bar from the previous level's fraction to full in 0.5 s; each later
        // stage starts in the previous stage's completion callback.
        LeanTween.value(gameObject, Bar.fillAmount, 1, 0.5f).setOnUpdate((float val) =>
        {
            Bar.fillAmount = val;
        }).setOnComplete(() =>
        {
            LeanTween.value(gameObject, 0, 1, 0.5f).setOnUpdate((float val) =>
            {
                Flash.fillAmount = val;
            }).setOnComplete(() =>
            {
                // Flash tween
                LeanTween.value(gameObject, Color.white, new Color(1, 1, 1, 0), 0.5f).setDelay(StartDelay + 0.5f).setOnUpdate((Color val) =>
                {
                    // Applied on each frame of the fade, which starts 1.3 s (StartDelay 0.8 + 0.5)
                    // after the flash fill completes.
                    Flash.color = val;
                });


                // The bar restarts from empty and fills to the fraction of progress through the
                // new level.
                LeanTween.value(gameObject, 0, AwardsManager.Instance.PercentageThroughLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP, newLevel), 0.5f).setOnUpdate((float val) =>
                {
                    Bar.fillAmount = val;
                });

                // Background particles
                Particles.SetActive(true);

                // Level up text
                Level.text = "" + newLevel;

                // Setup flares size
                Flare1.transform.localScale = Vector2.one;
                Flare2.transform.localScale = Vector2.one;

                // Rotate flares
                LeanTween.rotateAroundLocal(Flare1, Vector3.forward, 360, 4).setLoopClamp();
                // The two periods differ (4 s and 3 s), so the looping flares turn at different
                // speeds.
                LeanTween.rotateAroundLocal(Flare2, Vector3.forward, 360, 3).setLoopClamp();

                // Rank up text
                levelUp.text = I2.Loc.ScriptLocalization.Get("LevelUp/LevelUp_LevelledUp");
                NewLeague.text = I2.Loc.ScriptLocalization.Get("LevelUp/LevelUp_NewLeague");

                // Collect button
                CollectButton.SetActive(true);

                SingletonMonoBehaviour<UserProfile>.Instance.OwnedDarts.SetupItems();
                LeanTween.scale(CollectButton.GetComponent<RectTransform>(), Vector2.one, 0.3f).setEase(LeanTweenType.easeOutBounce).setDelay(StartDelay).setOnStart(() =>
                    {
                        AudioController.Play("Gained1");
                    });
            });
        });
    }

    public void Collect()
    {
        // Turns on the second child of the particle object as the collect effect, so that
        // hierarchy needs at least two children.
        Particles.transform.GetChild(1).gameObject.SetActive(true);
        LeanTween.delayedCall(0.1f, () =>
        {
            CollectButton.SetActive(false);
            Share.SetActive(true);
            Close.SetActive(true);
            // The reward is 50 coins per level gained; for example, going from level 3 to level 5
            // pays 100, and zero levels gained pays nothing.
            DBManager.IncreaseFunds("coins", 50 * _levelsIncreased);
            SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
            AudioController.Play("CollectCash");
        });
    }

    private void ClearAll()
    {
        int prevLevelXP = PrevXP;
        _prevLevel = AwardsManager.Instance.GetLevel(prevLevelXP);
        _levelsIncreased = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level - _prevLevel;

        Flare1.transform.localScale = Vector2.zero;
        Flare2.transform.localScale = Vector2.zero;

        Particles.SetActive(false);
        Bar.fillAmount = AwardsManager.Instance.PercentageThroughLevel(prevLevelXP, _prevLevel);
        Flash.fillAmount = 0;
        Level.text = _prevLevel.ToString();
        CollectButton.SetActive(false);

        Share.SetActive(false);
        Close.SetActive(false);

        CollectButton.transform.localScale = Vector2.zero;

        levelUp.text = I2.Loc.ScriptLocalization.Get("LevelUp/LevelUp_Levelling");
        NewLeague.text = I2.Loc.ScriptLocalization.Get("LevelUp/LevelUp_GoingUp");

        // Shows the same amount that Collect pays, for example '+100' for two levels.
        CollectCoinVal.text = String.Format("+{0}", 50 * _levelsIncreased);
    }

    public void TwitterShare_OnClick()
    {
        SocialShare.TwitterShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareTwitter"), PlayerPrefs.GetString("ShareLink")));
    }

    public void FacebookShare_OnClick()
    {
        MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_Loading"));
        StartCoroutine(NetworkEngine.Instance.ShortenURL(Utils.GetSharingURL("level"), ShareResponseHandler));
    }

    /// <summary>
    /// If the shortening request fails, the post falls back to the full level sharing URL.
    /// </summary>
    private void ShareResponseHandler(Response response)
    {
        MenuManager.Instance.HideDataLoading();
        if (response.Error)
        {
            SocialShare.FBShareBrag(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBDescription"), Utils.GetSharingURL("level"));
        }
        else
        {
            SocialShare.FBShareBrag(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBTitle"), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LevelShareFBDescription"), response.Body);
        }
    }

}
