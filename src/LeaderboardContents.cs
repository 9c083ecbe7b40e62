/*
 * Fills one leaderboard row from a LeaderboardEntry. Configure stores the entry, toggles the
 * highlight for the local player, picks the position badge through SetPosition, and writes the
 * name, rank, level, score and avatar URL. Profile_OnClick later reads the stored entry and the
 * isYou flag, so Configure must run before the row is clicked.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardContents : MonoBehaviour
{
    public GameObject FirstPos;
    public GameObject SecondPos;
    public GameObject ThirdPos;
    public Text NormalPositionText;

    public Text UsernameText;
    public Text RankText;
    public Text LevelText;
    public Text ScoreText;
    public ImageLoader ProfilePicture;

    public GameObject YouHighlight;

    private LeaderboardEntry _entry;
    private bool _isYou = false;

    #region custom

    /// <summary>
    /// Hides all four position displays first so a reused row never shows two at once. Positions 1
    /// to 3 show their badge objects. Any other value, including 0 or a negative, shows as plain
    /// text, so 14 shows "14".
    /// </summary>
    public void SetPosition(int position)
    {
        FirstPos.SetActive(false);
        SecondPos.SetActive(false);
        ThirdPos.SetActive(false);
        NormalPositionText.gameObject.SetActive(false);

        switch (position)
        {
            case 1:
                FirstPos.SetActive(true);
                break;
            case 2:
                SecondPos.SetActive(true);
                break;
            case 3:
                ThirdPos.SetActive(true);
                break;
            default:
                NormalPositionText.gameObject.SetActive(true);
                NormalPositionText.text = position.ToString();
                break;
        }
    }

    public void Configure(LeaderboardEntry entry, bool isYou)
    {
        _isYou = isYou;

        _entry = entry;
        YouHighlight.SetActive(isYou);

        SetPosition(_entry.position);

        // Falls back to the username when fullname is null or empty.
        UsernameText.text = (string.IsNullOrEmpty(entry.fullname)) ? _entry.username : entry.fullname;

        // The rank name and the level both come from the same xp value.
        RankText.text = AwardsManager.Instance.GetRankByXP(_entry.xp);
        LevelText.text = AwardsManager.Instance.GetLevel(_entry.xp).ToString();
        ScoreText.text = Utils.IntToFormattedString(_entry.score, true);
        ProfilePicture.ImageURL = _entry.avatar_small;
    }

    public void Profile_OnClick()
    {
        if (_isYou)
        {
            MenuManager.Instance.ShowPlayerProfile(true); ;
        }
        else
        {
            // The as-cast gives null unless the open overlay is a WeeklyTableOverlayManager, so
            // clicks on other players' rows rely on that overlay being current.
            WeeklyTableOverlayManager overlay = MenuManager.Instance.GetCurrentOverlay() as WeeklyTableOverlayManager;
            overlay.Profile_OnClick(_entry.uuid);
        }
    }

    #endregion
}
