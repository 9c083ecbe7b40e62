/*
 * Shows a weekly leaderboard result popup and pays out its prize. Configure must run first: it
 * stores the LastBoard and its prize, hides both result panels, then fills and shows the world and
 * friend panels only for the sections the board contains. Collect_OnClick later grants the stored
 * prize and swaps the collect button for the share and close buttons. Both share handlers read the
 * stored board and prefer the world result over the friend one. The Facebook path keeps its text
 * in fields so that the shortened-URL callback can build the same post.
 */
using SIS;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardResultsPopupManager : BasicPopupManager
{
    public ImageLoader WorldImage;
    public ImageLoader FriendImage;
    public Text WeeklyWinnings, WorldPosition, WorldBeaten;

    public GameObject FriendFirstPos, FriendSecondPos, FriendThirdPos, FriendHolder, WorldHolder;
    public Text FriendPrize, WorldPrize;
    public GameObject CollectButton, ShareButton, CloseButton;
    public GameObject Particles;
    /// <summary>
    /// Copied from the board in Configure and paid out by Collect_OnClick; it stays zero until
    /// Configure runs.
    /// </summary>
    private int _prize;
    /// <summary>
    /// Kept so the share handlers can read the world and friend positions after Configure; they
    /// dereference it, so Configure must be called first.
    /// </summary>
    private LastBoard _board;

    public void Configure(LastBoard board)
    {
        this._board = board;
        AudioController.Play("Achievement Sound");
        AudioController.Play("cheer2");
        // Both panels start hidden, so a board that lacks a section shows nothing for it.
        this.FriendHolder.SetActive(false);
        this.WorldHolder.SetActive(false);

        this._prize = board.prize;

        this.WeeklyWinnings.text = string.Format(I2.Loc.ScriptLocalization.Get("LeaderboardResults/LeaderboardResults_WeeklyWins"), Utils.IntToFormattedString(board.winnings));

        if (board.world != null)
        {
            this.WorldImage.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
            this.WorldHolder.SetActive(true);
            this.WorldPosition.text = string.Format(I2.Loc.ScriptLocalization.Get("LeaderboardResults/LeaderboardResults_WorldRank"), board.world.pos);
            this.WorldPrize.text = string.Format(I2.Loc.ScriptLocalization.Get("LeaderboardResults/LeaderboardResults_Prize"), Utils.IntToFormattedString(board.world.prize));
            this.WorldBeaten.text = string.Format(I2.Loc.ScriptLocalization.Get("LeaderboardResults/LeaderboardResults_WorldBeaten"), Utils.IntToFormattedString(board.world.total));
        }
        if (board.friend != null)
        {
            this.FriendImage.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
            this.FriendHolder.SetActive(true);
            FriendPrize.text = string.Format(I2.Loc.ScriptLocalization.Get("LeaderboardResults/LeaderboardResults_Prize"), Utils.IntToFormattedString(board.friend.prize));
            Debug.Log(board.friend);
            // Only positions 1 to 3 have a podium marker; any other position leaves all three
            // markers as they were.
            switch (board.friend.pos)
            {
                case 1:
                    this.FriendFirstPos.SetActive(true);
                    break;
                case 2:
                    this.FriendSecondPos.SetActive(true);
                    break;
                case 3:
                    this.FriendThirdPos.SetActive(true);
                    break;
            }
        }
    }

    public void Collect_OnClick()
    {
        this.Particles.SetActive(true);
        // The sound, the button swap and the payout run 0.1 s after the particles start; the
        // balance display is refreshed only after the funds have been increased.
        LeanTween.delayedCall(0.1f, () =>
              {
                  AudioController.Play("CollectCash");

                  CloseButton.SetActive(true);
                  ShareButton.SetActive(true);
                  CollectButton.SetActive(false);

                  DBManager.IncreaseFunds("coins", this._prize);
                  SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();
              });
    }

    public void TwitterShare_OnClick()
    {
        string leaderboard = string.Empty;
        string pos = string.Empty;
        // The world result wins when both are present; with neither, the position and board name
        // stay empty strings in the message.
        if (_board.world != null)
        {
            leaderboard = I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeaderboardType_World");
            pos = _board.world.pos.ToString();
        }
        else if (_board.friend != null)
        {
            leaderboard = I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeaderboardType_Friend");
            pos = _board.friend.pos.ToString();
        }
        SocialShare.TwitterShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareTwitter"), pos, leaderboard, PlayerPrefs.GetString("ShareLink")));
    }

    /// <summary>
    /// Set by FacebookShare_OnClick and read again by ShareResponseHandler, which has no other
    /// source for the board name and position.
    /// </summary>
    private string _leaderboard = string.Empty;
    private string _pos = string.Empty;

    public void FacebookShare_OnClick()
    {
        if (_board.world != null)
        {
            _leaderboard = I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeaderboardType_World");
            _pos = _board.world.pos.ToString();
        }
        else if (_board.friend != null)
        {
            _leaderboard = I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeaderboardType_Friend");
            _pos = _board.friend.pos.ToString();
        }

        SocialShare.FBShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBTitle"), _pos, _leaderboard), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBDescription"), Utils.GetSharingURL("league"));

        MenuManager.Instance.ShowDataLoading(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_Loading"));
        StartCoroutine(NetworkEngine.Instance.ShortenURL(Utils.GetSharingURL("league"), ShareResponseHandler));
    }

    private void ShareResponseHandler(Response response)
    {
        MenuManager.Instance.HideDataLoading();
        // If the shortening request fails, the post uses the full sharing URL instead of the
        // shortened one in response.Body.
        if (response.Error)
        {
            SocialShare.FBShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBTitle"), _pos, _leaderboard), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBDescription"), Utils.GetSharingURL("league"));
        }
        else
        {
            SocialShare.FBShareBrag(string.Format(I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBTitle"), _pos, _leaderboard), I2.Loc.ScriptLocalization.Get("Sharing/Sharing_LeagueShareFBDescription"), response.Body);
        }
    }
}
