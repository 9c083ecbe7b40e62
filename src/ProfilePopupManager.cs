/*
 * Fills a profile popup with either the local player's or the selected opponent's level progress
 * and lifetime stats for general, X01, Clock and Cricket play. Both setup paths share the four
 * Setup helpers, which format each ratio to two decimals and show '-' when its denominator is
 * zero. For an opponent who is not yet a friend, the popup listens to ChatManager's friend-list
 * event. When that opponent becomes a friend, it refetches their details, replaces the selected
 * opponent and runs SetupForOpponent again to show the head-to-head panel. ClosePopup removes the
 * listener and clears the game overlay flag.
 */
using System;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePopupManager : BasicPopupManager
{
    [Header("User")]
    public Text Username;
    public ImageLoader ProfilePicture;
    public Slider LevelSlider;
    public Text LevelText, FansRangeText;
    public Text TotalWinnings;
    public GameObject UserOptions;
    public GameObject OpponentOptions, OpponentFriends;

    [Header("HeadToHead")]
    public Text PlayerScore1;
    public Text PlayerScore2;
    public ImageLoader PlayerImage1;
    public ImageLoader PlayerImage2;

    [Header("General")]
    public Text OverallCurrentWinStreak;
    public Text OverallBestWinStreak;
    public Text WinPercentage;
    public Text TotalDartsThrown;
    public Text TotalGamesWon;
    
    [Header("X01")]
    public Text Num180s;
    public Text Num140s;
    public Text Num100s;
    public Text CheckoutPercent;
    public Text DartAverage;
    public Text HighestCheckout;
    public Text Perfect501;
    public Text Perfect301;
    public Text Checkouts100;
    
    [Header("Clock")]
    public Text ClockCurrentWinStreak;
    public Text ClockBestWinStreak;
    public Text DartsPerTarget;
    public Text PerfectClock;

    [Header("Cricket")]
    public Text CricketCurrentWinStreak;
    public Text CricketBestWinStreak;
    public Text PerfectCricket;
    public Text MPR;
    public Text Num9Marks;
    public Text Num5Marks;

    public GameObject RequestSent;

    public void SetupForPlayer()
    {
        Username.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
        ProfilePicture.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.AvatarURL;
        TotalWinnings.text = Utils.IntToFormattedString(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Winnings, false);
        // The slider takes the fraction of progress through the current level from AwardsManager;
        // the text below shows the same progress as raw XP against the level's total.
        LevelSlider.value = AwardsManager.Instance.PercentageThroughLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP, SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
        LevelText.text = String.Format("{0}", SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
        int totalFansNeeded = AwardsManager.Instance.XPNeeded(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
        int currentFans = AwardsManager.Instance.XPThroughCurrentLevel(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP, SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level);
        // Reads as current over needed, for example '120 / 400'.
        FansRangeText.text = String.Format("{0} / {1}", currentFans, totalFansNeeded);

        SetupGeneral(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats);
        SetupX01(SingletonMonoBehaviour<UserProfile>.Instance.TotalX01Stats);
        SetupClock(SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats);
        SetupCricket(SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats);

        // The player's own buttons are shown and both opponent panels are hidden.
        UserOptions.SetActive(true);
        OpponentOptions.SetActive(false);
        OpponentFriends.SetActive(false);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        // Removing a handler that was never added leaves the event unchanged, so this is also
        // correct after the player or friend paths.
        ChatManager.friendListUpdated -= friendsUpdated;
        SingletonMonoBehaviour<GameManager>.Instance.OverlayVisible = false;
    }

    public void SetupForOpponent()
    {
        // Reads the opponent from GameModeManager, so SelectedOpponent must be set before this
        // call; friendsUpdated and GetPlayerResponseHandler also read or replace it.
        OpponentProfile opp = GameModeManager.Instance.SelectedOpponent;
        Username.text = opp.Username;
        ProfilePicture.ImageURL = opp.Avatar;
        TotalWinnings.text = Utils.IntToFormattedString(opp.GeneralStats.Winnings, false);
        LevelSlider.value = AwardsManager.Instance.PercentageThroughLevel(opp.GeneralStats.XP, opp.GeneralStats.Level);
        LevelText.text = String.Format("{0}", opp.GeneralStats.Level);
        int totalFansNeeded = AwardsManager.Instance.XPNeeded(opp.GeneralStats.Level);
        int currentFans = AwardsManager.Instance.XPThroughCurrentLevel(opp.GeneralStats.XP, opp.GeneralStats.Level);
        FansRangeText.text = String.Format("{0} / {1}", currentFans, totalFansNeeded);

        ////////////
        // STATS // 
        ////////////
        SetupGeneral(opp.GeneralStats);
        SetupX01(opp.TotalX01Stats);
        SetupClock(opp.TotalClockStats);
        SetupCricket(opp.TotalCricketStats);

        /////////////
        // BUTTONS //
        /////////////
        UserOptions.SetActive(false);
        // Friends get the head-to-head panel with both avatars and win counts; other opponents get
        // the add-friend options and a friend-list subscription.
        if (ChatManager.Instance.AlreadyFriends(opp.PlayerToken))
        {
            OpponentOptions.SetActive(false);
            OpponentFriends.SetActive(true);

            PlayerImage1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
            PlayerImage2.ImageURL = opp.SmallAvatar;
            PlayerScore1.text = opp.TotalScoreStats.PlayerWins.ToString();
            PlayerScore2.text = opp.TotalScoreStats.OpponentWins.ToString();
        }
        else
        {
            // Subscribed here so that friendsUpdated can switch to the head-to-head view once the
            // opponent appears in the friend list.
            ChatManager.friendListUpdated += friendsUpdated;

            OpponentOptions.SetActive(true);
            OpponentFriends.SetActive(false);
        }
    }

    public void AddFriend_OnClick()
    {       
        // The confirmation banner appears at once, and the friend request below is sent
        // immediately rather than after the animation.
        RequestSent.SetActive(true);

        // After 2 s the banner's first child is hidden and its Image fades to fully transparent
        // over 1 s, then the banner is deactivated.
        LeanTween.delayedCall(2.0f, () =>
        {
            RequestSent.transform.GetChild(0).gameObject.SetActive(false);

            LeanTween.value(RequestSent.gameObject, RequestSent.GetComponent<Image>().color, new Color(0.0f, 0.0f, 0.0f, 0.0f), 1.0f).setOnUpdate((Color val) => 
                {
                    RequestSent.GetComponent<Image>().color = val;
                }
            ).setOnComplete(()=>
                {
                    RequestSent.SetActive(false);
                }
            );
        });

        ChatManager.Instance.AddFriend(GameModeManager.Instance.SelectedOpponent.PlayerToken);
    }

    public void Challenge_OnClick()
    {
        // Posts a Twitter message built from the player's name and the stored share link.
        SocialShare.TwitterShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_RequestChallenge"), SingletonMonoBehaviour<UserProfile>.Instance.Username, PlayerPrefs.GetString("ShareLink")));
    }

    private void SetupGeneral(GeneralStats stats)
    {
        OverallCurrentWinStreak.text = stats.CurrentStreak.ToString();
        OverallBestWinStreak.text = stats.BestStreak.ToString();
        // Win rate over all games; for example, 3 wins and 1 loss gives 3 / 4 * 100 = '75.00%',
        // and with no games it shows '-'.
        WinPercentage.text = stats.Wins + stats.Losses > 0 ? string.Format ("{0:0.00}%", stats.Wins / ((float)stats.Wins + (float)stats.Losses) * 100) : "-";
        TotalDartsThrown.text = stats.DartsThrown.ToString();
        // For example, 3 wins and 1 loss shows '3 of 4'.
        TotalGamesWon.text = string.Format("{0} of {1}", stats.Wins, stats.Wins + stats.Losses);
    }

    private void SetupX01(X01Stats stats)
    {
        Num180s.text = stats.Num180s.ToString();
        Num140s.text = stats.Num140s.ToString();
        Num100s.text = stats.Num100s.ToString();
        // Three-dart average is the mean score per dart times 3; for example, 600 points over 30
        // darts gives 20 * 3 = '60.00'. The float cast makes this a floating-point division.
        DartAverage.text = stats.DartsThrown > 0 ? string.Format("{0:0.00}", (stats.DartScore / (float)stats.DartsThrown) * 3) : "-";
        // Checkout rate is a percentage shown without a % sign; for example, 5 hit out of 20
        // available gives '25.00'.
        CheckoutPercent.text = stats.CheckoutsAvailable > 0 ? string.Format("{0:0.00}", (stats.CheckoutsHit / (float)stats.CheckoutsAvailable) * 100) : "-";
        // A highest checkout of zero is shown as '-' rather than 0.
        HighestCheckout.text = stats.HighestCheckout > 0 ? stats.HighestCheckout.ToString() : "-";
        Checkouts100.text = stats.Checkouts100Plus.ToString();
        Perfect301.text = stats.Num301PerfectGames.ToString();
        Perfect501.text = stats.Num501PerfectGames.ToString();
    }

    private void SetupClock(ClockStats stats)
    {
        ClockCurrentWinStreak.text = stats.CurrentStreak.ToString();
        ClockBestWinStreak.text = stats.BestStreak.ToString();
        PerfectClock.text = stats.PerfectGames.ToString();
        // Darts thrown per dart on target; for example, 40 thrown with 20 on target gives '2.00'.
        DartsPerTarget.text = stats.DartsOnTarget > 0 ? string.Format("{0:0.00}", stats.DartsThrown / (float)stats.DartsOnTarget) : "-";
    }

    private void SetupCricket(CricketStats stats)
    {
        CricketCurrentWinStreak.text = stats.CurrentStreak.ToString();
        CricketBestWinStreak.text = stats.BestStreak.ToString();
        PerfectCricket.text = stats.PerfectGames.ToString();
        // Marks per three darts; for example, 30 marks in 45 darts gives 30 / 45 * 3 = '2.00'.
        MPR.text = stats.DartsThrown > 0 ? string.Format("{0:0.00}", (stats.MarksHit / (float)stats.DartsThrown) * 3) : "-";
        Num9Marks.text = stats.Num9Marks.ToString();
        Num5Marks.text = stats.Num5MarksPlus.ToString();
    }

    /// <summary>
    /// Runs on ChatManager.friendListUpdated while an opponent who is not a friend is shown.
    /// </summary>
    private void friendsUpdated()
    {
        // Once the opponent is a friend, the options are hidden and fresh details are fetched;
        // GetPlayerResponseHandler then runs SetupForOpponent again.
        if (ChatManager.Instance.AlreadyFriends(GameModeManager.Instance.SelectedOpponent.PlayerToken))
        {
            OpponentOptions.SetActive(false);
            MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Leaderboard/Leaderboard_GettingPlayer"));
            StartCoroutine(NetworkEngine.Instance.GetPlayerById(GameModeManager.Instance.SelectedOpponent.PlayerToken, GetPlayerResponseHandler));
        }
        else
        {
            OpponentOptions.SetActive(true);
        }
    }

    private void GetPlayerResponseHandler(Response response)
    {
        bool error = false;
        string errorMsg = string.Empty, errorCode = string.Empty;

        MenuManager.Instance.HideDataLoading();

        if (response.Error)
        {
            error = true;
            errorMsg = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorCode = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            // On code 0 the reply's user is converted and replaces SelectedOpponent before the
            // view is rebuilt; any other code shows the server's message and code.
            GetPlayerDetailsResponse gameResponse = JsonConvert.DeserializeObject<GetPlayerDetailsResponse>(response.Body);
            int status = gameResponse.error.code;
            switch(status)
            {
                case 0:
                    {
                        GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(gameResponse.response.User);
                        SetupForOpponent();
                    }
                    break;
                default:
                    error = true;
                    errorMsg = gameResponse.error.message;
                    errorCode = gameResponse.error.code.ToString();
                    break;
            }
        }

        if (error)
        {
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorCode), I2.Loc.ScriptLocalization.Get("General/OK"), null, errorMsg);
        }
    }
}
