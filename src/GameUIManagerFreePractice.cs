/*
 * Single-player practice HUD that uses only the player 1 widgets. It shows each of three darts'
 * scores in its own slot. Awake saves the resting positions, then parks the score holder at x -120
 * and the turn panel at y -300. The turn panel dismisses itself, brings the HUD back, and in
 * tutorial mode advances the help sequence. The first HUD show in tutorial mode also opens help
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIManagerFreePractice : GameUIManagerBase
{
    public RectTransform PlayerScoreHolder1;

    public Text PlayerScore1;

    public GameObject LeftDot1;
    public GameObject MiddleDot1;
    public GameObject RightDot1;

    public Text LeftScoreText1;
    public Text MiddleScoreText1;
    public Text RightScoreText1;

    /// <summary>
    /// Keeps the first-show tutorial help to one time per instance.
    /// </summary>
    private bool shownTut = false;
    private float _playerScoreHolderX1;

    private float _turnScoreHolderY1;

    protected override void Awake()
    {
        base.Awake();
        _playerScoreHolderX1 = PlayerScoreHolder1.anchoredPosition.x;
        PlayerScoreHolder1.anchoredPosition = new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y);
        _turnScoreHolderY1 = TurnScoreContainer1.anchoredPosition.y;
        TurnScoreContainer1.anchoredPosition = new Vector2(TurnScoreContainer1.anchoredPosition.x, -300);
    }

    public override void SetupUI()
    {
        base.SetupUI();

        // Replaces the Quit/Forfeit label that base.SetupUI just set, so it must come after the
        // base call.
        QuitText.text = I2.Loc.ScriptLocalization.Get("Game/Leave_Button");

        Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
        Profile1.ImageURL = _userProfilePicture;
        Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();
    }

    public override void ShowTurnPanel(int currentPlayer, string message, object score)
    {
        // currentPlayer is ignored. Timeline: the panel slides in over 0.5 s, waits 2 s, then
        // hides while the HUD returns. One second later the next help item is requested in
        // tutorial mode, about 3.5 s after the call. The texts are written right after the tween
        // starts, so they appear during the slide.
        LeanTween.cancel(TurnScoreContainer1.gameObject);
        TurnScoreContainer1.gameObject.SetActive(true);
        LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x,
			_turnScoreHolderY1), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
                {
                    LeanTween.delayedCall(2, () =>
                    {
                        HideTurnPanels();
                        ShowGameHud();

                        LeanTween.delayedCall(1, () =>
                         {
                             if (GameModeManager.Instance.TutorialMode)
                             {
                                 SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true, true);
                             }
                         });
                    });
                });
        TurnScoreText1.text = message;
        TurnScore1.text = score.ToString();
        TurnScoreImage1.ImageURL = _userProfilePicture;
    }

    /// <summary>
    /// Practice has no sets or legs to display.
    /// </summary>
    public override void UpdateSetsLegsPanel(int currentPlayer, int sets, int legs)
    {
        //do nothing
    }

    public override void HideTurnPanels()
    {
        base.HideTurnPanels();

        LeanTween.move(TurnScoreContainer1, new Vector2(
		TurnScoreContainer1.anchoredPosition.x,
		-300), 0.5f)
            .setEase(LeanTweenType.easeInOutQuad)
            .setOnComplete(() => { TurnScoreContainer1.gameObject.SetActive(false); });
    }

    public override void ShowGameHud()
    {
        LeanTween.move(PlayerScoreHolder1, new Vector2(_playerScoreHolderX1, PlayerScoreHolder1.anchoredPosition.y), 0.5f).
        setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
        {
            if (GameModeManager.Instance.TutorialMode && !shownTut)
            {
                SingletonMonoBehaviour<HelpManager>.Instance.ShowHelp(transform, true);
                shownTut = true;
            }
        });
    }

    public override void HideGameHud()
    {
        LeanTween.cancel(PlayerScoreHolder1.gameObject);
        LeanTween.move(PlayerScoreHolder1, new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);

    }

    public override void SetScore(int currentPlayer, object score)
    {
        PlayerScore1.text = score.ToString();
    }

    /// <summary>
    /// Practice has no turn timer.
    /// </summary>
    public override void UpdateTimer(int currentPlayer, float time)
    {

    }

    /// <summary>
    /// Resets the three dart slots at the start of a turn: all dots shown and all scores cleared.
    /// currentPlayer is ignored.
    /// </summary>
    public override void SetActivePlayer(int currentPlayer)
    {
        LeftDot1.SetActive(true);
        MiddleDot1.SetActive(true);
        RightDot1.SetActive(true);

        LeftScoreText1.text = string.Empty;
        MiddleScoreText1.text = string.Empty;
        RightScoreText1.text = string.Empty;

    }
    /// <summary>
    /// Dart n hides every dot up to and including slot n and writes its score into that slot. For
    /// example, dartNum 1 with score 20 hides the left and middle dots and sets the middle text to
    /// "20". Other dart numbers and players are ignored.
    /// </summary>
    public override void UpdateScorePanel(int currentPlayer, int dartNum, object dartScore)
    {
        if (currentPlayer == 0)
        {
            switch (dartNum)
            {
                case 0:
                    LeftDot1.SetActive(false);
                    MiddleDot1.SetActive(true);
                    RightDot1.SetActive(true);
                    LeftScoreText1.text = dartScore.ToString();
                    break;
                case 1:
                    LeftDot1.SetActive(false);
                    MiddleDot1.SetActive(false);
                    RightDot1.SetActive(true);
                    MiddleScoreText1.text = dartScore.ToString();
                    break;
                case 2:
                    LeftDot1.SetActive(false);
                    MiddleDot1.SetActive(false);
                    RightDot1.SetActive(false);
                    RightScoreText1.text = dartScore.ToString();
                    break;
                default:
                    break;
            }
        }
    }
}
