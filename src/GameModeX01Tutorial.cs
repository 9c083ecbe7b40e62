using System.Linq;
using UnityEngine;

/// <summary>
/// Handles the basic logic and event of an X01 match, excluding match setup
/// </summary>
public class GameModeX01Tutorial : GameModeX01
{
    /// <summary>
    /// Used to determine what to say in an overridden NextTurn() function
    /// </summary>
    private int _tutorialStage = 0;

	public GameModeX01Tutorial() : base()
    {
        
    }
					
    /// <summary>
    /// Apply any preperatory data defined in the game mode to prepare for data coming in from the network
    /// </summary>
    /// <param name="starterPlayer">The player who will be throwing first</param>
    public override void Setup(int starterPlayer)
    {
		// Base setup runs first so the player list, current index and UI references exist before
		// the tutorial adds its own state.
		base.Setup(starterPlayer);

        // The tutorial adds one score slot for its single player; ResetPlayerScores below then
        // sets the starting value.
        _playerScores.Add(0);

        _uiManager = _gameUI.GetComponent<GameUIManagerX01>() as GameUIManagerX01;
        _uiManager.SetActivePlayer(_currentPlayerIndex);
        _uiManager.SetupUI();

        // Both the board and the segment highlight are registered as dynamic objects so the game
        // manager owns them and can clean them up with the match.
        _board = GameObject.Instantiate(GameModeManager.Instance.StandardBoardPrefab) as GameObject;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(_board);

        GameObject segment = GameObject.Instantiate(GameModeManager.Instance.SegmentHighlightPrefab) as GameObject;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(segment);
        _segment = segment.GetComponent<SegHighlight>();

        ResetPlayerScores();
    }

    /// <summary>
    /// Gets the game mode type from the game manager in the defined setup()
    /// </summary>
    /// <returns>Game mode type.</returns>
    public override GameMode GetGameModeType()
    {
        return GameMode.GameModeX01Tutorial;
    }

	/// <summary>
	/// Returning false skips the match cinematics, so the intro moves straight on to the tutorial
	/// help.
	/// </summary>
	public override bool PlayCinematics()
	{
		return false;
	}

    public override void IntroComplete()
    {
        base.IntroComplete();

        // The stage is reset here, not only in the field initialiser, so replaying the intro
        // starts the script again from its first help item.
        _tutorialStage = 0;
        SingletonMonoBehaviour<HelpManager>.Instance.ShowHelp(_uiManager.transform, false);
    }

    /// <summary>
    /// Called after a dart has hit the board as the player sends a dart, apply game logic here
    /// </summary>
    /// <param name="dartNum">Dart index in 3 dart turn, between 0-2</param>
	public override void DartHit(int dartNum, Vector2 pos)
	{
        // Get the usual stuff, score, ring and component
        int score = GetScore(pos);
        int ring = GetDartRing(pos);
        GameModeBase.BoardComponent boardComp = GetDartComponent(pos);

        // Store the info for this dart
        Dart currentDart = _players[_currentPlayerIndex].Darts()[dartNum];

        currentDart.Score = score;
        currentDart.Number = ring;
        currentDart.BoardComponent = boardComp;
        currentDart.SetDartScore(score);

        // Some info locally
        int currentScore = _playerScores[_currentPlayerIndex];
        // The returned outshot is not used here.
        GetOutshot(currentScore, 3);

        // Gather the darts thrown and work out the new current score        
        int scoreForTurn = 0;
        // Only darts already thrown this turn are summed, so the total covers darts 0 to
        // DartsThrown-1.
        for (int i = 0; i < _players[_currentPlayerIndex].DartsThrown; i++)
        {
            scoreForTurn += _players[_currentPlayerIndex].Darts()[i].Score;
        }
        
        // The tentative score is worked out but no stage below reads it.
        int tentativeScore = currentScore;
        tentativeScore -= scoreForTurn;

        // Each stage only moves the help text on when the expected throw has happened, so the
        // order of the cases follows the tutorial script.
        switch (_tutorialStage)
        {
            // Player has just thrown 20, outshot is 60,  so throw again
            case 0:
            {
                _uiManager.UpdateScorePanel(_currentPlayerIndex, dartNum, score);

                SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true);

                _tutorialStage++;

                break;
            }
            // Tried 20 again, show bust help
            case 1:
            {
                _uiManager.UpdateScorePanel(_currentPlayerIndex, dartNum, score);

                if (dartNum == 2)
                {
                    // The turn is closed by hand on the third dart because this stage always plays
                    // out as a bust.
                    GameModeManager.Instance.TurnOver(false);

                    // Update overall score as the turn has finished
                    _uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);

                    // Undo the turn score locally
                    for (int i = 0; i < _players[_currentPlayerIndex].DartsThrown; i++)
                    {
                        // This subtracts each dart score from the stored total after the panel has
                        // already shown the old total. For example, darts of 20, 20 and 20 lower a
                        // stored 100 to 40.
                        _playerScores[_currentPlayerIndex] -= _players[_currentPlayerIndex].Darts()[i].Score;
                    }
                }

                break;
            }
            // Next turn hit a 20 again silly billy, now to test what a double is
            case 2:
            {
                _uiManager.UpdateScorePanel(_currentPlayerIndex, dartNum, score);

                if (dartNum == 2)
                {
                    // The score is forced to 40 whatever was thrown, so the next stage always
                    // teaches double 20 as the checkout.
                    _playerScores[_currentPlayerIndex] = 40;
                    GameModeManager.Instance.TurnOver(false);

                    // Update overall score as the turn has finished
                    _uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);
                }

                break;
            }
            // Have to hit double 20
            case 3:
            {
                // This takes the number of the last dart in the player's dart list, which is not
                // always the dart passed in as dartNum.
                int componentNumber = _players[_currentPlayerIndex].Darts()[_players[_currentPlayerIndex].Darts().Count-1].Number;

                if (dartNum == 2)
                {
                    // On the third dart, any miss of double 20 ends the turn. A hit leaves the
                    // turn open and moves the help on below.
                    if (componentNumber != 20 || boardComp != BoardComponent.ComponentDoubleRing)
                    {
                        GameModeManager.Instance.TurnOver(false);
                    }
                }

                if (componentNumber == 20 && boardComp == BoardComponent.ComponentDoubleRing)
                {
                    SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true);
                }

                break;
            }
        }

        // Update the score no matter what
        _uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);
    }

    /// <summary>
    /// Returns the amount of players required to play before the game mode can start
    /// </summary>
    /// <returns>number of required players</returns>
    public override int RequiredPlayers()
    {
        // The tutorial runs with one player, so the player index wraps back to 0 on every turn.
        return 1;
    }

    /// <summary>
    /// Called after the new turn has been confirmed from the network
    /// </summary>
    public override void NextTurn()
    {
        // Switch player turn        
        ToggleBoardShine(true);

        // Clean up the original player's darts
        _players[_currentPlayerIndex].CleanUpDarts();

        // Switch player index
        if (_currentPlayerIndex + 1 < _players.Count)
        {
            _currentPlayerIndex++;
        }
        else
        {
            _currentPlayerIndex = 0;
        }

        _uiManager.SetActivePlayer(_currentPlayerIndex);

        // Show the appropriate message for the tutorial
        switch (_tutorialStage)
        {
            // 20 again, I mean really, so hit 60. You get three darts though
            case 1:
            {
                // Stages 1 and 2 move forward here, at the turn change. Stages 0 and 3 move
                // forward in DartHit, on a dart.
                SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true);
                _tutorialStage++;
                break;
            }
            // Do quick maths here
            case 2:
            {                
                // The outshot is worked out for the forced score of 40 that stage 2 set at the end
                // of the turn.
                GameModeX01.Outthrow outthrow = GetOutshotForCurrentPlayer();
                (_uiManager as GameUIManagerX01).SetOutshot(outthrow.DartStringAtIndex(0), outthrow.DartStringAtIndex(1), outthrow.DartStringAtIndex(2));

                SingletonMonoBehaviour<HelpManager>.Instance.NextHelpItem(true);
                _tutorialStage++;
                break;
            }
        }
    }
}
