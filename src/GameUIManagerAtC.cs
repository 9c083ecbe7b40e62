/*
 * Drives a two-player match HUD: name, avatar, level, clock-style score, legs and sets, a
 * three-slot dart score row, a timer bar and overlay objects for each player. Player index 0 maps
 * to the "1" widgets and any other index to the "2" widgets. Awake records resting positions and
 * parks the score holders and turn panels off-screen. ShowGameHud, HideGameHud, ShowTurnPanel and
 * HideTurnPanels then slide them with half-second LeanTween eases. Every score shown goes through
 * ScoreForClock, which swaps 21 and 22 for localized bull labels.
 */
using UnityEngine;

using UnityEngine.UI;

public class GameUIManagerAtC : GameUIManagerBase
{
    public Text TurnScorePlainText1;
    public RectTransform PlayerScoreHolder1;
    public Text PlayerScore1;
    public Text PlayerTextScore1;
    public Text PlayerLegs1;
    public Text PlayerSets1;
    public ImageLoader PlayerRoundImage1;

    /// <summary>
    /// Dot markers for darts not yet thrown this turn; UpdateScorePanel hides one per dart and
    /// SetActivePlayer shows all three again.
    /// </summary>
    public GameObject LeftDot1;
    public GameObject MiddleDot1;
    public GameObject RightDot1;
    public Text LeftScoreText1;
    public Text MiddleScoreText1;
    public Text RightScoreText1;
    /// <summary>
    /// Shown while the other player is active and hidden during this player's turn, toggled as a
    /// group by SetActivePlayer.
    /// </summary>
    public GameObject[] Overlay1;

    [HeaderAttribute("Player 2")]
    public GameObject PlayerHolder2;
    public Image TimeBar2;
    public Text Name2;
    public ImageLoader Profile2;
    public RectTransform TurnScoreContainer2;
    public Text TurnScoreText2;
    public Text TurnScorePlainText2;
    public ImageLoader TurnScoreImage2;
    public Text TurnScore2;
    public Text Level2;

    public RectTransform PlayerScoreHolder2;
    public Text PlayerScore2;
    public Text PlayerTextScore2;
    public Text PlayerLegs2;
    public Text PlayerSets2;
    public ImageLoader PlayerRoundImage2;

    public GameObject LeftDot2;
    public GameObject MiddleDot2;
    public GameObject RightDot2;
    public Text LeftScoreText2;
    public Text MiddleScoreText2;
    public Text RightScoreText2;
    public GameObject[] Overlay2;

    /// <summary>
    /// Resting x positions of the score holders, read in Awake before they are moved off-screen, so
    /// ShowGameHud can slide them back there.
    /// </summary>
    private float _playerScoreHolderX1;
    private float _playerScoreHolderX2;

    /// <summary>
    /// Read from the turn score containers' x in Awake; ShowTurnPanel uses these values as the
    /// target y of its slide-in.
    /// </summary>
    private float _turnScoreHolderX1;
    private float _turnScoreHolderX2;
    
    protected override void Awake()
    { 
        base.Awake();

        // These reads must come before the moves below, otherwise ShowGameHud would restore the
        // off-screen x instead of the resting one.
        _playerScoreHolderX1 = PlayerScoreHolder1.anchoredPosition.x;
        _playerScoreHolderX2 = PlayerScoreHolder2.anchoredPosition.x;

        // Player 1 parks at x -120 and player 2 at x 120, the same positions HideGameHud slides
        // them to.
        PlayerScoreHolder1.anchoredPosition = new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y);
        PlayerScoreHolder2.anchoredPosition = new Vector2(120, PlayerScoreHolder2.anchoredPosition.y);

        _turnScoreHolderX1 = TurnScoreContainer1.anchoredPosition.x;
        _turnScoreHolderX2 = TurnScoreContainer2.anchoredPosition.x;

        // Both turn panels start at y -200, the hidden position HideTurnPanels also slides them
        // to.
        TurnScoreContainer1.anchoredPosition = new Vector2(TurnScoreContainer1.anchoredPosition.x, -200);
        TurnScoreContainer2.anchoredPosition = new Vector2(TurnScoreContainer2.anchoredPosition.x, -200);
    }

    public override void SetupUI()
    {
        base.SetupUI();

        // Player 1 is the local user profile and player 2 the opponent selected in
        // GameModeManager; the opponent must be set before SetupUI runs, or reading its fields
        // throws a NullReferenceException.
        OpponentProfile opponent = GameModeManager.Instance.SelectedOpponent;

        Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
        Profile1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;
        Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();

        Name2.text = opponent.Username;
        Profile2.ImageURL = opponent.SmallAvatar;
        Level2.text = opponent.GeneralStats.Level.ToString();

        PlayerRoundImage1.ImageURL = _userProfilePicture;
        PlayerRoundImage2.ImageURL = _opponentProfilePicture;
    }

    public override void ShowTurnPanel(int currentPlayer, string message, object score)
    {
        if (currentPlayer == 0)
        {
            // Cancelling first stops a running hide tween, whose completion callback would
            // otherwise deactivate the panel just activated, and also stops any earlier slide.
            LeanTween.cancel(TurnScoreContainer1.gameObject);
            TurnScoreContainer1.gameObject.SetActive(true);
            LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x, _turnScoreHolderX1), 0.5f).setEase(LeanTweenType.easeInOutQuad);

            TurnScoreText1.text = message;
            // score must be a boxed int; the cast throws for any other type.
            ScoreForClock((int)score, TurnScore1, TurnScorePlainText1);

            TurnScoreImage1.ImageURL = _userProfilePicture;

        }
        else
        {
            LeanTween.cancel(TurnScoreContainer2.gameObject);
            TurnScoreContainer2.gameObject.SetActive(true);
            LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, _turnScoreHolderX2), 0.5f).setEase(LeanTweenType.easeInOutQuad);

            TurnScoreText2.text = message;
            ScoreForClock((int)score, TurnScore2, TurnScorePlainText2);

            TurnScoreImage2.ImageURL = _opponentProfilePicture;
        }
    }

    public override void UpdateSetsLegsPanel(int currentPlayer, int sets, int legs)
    {
        if (currentPlayer == 0)
        {
            // The localized Game/Legs and Game/Sets strings are used as format strings with the
            // count as their single argument.
            PlayerLegs1.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Legs"), legs.ToString());
            PlayerSets1.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Sets"), sets.ToString());
        }
        else
        {
            PlayerLegs2.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Legs"), legs.ToString());
            PlayerSets2.text = string.Format(I2.Loc.ScriptLocalization.Get("Game/Sets"), sets.ToString());
        }
    }

    public override void HideTurnPanels()
    {
        base.HideTurnPanels();

        // Each container slides to y -200 and is deactivated only when its tween completes, so the
        // exit animation stays visible.
        LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x, -200), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                TurnScoreContainer1.gameObject.SetActive(false);
            });
        LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, -200), 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
            {
                TurnScoreContainer2.gameObject.SetActive(false);
            });
    }

    public override void ShowGameHud()
    {
        // Returns the holders to the x recorded in Awake, keeping their current y.
        LeanTween.move(PlayerScoreHolder1, new Vector2(_playerScoreHolderX1, PlayerScoreHolder1.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.move(PlayerScoreHolder2, new Vector2(_playerScoreHolderX2, PlayerScoreHolder2.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    public override void HideGameHud()
    {
        // Cancels pending HUD tweens so a show still in progress cannot pull the holders back
        // on-screen after this hide starts.
        LeanTween.cancel(PlayerScoreHolder1.gameObject);
        LeanTween.cancel(PlayerScoreHolder2.gameObject);

        LeanTween.move(PlayerScoreHolder1, new Vector2(-120, PlayerScoreHolder1.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.move(PlayerScoreHolder2, new Vector2(120, PlayerScoreHolder2.anchoredPosition.y), 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Updates the score object for the given player, i.e. 181, or 4, etc.
    /// </summary>
    /// <param name="currentPlayer">Current player.</param>
    /// <param name="score">Score.</param>
    public override void SetScore(int currentPlayer, object score)
    {
        // Uses the same bull substitution as the turn panel; for example, a score of 22 shows the
        // localized Bull text instead of digits.
        if (currentPlayer == 0)
        {
            ScoreForClock((int)score, PlayerScore1, PlayerTextScore1);
        }
        else
        {
            ScoreForClock((int)score, PlayerScore2, PlayerTextScore2);
        }
    }

    public override void UpdateTimer(int currentPlayer, float time)
    {
        Image timer = null;
        if (currentPlayer == 0)
        {
            timer = TimeBar1;
        }
        else
        {
            timer = TimeBar2;
        }

        // Fill is time divided by the TimeoutTimePref preference, which defaults to 30. For
        // example, 15 at the default gives 0.5, and the Image clamps any result above 1.
        timer.fillAmount = time / PlayerPrefs.GetInt("TimeoutTimePref", 30);
    }

    public override void SetActivePlayer(int currentPlayer)
    {
        // Only the active player's dart row is reset, with all three dots shown and the slot texts
        // blanked; the inactive row keeps its last values. The active timer bar starts full and
        // the other empty.
        if (currentPlayer == 0)
        {
            TimeBar1.fillAmount = 1.0f;
            TimeBar2.fillAmount = 0.0f;

            LeftDot1.SetActive(true);
            MiddleDot1.SetActive(true);
            RightDot1.SetActive(true);

            LeftScoreText1.text = string.Empty;
            MiddleScoreText1.text = string.Empty;
            RightScoreText1.text = string.Empty;

            // The active player's overlays are hidden and the other player's are shown.
            foreach (GameObject obj in Overlay1)
            {
                obj.SetActive(false);
            }

            foreach (GameObject obj in Overlay2)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            TimeBar1.fillAmount = 0.0f;
            TimeBar2.fillAmount = 1.0f;

            LeftDot2.SetActive(true);
            MiddleDot2.SetActive(true);
            RightDot2.SetActive(true);

            LeftScoreText2.text = string.Empty;
            MiddleScoreText2.text = string.Empty;
            RightScoreText2.text = string.Empty;

            foreach (GameObject obj in Overlay1)
            {
                obj.SetActive(true);
            }

            foreach (GameObject obj in Overlay2)
            {
                obj.SetActive(false);
            }
        }
    }

    public override void UpdateScorePanel(int currentPlayer, int dartNum, object dartScore)
    {
        if (currentPlayer == 0)
        {
            // dartNum 0, 1 or 2 fills the left, middle or right slot and hides every dot up to and
            // including it; other values change nothing. For example, dartNum 1 hides the left and
            // middle dots and writes the score in the middle text.
            switch (dartNum)
            {
                case 0:
                    {
                        LeftDot1.SetActive(false);
                        MiddleDot1.SetActive(true);
                        RightDot1.SetActive(true);
                        LeftScoreText1.text = dartScore.ToString();
                        break;
                    }
                case 1:
                    {
                        LeftDot1.SetActive(false);
                        MiddleDot1.SetActive(false);
                        RightDot1.SetActive(true);
                        MiddleScoreText1.text = dartScore.ToString();
                        break;
                    }
                case 2:
                    {
                        LeftDot1.SetActive(false);
                        MiddleDot1.SetActive(false);
                        RightDot1.SetActive(false);
                        RightScoreText1.text = dartScore.ToString();
                        break;
                    }
            }
        }
        else
        {
            switch (dartNum)
            {
                case 0:
                    {
                        LeftDot2.SetActive(false);
                        MiddleDot2.SetActive(true);
                        RightDot2.SetActive(true);
                        LeftScoreText2.text = dartScore.ToString();
                        break;
                    }
                case 1:
                    {
                        LeftDot2.SetActive(false);
                        MiddleDot2.SetActive(false);
                        RightDot2.SetActive(true);
                        MiddleScoreText2.text = dartScore.ToString();
                        break;
                    }
                case 2:
                    {
                        LeftDot2.SetActive(false);
                        MiddleDot2.SetActive(false);
                        RightDot2.SetActive(false);
                        RightScoreText2.text = dartScore.ToString();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Shows either the LCD-style numeric text or the plain text, never both. 21 maps to the
    /// localized ClockGame/OuterBull label, 22 to ClockGame/Bull, and any other value, including 0
    /// or negatives, is shown as digits.
    /// </summary>
    private void ScoreForClock(int score, Text lcdScore, Text plainScore)
    {
        if (score == 21)
        {
            lcdScore.gameObject.SetActive(false);
            plainScore.gameObject.SetActive(true);
            plainScore.text = I2.Loc.ScriptLocalization.Get("ClockGame/OuterBull");
        }
        else if (score == 22)
        {
            lcdScore.gameObject.SetActive(false);
            plainScore.gameObject.SetActive(true);
            plainScore.text = I2.Loc.ScriptLocalization.Get("ClockGame/Bull");
        }
        else
        {
            lcdScore.gameObject.SetActive(true);
            plainScore.gameObject.SetActive(false);
            lcdScore.text = score.ToString();
        }
    }
}
