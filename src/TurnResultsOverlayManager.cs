/*
 * Results overlay shown after a turn. PageActive fills both players' names, avatars and levels and
 * subscribes to balance and friend-list events. ClearPage then records the animated parts' resting
 * positions and moves them off-screen. A background fade calls Results, which tweens them back and
 * calls RevealScreen to show the stats panel for the selected game mode. Transitions skip
 * animation and call PageActive or PageInactive directly, and PageInactive removes the event
 * handlers. Done tears down the current game mode and closes the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnResultsOverlayManager : BasicOverlayManager
{
    //General
    [Header("Game Results Page - General")]
    public RectTransform ButtonHolder;
    /// <summary>
    /// Resting position of ButtonHolder, recorded by ClearPage and used as the target in Results.
    /// </summary>
    private Vector2 butHoldPos;
    public Image Fade;
    public Color FadeColor;
    /// <summary>
    /// Resting position of the score text, recorded by ClearPage.
    /// </summary>
    private Vector2 scorePos;
    public Text ScoreTxt;

    //Player 1
    [Header("Player 1")]
    public Text Name1;
    public Text Score1;
    public ImageLoader Profile1;
    /// <summary>
    /// Resting position of player 1's panel; the player 2 field works the same way.
    /// </summary>
    private Vector2 Player1HoldPos;
    public GameObject Player1Hold;
    public Text Level1;
    public Text XP1;
    public GameObject StatsTitle;

    //Player 2
    [Header("Player 2")]
    public Text Name2;
    public Text Score2;
    public ImageLoader Profile2;
    private Vector2 Player2HoldPos;
    public GameObject Player2Hold;
    public Text Level2;

    //Friend Button
    public GameObject FriendHolder;
    public GameObject FriendAdd;

    //Stats Controls
    [Header("Stats")]
    public X01StatsControl X01StatsControl;
    public ClockStatsControl ClockStatsControl;
    public CricketStatsControl CricketStatsControl;
    /// <summary>
    /// Resting position of the X01 stats panel, also used as the slide-in target for the clock and
    /// cricket panels.
    /// </summary>
    private Vector2 StatsPos;

    [Header("Header")]
    public GameObject HeaderBar;
    private Vector2 HeadPos;
    public GameObject HeadButtons;

    //Balance
    public Text BalanceText;

    public override void PageActive()
    {
        base.PageActive();

        BalanceUpdated();
        // Shown once now, then on each balance event until PageInactive or Done unsubscribes.
        UserProfile.balanceUpdated += BalanceUpdated;

        Name1.text = UserProfile.Instance.Username;
        Profile1.ImageURL = UserProfile.Instance.SmallAvatarURL;
        Level1.text = UserProfile.Instance.GeneralStats.Level.ToString();

        // The opponent comes from GameModeManager's current selection, which must be set before
        // this page opens.
        OpponentProfile opponent = GameModeManager.Instance.SelectedOpponent;
        Name2.text = opponent.Username;
        Profile2.ImageURL = opponent.SmallAvatar;
        Level2.text = opponent.GeneralStats.Level.ToString();

        // ClearPage treats current positions as the resting targets, so it has to run while
        // everything is in place; on a page left offset, those offsets would become the targets.
        ClearPage();

        // The add-friend button shows only for non-friends, and only then does the page listen for
        // friend-list changes so friendsUpdated can toggle it.
        if (ChatManager.Instance.AlreadyFriends(opponent.PlayerToken))
        {
            FriendAdd.SetActive(false);
        }
        else
        {
            ChatManager.friendListUpdated += friendsUpdated;
            FriendAdd.SetActive(true);
        }

        //Fade Background
        LeanTween.value(gameObject, Fade.color, FadeColor, 0.3f).setOnUpdate
        (
            (Color val) =>
            {
                // Each tween step copies the interpolated colour. It runs from the transparent
                // colour set by ClearPage to FadeColor over 0.3 seconds, and Results runs on
                // completion.
                Fade.color = val;
            }
        )
        .setOnComplete(Results);
    }

    public override void PageInactive()
    {
        base.PageInactive();

        // Removing a handler that was never added has no effect on a C# event, so both are removed
        // whatever the friend state was.
        UserProfile.balanceUpdated -= BalanceUpdated;
        ChatManager.friendListUpdated -= friendsUpdated;
    }

    public override void TransitionIn(bool forward)
    {
        // No transition animation: activation happens at once, and the fade and slide-ins run from
        // PageActive.
        PageActive();
    }

    public override void TransitionOut(bool forward)
    {
        PageInactive();
    }

    //Side Button Events
    public void AddFriend_OnClick()
    {
        // Only sends the request; the button is updated by friendsUpdated if the friend-list event
        // fires.
        ChatManager.Instance.AddFriend(GameModeManager.Instance.SelectedOpponent.PlayerToken);
    }

    public void Done_OnClick()
    {
        // Unsubscribes before the game mode is torn down and the overlay closes.
        UserProfile.balanceUpdated -= BalanceUpdated;
        MenuManager.Instance.ShowGameLoading(false, false);
        GameModeManager.CurrentGameMode.TearDown();
        CloseOverlay();
    }

    public void WatchAd_OnClick()
    {
        GameAnalytics.Instance.LogEvent("Ads", "SocialTurn");
        AdManager.RequestAndShowVideoAd(PlayerPrefs.GetInt("AdCoins", 15));
    }

    private void Results()
    {
        //Score Up
        LeanTween.move(ScoreTxt.GetComponent<RectTransform>(), scorePos, 0.4f).setDelay(0.2f).setEase(LeanTweenType.easeOutBounce);

        //Players Holders In
        LeanTween.move(Player1Hold.GetComponent<RectTransform>(), Player1HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(Player2Hold.GetComponent<RectTransform>(), Player2HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);

        //Header In
        LeanTween.move(HeaderBar.GetComponent<RectTransform>(), new Vector2(0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad);

        //Button Holder
        LeanTween.move(ButtonHolder.GetComponent<RectTransform>(), butHoldPos, 0.4f).setEase(LeanTweenType.easeOutElastic);

        // RevealScreen starts the player panel tweens again toward the same targets.
        RevealScreen();
    }

    /// <summary>
    /// Records each animated element's resting anchoredPosition, then offsets it: player 1 moves
    /// 400 left, player 2 400 right, the score 400 up, the header 200 up and the stats panels 900
    /// right. For example, a score at (0, 300) is stored in scorePos and placed at (0, 700).
    /// </summary>
    private void ClearPage()
    {
        //Overlay
        Fade.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, 0f);

        //Header Buttons
        HeadButtons.SetActive(false);

        //Players Holders Out
        Player1HoldPos = Player1Hold.transform.GetComponent<RectTransform>().anchoredPosition;
        Player1Hold.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Player1HoldPos.x - 400, Player1HoldPos.y);

        Player2HoldPos = Player2Hold.transform.GetComponent<RectTransform>().anchoredPosition;
        Player2Hold.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(Player2HoldPos.x + 400, Player2HoldPos.y);

        //Score
        scorePos = ScoreTxt.transform.GetComponent<RectTransform>().anchoredPosition;
        ScoreTxt.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(scorePos.x, scorePos.y + 400);

        //Header Out
        HeadPos = HeaderBar.transform.GetComponent<RectTransform>().anchoredPosition;
        HeaderBar.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(HeadPos.x, HeadPos.y + 200);

        //Button Holder
        butHoldPos = ButtonHolder.transform.GetComponent<RectTransform>().anchoredPosition;
        ButtonHolder.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(HeadPos.x, HeadPos.y - 500);

        X01StatsControl.gameObject.SetActive(false);
        CricketStatsControl.gameObject.SetActive(false);
        ClockStatsControl.gameObject.SetActive(false);
        // All three stats panels are placed relative to the X01 panel's position.
        StatsPos = X01StatsControl.transform.GetComponent<RectTransform>().anchoredPosition;
        X01StatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
        CricketStatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
        ClockStatsControl.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(StatsPos.x + 900, StatsPos.y);
        StatsTitle.SetActive(false);
    }

    /// <summary>
    /// Turns on only the stats panel for the selected game mode, fills it with match stats and
    /// scores, and shows the header buttons and stats title.
    /// </summary>
    private void RevealScreen()
    {
        //Players Holders In
        LeanTween.move(Player1Hold.GetComponent<RectTransform>(), Player1HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
        LeanTween.move(Player2Hold.GetComponent<RectTransform>(), Player2HoldPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
        // Reads the level again; PageActive already set it once.
        Level1.text = UserProfile.Instance.GeneralStats.Level.ToString();

        //Header Buttons
        HeadButtons.SetActive(true);

        //Stats
        BaseStatsControl statsControl = null;
        // Only X01, Clock and Cricket assign statsControl; any other mode reaches SetupStats with
        // it still null.
        switch (GameModeManager.Instance.SelectedGameMode)
        {
            case GameMode.GameModeX01:
                X01StatsControl.gameObject.SetActive(true);
                ClockStatsControl.gameObject.SetActive(false);
                CricketStatsControl.gameObject.SetActive(false);
                statsControl = X01StatsControl;
                break;
            case GameMode.GameModeClock:
                X01StatsControl.gameObject.SetActive(false);
                ClockStatsControl.gameObject.SetActive(true);
                CricketStatsControl.gameObject.SetActive(false);
                statsControl = ClockStatsControl;
                LeanTween.move(ClockStatsControl.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
                break;
            case GameMode.GameModeCricket:
                X01StatsControl.gameObject.SetActive(false);
                ClockStatsControl.gameObject.SetActive(false);
                CricketStatsControl.gameObject.SetActive(true);
                statsControl = CricketStatsControl;
                LeanTween.move(CricketStatsControl.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
                break;
        }

        var stats = GameModeManager.CurrentGameMode.GetMatchStats();
        var scores = GameModeManager.CurrentGameMode.GetScores();
        // Passes the first two entries of the stats and scores arrays, so each array needs at
        // least two.
        statsControl.SetupStats(stats[0], stats[1], scores[0], scores[1]);
        // Slides the X01 panel in; in the clock and cricket cases this moves the hidden X01 panel.
        LeanTween.move(X01StatsControl.GetComponent<RectTransform>(), StatsPos, 0.4f).setEase(LeanTweenType.easeOutQuad);
        StatsTitle.SetActive(true);
    }

    private void BalanceUpdated()
    {
        // Runs on every balance event while subscribed, as well as once from PageActive.
        BalanceText.text = Utils.IntToFormattedString(UserProfile.Instance.GeneralStats.Balance, false);
    }

    private void friendsUpdated()
    {
        // Called on each friend-list change and hides the add button once the opponent is a
        // friend.
        if (ChatManager.Instance.AlreadyFriends(GameModeManager.Instance.SelectedOpponent.PlayerToken))
        {
            FriendAdd.SetActive(false);
        }
        else
        {
            FriendAdd.SetActive(true);
        }
    }
}
