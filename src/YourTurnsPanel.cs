/*
 * Panel for one game in the player's turn list. ConfigurePanel stores the turn details and the
 * opponent, then fills in the avatar, name, mode, raw update time, prize and a status line. The
 * status line shows the new-game text until the game is accepted, and progress by game type after
 * that. A click passes the stored pair to the current page's StartGame.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class YourTurnsPanel : BasicControl
{
    public ImageLoader PlayerProfile;

    public Text Username;
    public Text SubHeader;
    public Text GameModeText;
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

        GameModeText.text = detail.game_type;

        LastUpdated.text = detail.updated;

        Prize.text = string.Format(ScriptLocalization.Get("General/PrizeWithAmount"), Utils.IntToFormattedString(detail.prize));

        // Acceptance is checked before game type, so an unaccepted game always shows the new-game
        // text.
        if (!_detail.game_accepted)
        {
            SubHeader.text = ScriptLocalization.Get("SocialMain/SocialMain_NewGame");
        }
        else
        {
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
    }

    public void Panel_OnClick()
    {
        // The current page must be a SocialMenuManager, and ConfigurePanel must already have run
        // so that the stored pair is set.
        SocialMenuManager pageMenu = SingletonMonoBehaviour<MenuManager>.Instance.GetCurrentPage() as SocialMenuManager;
        pageMenu.StartGame(_detail, _opponent);
    }
}
