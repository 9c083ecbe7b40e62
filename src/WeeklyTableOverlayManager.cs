/*
 * Weekly leaderboard overlay. On activation it shows a loading indicator and requests the board
 * from NetworkEngine. The response handler parses the JSON and starts a per-second countdown. It
 * then builds the friends and world lists with one row prefab per entry and highlights the
 * player's row. A separate your-position box shows when the player has a board entry but no row
 * was drawn for it. Clicking a profile fetches that player by id, sets them as the selected
 * opponent and opens the profile; network and server errors show a message popup with the code.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyTableOverlayManager : BasicOverlayManager
{
    //Prefabs
    [Header("Prefabs")]
    public GameObject LeaderboardPrefab;
    public RectTransform ProfilePopupPrefab;

    public GameObject SpacerPrefab;
    public RectTransform InfoPrefab;
    public RectTransform InfoPrestigePrefab;

    //General
    [Header("General")]
    public GameObject NotPlayed;

    public RectTransform FriendsContainer;
    public RectTransform WorldContainer;

    //Prize
    public LeaderboardPrize FriendPrize;

    public LeaderboardPrize WorldPrize;

    //Your Position
    public GameObject FriendYourPositionBox;
    public LeaderboardContents FriendYourPosition;

    public GameObject WorldYourPositionBox;
    public LeaderboardContents WorldYourPosition;

    public Text LeaderboardTime;
    /// <summary>
    /// Seconds left on the board, taken from the server and counted down by PageUpdater.
    /// </summary>
    private int _leaderboardTime;

    public override void Start()
    {
        base.Start();
        // Hidden at start; ConfigureFriends decides whether it shows.
        NotPlayed.SetActive(false);
    }

    public override void PageActive()
    {
        base.PageActive();

        MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Leaderboard/Leaderboard_GettingBoard"));
        // The loading indicator stays up until the response handler hides it.
        StartCoroutine(NetworkEngine.Instance.GetLeaderboard(GetLeaderboardResponseHandler));
    }

    public void InfoButton_OnClick()
    {
        MenuManager.Instance.ShowPopup(InfoPrefab, true, true);
    }

    public void InfoPrestigeButton_OnClick()
    {
        MenuManager.Instance.ShowPopup(InfoPrestigePrefab, true, true);
    }

    /// <summary>
    /// Called with the row's player id, and GetPlayerResponseHandler reports the result.
    /// </summary>
    public void Profile_OnClick(string uuid)
    {
        MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Leaderboard/Leaderboard_GettingPlayer"));
        StartCoroutine(NetworkEngine.Instance.GetPlayerById(uuid, GetPlayerResponseHandler));
    }

    /// <summary>
    /// Position 0 stands for no player entry, and NotPlayed then shows. A row at the player's
    /// position with a score of 0 is skipped and shows NotPlayed instead. For example, if the
    /// player is 7th with score 0, row 7 is not drawn, found stays false, and the your-position box
    /// shows the entry.
    /// </summary>
    private void ConfigureFriends(LeaderboardItem leaderboard)
    {
        FriendPrize.Configure(leaderboard.prizes);

        // Without player_board the position is 0, so only a row whose position is 0 would match.
        var position = leaderboard.player_board == null ? 0 : leaderboard.player_board.position;
        NotPlayed.SetActive(leaderboard.player_board == null);

        var found = false;

        //loop and make
        foreach (var entry in leaderboard.board)
        {
            if (entry.position == position && entry.score == 0)
            {
                NotPlayed.SetActive(true);
                continue;
            }
            var leaderboardItem = Instantiate(LeaderboardPrefab).GetComponent<LeaderboardContents>();
            // The second argument highlights the row at the player's position.
            leaderboardItem.Configure(entry, entry.position == position);
            leaderboardItem.transform.SetParent(FriendsContainer.transform, false);

            // found becomes true at the first match and then stays true.
            if (!found)
            {
                found = entry.position == position;
            }
        }

        // The box shows only when the player has a board entry but no row for it was drawn.
        if (!found && leaderboard.player_board != null)
        {
            FriendYourPositionBox.SetActive(true);
            FriendYourPosition.Configure(leaderboard.player_board, true);
        }
        else
        {
            FriendYourPositionBox.SetActive(false);
        }
    }

    /// <summary>
    /// Same as ConfigureFriends except there is no not-played check, so every entry gets a row.
    /// </summary>
    private void ConfigureWorld(LeaderboardItem leaderboard)
    {
        WorldPrize.Configure(leaderboard.prizes);

        var position = leaderboard.player_board == null ? 0 : leaderboard.player_board.position;
        var found = false;

        //loop and make
        foreach (var entry in leaderboard.board)
        {
            var leaderboardItem = Instantiate(LeaderboardPrefab).GetComponent<LeaderboardContents>();
            leaderboardItem.Configure(entry, entry.position == position);
            if (!found)
            {
                found = entry.position == position;
            }
            leaderboardItem.transform.SetParent(WorldContainer.transform, false);
        }

        if (!found && leaderboard.player_board != null)
        {
            WorldYourPositionBox.SetActive(true);
            WorldYourPosition.Configure(leaderboard.player_board, true);
            // When the box is shown, the list's parent gets a bottom offset of 100, which leaves
            // room for it.
            WorldContainer.parent.transform.GetComponent<RectTransform>().offsetMin = new Vector2(WorldContainer.parent.transform.GetComponent<RectTransform>().offsetMin.x, 100);
        }
        else
        {
            WorldYourPositionBox.SetActive(false);
        }
    }

    /// <summary>
    /// Errors come either from the transport (response.Error) or from a nonzero error.code in the
    /// JSON; both end in the same message popup.
    /// </summary>
    private void GetLeaderboardResponseHandler(Response response)
    {
        var error = false;
        var errorMessage = string.Empty;
        var errorCode = string.Empty;

        if (response.Error)
        {
            error = true;
            errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorCode = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            var jsonResponse = JsonConvert.DeserializeObject<GetLeaderboardResponse>(response.Body);
            var errorCodeInt = jsonResponse.error.code;
            if (errorCodeInt == 0)
            {
                _leaderboardTime = jsonResponse.response.leaderboard_seconds_remaining;
                // The countdown starts before the lists are built.
                StartCoroutine(PageUpdater());
                ConfigureFriends(jsonResponse.response.friends);
                ConfigureWorld(jsonResponse.response.world);
                // Loading is hidden only after both lists are built; the error path hides it
                // separately below.
                MenuManager.Instance.HideDataLoading();
            }
            else
            {
                error = true;
                errorMessage = jsonResponse.error.message;
                errorCode = jsonResponse.error.code.ToString();
            }
        }

        if (error)
        {
            MenuManager.Instance.HideDataLoading();
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorCode), I2.Loc.ScriptLocalization.Get("General/OK"), null, errorMessage);
        }
    }

    private void GetPlayerResponseHandler(Response response)
    {
        var error = false;
        var errorMessage = string.Empty;
        var errorCode = string.Empty;

        // Here loading is hidden first, whatever the outcome.
        MenuManager.Instance.HideDataLoading();
        if (response.Error)
        {
            error = true;
            errorMessage = I2.Loc.ScriptLocalization.Get("General/NetworkFailure");
            errorCode = I2.Loc.ScriptLocalization.Get("General/NetworkFailure_Code");
        }
        else
        {
            var jsonResponse = JsonConvert.DeserializeObject<GetPlayerDetailsResponse>(response.Body);
            var errorCodeInt = jsonResponse.error.code;
            if (errorCodeInt == 0)
            {
                // The fetched user becomes the selected opponent before the profile page opens.
                GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(jsonResponse.response.User);
                MenuManager.Instance.ShowPlayerProfile( /*addToBack:*/false);
            }
            else
            {
                error = true;
                errorMessage = jsonResponse.error.message;
                errorCode = jsonResponse.error.code.ToString();
            }
        }

        if (error)
        {
            MenuManager.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("General/Error"), string.Format(I2.Loc.ScriptLocalization.Get("General/ErrorCode"), errorCode), I2.Loc.ScriptLocalization.Get("General/OK"), null, errorMessage);
        }
    }

    /// <summary>
    /// Counts down before displaying, so the first value shown is one less than the server's. Only
    /// two or more whole days use the days format; otherwise it shows total hours with seconds. For
    /// example, 90061 becomes 90060, which is 1 day, 1 hour and 1 minute; Days is 1, not above 1,
    /// so it shows "25h 01m 00s". At zero or below the text is cleared, but the loop keeps running.
    /// </summary>
    private IEnumerator PageUpdater()
    {
        while (true)
        {
            //timer update
            _leaderboardTime--;

            if (_leaderboardTime > 0)
            {
                var time = TimeSpan.FromSeconds(_leaderboardTime);
                if (time.Days > 1)
                {
                    LeaderboardTime.text = $"{time.Days:D2}d {time.Hours:D2}h {time.Minutes:D2}m";
                }
                else
                {
                    LeaderboardTime.text = $"{time.Days * 24 + time.Hours:D2}h {time.Minutes:D2}m {time.Seconds:D2}s";
                }
            }
            else
            {
                LeaderboardTime.text = string.Empty;
            }

            yield return new WaitForSeconds(1.0f);
        }
        // ReSharper disable once IteratorNeverReturns
    }
}
