/*
 * Panel for one social game entry. ConfigurePanel stores the turn details and the opponent, then
 * fills in the avatar, name, mode, localized update time, optional prize and a progress line
 * chosen by game type. ShowDetail_OnClick later passes the stored pair to the popup it opens, so
 * ConfigurePanel must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SocialPopupPanel : BasicControl
{
    public ImageLoader PlayerProfile;

    public Text Username;
    public Text SubHeader;
    public Text GameMode;
    public Text LastUpdated;
    public Text Prize;

    private TurnsDetails _detail;
    private OpponentProfileDetails _opponent;

    public void ConfigurePanel(TurnsDetails detail, OpponentProfileDetails opponent)
    {
        _detail = detail;
        _opponent = opponent;

        PlayerProfile.ImageURL = _opponent.User.avatar;
        Username.text = _opponent.User.username;
        GameMode.text = detail.game_type;

        LastUpdated.text = detail.updated;
        // The raw time set just above is replaced straight away by the localized format.
        LastUpdated.text = string.Format(ScriptLocalization.Get("SocialTurns/SocialTurns_PopupUpdated"), detail.updated);

        if (Prize != null)
        {
            Prize.text = string.Format(ScriptLocalization.Get("General/PrizeWithAmount"), Utils.IntToFormattedString(detail.prize));
        }

        // Unrecognized game types leave SubHeader unchanged; 301 and 501 share the same line.
        switch (_detail.game_type)
        {
            case "301":
            case "501":
                SubHeader.text = string.Format(ScriptLocalization.Get("SocialMain/SocialMain_X01InProgress"), _detail.player_one_score);
                break;
            case "atc":
                SubHeader.text = string.Format(ScriptLocalization.Get("SocialMain/SocialMain_ClockInProgress"), ScoreForClock(_detail.player_one_score));
                break;
            case "cricket":
                SubHeader.text = string.Format(ScriptLocalization.Get("SocialMain/SocialMain_CricketInProgress"), _detail.player_one_score);
                break;
        }
    }

    public void ShowDetail_OnClick(RectTransform popup)
    {
        SingletonMonoBehaviour<MenuManager>.Instance.ShowPopup(popup, true, true);
        // Fetched after ShowPopup so the new popup is the current one; it must be a
        // SocialPopupBaseManager for ConfigurePopup to be reached.
        SocialPopupBaseManager popupMenu = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPopup() as SocialPopupBaseManager;
        popupMenu.ConfigurePopup(_detail, _opponent);
    }
}
