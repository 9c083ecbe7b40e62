/*
 * Runs a one-player practice mode with no win condition. Each dart is scored and shown on the
 * score panel. After the third dart, the turn's darts are added to a running total, a turn panel
 * shows the turn score, and GameManager ends the turn. Setup must run before CreateLocalPlayer,
 * which writes slot 0 of the score list that Setup fills.
 */
using UnityEngine;
using I2.Loc;

public class GameModeFreePractice : GameModeBase
{
	public override void Setup(int starterPlayer)
	{
		base.Setup(starterPlayer);
		
		for(int i = 0; i < RequiredPlayers(); ++i)
		{
            _playerScores.Add(0);
		}
		
		// Play always starts at player 0 whatever starterPlayer is, since only one player is
		// required.
		_currentPlayerIndex = 0;
		
		_uiManager = _gameUI.GetComponent<GameUIManagerFreePractice>();
		_uiManager.SetActivePlayer(_currentPlayerIndex);
		_uiManager.SetupUI();
        _board = GameObject.Instantiate(GameModeManager.Instance.StandardBoardPrefab) as GameObject;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(_board);
		ResetPlayerScores();
	}

    public override void CreateLocalPlayer()
    {
        GameObject prefab = (GameObject)Resources.Load("Player/UserPlayer");
        UserPlayer userPlayer = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<UserPlayer>();

        _players[0] = userPlayer;
        _playerScores[0] = 0;

        // Each entry in _players is registered with GameManager as a dynamic object.
        foreach (PlayerBase player in _players)
        {
            SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(player.gameObject);
        }
    }

	public override void IntroComplete()
	{
		_uiManager.ShowGameHud();
	}

	public override void NextTurn()
	{
		base.NextTurn();
		
		_uiManager.HideTurnPanels();
		_uiManager.ShowGameHud();
	}

	public override GameMode GetGameModeType()
	{
		return GameMode.GameModeFreePractice;
	}

	public override string ToString()
	{
		return "Practice Mode";
	}

    public override void DartHit(int dartNum, Vector2 pos)
    {
        int dartScore = GetScore(pos);

        int dartRing = GetDartRing(pos);
		BoardComponent comp = GetDartComponent(pos);

		Dart dart = _players[_currentPlayerIndex].Darts()[dartNum];
		dart.Score = dartScore;
        dart.Number = dartRing;
		dart.BoardComponent = comp;
		dart.SetDartScore(dartScore);

		((GameUIManagerFreePractice)_uiManager).UpdateScorePanel (_currentPlayerIndex, dartNum, dartScore);

        // On the third dart (dartNum 2), the first DartsThrown darts are added to both the running
        // total and this turn's score; for example, darts of 20, 60 and 5 add 85 to each.
        if (dartNum == 2)
        {
            int curTurnScore = 0;

            for (int i = 0; i < _players[_currentPlayerIndex].DartsThrown; ++i)
            {
                _playerScores[0] += _players[_currentPlayerIndex].Darts()[i].Score;
                curTurnScore += _players[_currentPlayerIndex].Darts()[i].Score;
            }

			_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get ("X01Game/UserTurnPanel").Replace ("{0}", "You"), curTurnScore);

			_uiManager.HideGameHud();

            _uiManager.SetScore(_currentPlayerIndex, _playerScores[0].ToString());

			// The turn ends through GameManager directly, not through GameModeManager.TurnOver.
			SingletonMonoBehaviour<GameManager>.Instance.TurnOver();
        }
    }

	public override int RequiredPlayers()
	{
		return 1;
	}

    public override bool PlayCinematics()
    {
        return true;
    }

    public override void ResetPlayerScores()
    {
        for (int i = 0; i < _playerScores.Count; ++i)
        {
            _playerScores[i] = 0;

            _uiManager.SetScore(i, _playerScores[i].ToString());
            _uiManager.SetActivePlayer(i);
        }
    }

    public override void TimeUp()
    {
    }
}
