/*
 * Two-player cricket HUD. Index 0 drives the local user's widgets (suffix 1) and any other index
 * drives the opponent's (suffix 2). Awake records resting positions, parks both turn panels at y
 * -200, and builds per-player maps from board number to CricketScoreItem so SetCricketMarks can
 * address marks by number. SetupUI copies names, levels and the avatar URLs filled by
 * base.SetupUI, so the base call has to stay first. The scoreboard slides between its authored y
 * and -120 as the HUD is shown and hidden.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class GameUIManagerCricket : GameUIManagerBase
{
    public Text PlayerScore1;

    public Text PlayerLegs1;
    public Text PlayerSets1;
    public ImageLoader PlayerRoundImage1;
    public GameObject[] Overlay1;
    public CricketScoreItem[] CricketScoreItems1;
    public Image[] OpenNumbers1;

    [Header("Player 2")]
    public GameObject PlayerHolder2;

    public Image TimeBar2;
    public Text Name2;
    public ImageLoader Profile2;
    public RectTransform TurnScoreContainer2;
    public Text TurnScoreText2;
    public ImageLoader TurnScoreImage2;
    public Text TurnScore2;
    public Text Level2;
    public Text PlayerScore2;
    public Text PlayerLegs2;
    public Text PlayerSets2;
    public ImageLoader PlayerRoundImage2;
    public GameObject[] Overlay2;
    public CricketScoreItem[] CricketScoreItems2;
    public Image[] OpenNumbers2;

    [Header("General")]
    public RectTransform Scoreboard;

    /// <summary>
    /// Resting y captured in Awake; ShowGameHud tweens back to it.
    /// </summary>
    private float _scoreboardY;

    private float _playerScoreHolderX2;

    private float _turnScoreHolderX1;
    private float _turnScoreHolderX2;

    private float _cricketPanelX1;
    private float _cricketPanelX2;
    
    /// <summary>
    /// Keyed by CricketScoreItem.Number. Dictionary.Add throws on a duplicate key, so each number
    /// may appear only once per player's inspector array.
    /// </summary>
    private Dictionary<int, CricketScoreItem> _scoreItems1;
    private Dictionary<int, CricketScoreItem> _scoreItems2;
    
    private bool _cricketUIMoving;

    protected override void Awake()
    {
        base.Awake();
        _turnScoreHolderX1 = TurnScoreContainer1.anchoredPosition.x;
        _turnScoreHolderX2 = TurnScoreContainer2.anchoredPosition.x;

        TurnScoreContainer1.anchoredPosition
            = new Vector2(TurnScoreContainer1.anchoredPosition.x, -200);
        TurnScoreContainer2.anchoredPosition
            = new Vector2(TurnScoreContainer2.anchoredPosition.x, -200);

        _scoreboardY = Scoreboard.anchoredPosition.y;

        _scoreItems1 = new Dictionary<int, CricketScoreItem>();
        _scoreItems2 = new Dictionary<int, CricketScoreItem>();

        foreach (var item in CricketScoreItems1)
        { 
            _scoreItems1.Add(item.Number, item);
        }

        foreach (var item in CricketScoreItems2)
        { 
            _scoreItems2.Add(item.Number, item);
        }
    }

    /// <summary>
    /// Unlike the base, this reads the selected opponent without a null check, so a selected
    /// opponent must exist before this runs.
    /// </summary>
    public override void SetupUI()
    {
        base.SetupUI();

        var tOpponent = GameModeManager.Instance.SelectedOpponent;

        Name1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
        Profile1.ImageURL = _userProfilePicture;
        Level1.text = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level.ToString();
        Name2.text = tOpponent.Username;
        Profile2.ImageURL = _opponentProfilePicture;
        Level2.text = tOpponent.GeneralStats.Level.ToString();

        PlayerRoundImage1.ImageURL = _userProfilePicture;
        PlayerRoundImage2.ImageURL = _opponentProfilePicture;
    }

    public override void ShowTurnPanel(int currentPlayer, string message, object score)
    {
        if (currentPlayer == 0)
        {
            // Cancelling first stops a pending hide tween, whose completion would otherwise
            // deactivate the panel after it has just been reactivated.
            LeanTween.cancel(TurnScoreContainer1.gameObject);
            TurnScoreContainer1.gameObject.SetActive(true);
            LeanTween.move(TurnScoreContainer1, new Vector2(TurnScoreContainer1.anchoredPosition.x,
			_turnScoreHolderX1), 0.5f).setEase(LeanTweenType.easeInOutQuad);
            TurnScoreText1.text = message;
            TurnScore1.text = score.ToString();
            TurnScoreImage1.ImageURL = _userProfilePicture;
        }
        else
        {
            LeanTween.cancel(TurnScoreContainer2.gameObject);
            TurnScoreContainer2.gameObject.SetActive(true);
            LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x, _turnScoreHolderX2), 0.5f).setEase(LeanTweenType.easeInOutQuad);
            TurnScoreText2.text = message;
            TurnScore2.text = score.ToString();
            TurnScoreImage2.ImageURL = _opponentProfilePicture;
        }
    }

    public override void UpdateSetsLegsPanel(int currentPlayer, int sets, int legs)
    {
        if (currentPlayer == 0)
        {
			// The localised Legs_Short and Sets_Short texts are format strings taking the count as
			// their first argument.
			PlayerLegs1.text = string.Format (I2.Loc.ScriptLocalization.Get ("Game/Legs_Short"), legs);
			PlayerSets1.text = string.Format (I2.Loc.ScriptLocalization.Get ("Game/Sets_Short"), sets);
        }
        else
        {
			PlayerLegs2.text = string.Format (I2.Loc.ScriptLocalization.Get ("Game/Legs_Short"), legs);
			PlayerSets2.text = string.Format (I2.Loc.ScriptLocalization.Get ("Game/Sets_Short"), sets);
        }
    }

    public override void HideTurnPanels()
    {
        base.HideTurnPanels();
        
        // Both panels slide down to -200 and are deactivated when each tween completes;
        // ShowTurnPanel cancels these tweens if it runs first.
        LeanTween.move(TurnScoreContainer1, new Vector2(
		TurnScoreContainer1.anchoredPosition.x,
		-200), 0.5f)
            .setEase(LeanTweenType.easeInOutQuad)
            .setOnComplete(() => { TurnScoreContainer1.gameObject.SetActive(false); });
        LeanTween.move(TurnScoreContainer2, new Vector2(TurnScoreContainer2.anchoredPosition.x,
		-200), 0.5f)
            .setEase(LeanTweenType.easeInOutQuad)
            .setOnComplete(() => { TurnScoreContainer2.gameObject.SetActive(false); });
    }

    public override void ShowGameHud()
    {
        LeanTween.move(Scoreboard, new Vector2(Scoreboard.anchoredPosition.x, _scoreboardY), 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    public override void HideGameHud()
    {
        // Cancels a pending show tween so the two moves do not compete for the scoreboard.
        LeanTween.cancel(Scoreboard.gameObject);
        LeanTween.move(Scoreboard, new Vector2(Scoreboard.anchoredPosition.x, -120), 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }

    public override void SetScore(int currentPlayer, object score)
    {
        if (currentPlayer == 0)
            PlayerScore1.text = score.ToString();
        else
            PlayerScore2.text = score.ToString();
    }

    public override void UpdateTimer(int currentPlayer, float time)
    {
        Image tImage = null;

        if (currentPlayer == 0)
        {
            tImage = TimeBar1;
        }
        else
        {
            tImage = TimeBar2;
        }

        // The bar fills as a fraction of the timeout preference, default 30. For example, 15 with
        // the default gives 0.5.
        tImage.fillAmount = time / PlayerPrefs.GetInt("TimeoutTimePref", 30);
    }

    public void SetCricketMarks(int currentPlayer, int number, int hitCount)
    {
        if (currentPlayer == 0)
        {
            // The dictionary indexer throws KeyNotFoundException for a number with no score item.
            _scoreItems1[number].MarkScore(hitCount);
        }
        else
        {
            _scoreItems2[number].MarkScore(hitCount);
        }
    }
    
    /// <summary>
    /// The active player's bar starts full and the other's empty. The inactive player's overlay
    /// objects are shown and the active player's are hidden.
    /// </summary>
    public override void SetActivePlayer(int currentPlayer)
    {
        if (currentPlayer == 0)
        {
            TimeBar1.fillAmount = 1;
            TimeBar2.fillAmount = 0;

            foreach (var item in Overlay1)
                item.SetActive(false);

            foreach (var item in Overlay2)
                item.SetActive(true);
        }
        else
        {
            TimeBar1.fillAmount = 0;
            TimeBar2.fillAmount = 1;

            foreach (var item in Overlay1)
                item.SetActive(true);

            foreach (var item in Overlay2)
                item.SetActive(false);
        }
    }

    /// <summary>
    /// Cricket marks are set through SetCricketMarks, so this override only logs.
    /// </summary>
    public override void UpdateScorePanel(int currentPlayer, int dartNum, object dartScore)
    {
        Debug.Log("UpdateScorePanel");
    }
}
