/*
 * Runs a two-player Cricket darts game. Each player has a board of marks on 15 to 20 and 25, and a
 * number counts as closed at three marks. Setup fills the per-player boards, scores and stats
 * lists that every other method indexes by player, so it must run before the Create* methods.
 * Those methods fill slots 0 and 1 and, in turn-based matches, restore scores, stats and marks
 * from the JSON in CurrentTurnDetails. DartHit scores each dart, updates marks, stats and the UI,
 * then ends the turn or the round, and TimeUp ends a turn early. ScoresForSocial hands score,
 * stats and both boards to SocialTurnManager when the opponent is turn-based.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using I2.Loc;

public class GameModeCricket : GameModeBase
{
    /// <summary>
    /// One marks dictionary per player, in player-index order, keyed by target number with a mark
    /// count; DartHit never leaves a count above 3, and ResetPlayerScores replaces each entry with
    /// a fresh board.
    /// </summary>
    [SerializeField]
    private List<Dictionary<int, int>> _playerScoreboard = new List<Dictionary<int, int>>();

    public override void Setup(int starterPlayer)
    {
        base.Setup(starterPlayer);
		
		// RequiredPlayers returns 2, so two entries go into each parallel list; TearDown clears
		// them so a later Setup starts again from index 0.
		for(int i = 0; i < RequiredPlayers(); ++i)
		{
			Dictionary<int,int> dict = EmptyCricketBoard();
			_playerScoreboard.Add(dict);
            _playerScores.Add (0);
            _playerCurrentStats.Add(new CricketStats());
            _playerTotalStats.Add(new CricketStats());
		}
		
        // _uiManager must be assigned before ResetPlayerScores below, which writes every score and
        // mark to it.
        _uiManager = _gameUI.GetComponent<GameUIManagerCricket>();
        _uiManager.SetActivePlayer(_currentPlayerIndex);
        _uiManager.SetupUI();
                _board = GameObject.Instantiate(GameModeManager.Instance.StandardBoardPrefab) as GameObject;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(_board);
        ResetPlayerScores();
    }

    public override void TearDown()
    {
        base.TearDown();

        _playerScores.Clear();
        _playerScoreboard.Clear();
        _playerCurrentStats.Clear();
        _playerTotalStats.Clear();
    }

    public override void ResetPlayerScores()
    {
        for (int i = 0; i < _playerScores.Count; ++i)
        {
            _playerScores[i] = 0;

            _uiManager.SetScore(i, _playerScores[i].ToString());

            // A new dictionary replaces the old one instead of zeroing it, so any other reference
            // to the old board keeps its old marks.
            Dictionary<int, int> board = EmptyCricketBoard();
            _playerScoreboard[i] = board;

            // All seven targets are sent at zero so the UI shows an unmarked board.
            foreach (KeyValuePair<int, int> kvp in board)
            {
                ((GameUIManagerCricket)_uiManager).SetCricketMarks(i, kvp.Key, kvp.Value);
            }
        }
    }

    public override void CreateLocalPlayer()
    {
        // Slot 0 takes the profile's lifetime stats, and DartHit then increments that object
        // through _playerTotalStats alongside the per-match stats.
        _playerTotalStats[0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats;

        GameObject prefab = (GameObject)Resources.Load("Player/UserPlayer");
        UserPlayer userPlayer = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<UserPlayer>();

        _players[0] = userPlayer;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(userPlayer.gameObject);
    }

    public override void CreateTurnbasedPlayer()
    {
        GameObject prefab = (GameObject)Resources.Load("Player/UserPlayer");
        UserPlayer userPlayer = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<UserPlayer>();
        userPlayer.SocialPlayer = true;

        _playerScores[0] = GameModeManager.Instance.CurrentTurnDetails.player_one_score;

        // match_stats is read as a JSON list of per-player stats in player-index order, so entry 0
        // is player one's; a null entry keeps the CricketStats created in Setup.
        if(!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.match_stats))
        {
            List<CricketStats> stats = JsonConvert.DeserializeObject<List<CricketStats>>(GameModeManager.Instance.CurrentTurnDetails.match_stats);
            if(stats[0] != null)
            {
                _playerCurrentStats[0] = stats[0];
            }
        }

        if(!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.cricket_scoreboard))
        {
            CricketBoard board = JsonConvert.DeserializeObject<CricketBoard>(GameModeManager.Instance.CurrentTurnDetails.cricket_scoreboard);
            // Each stored entry is written to both the UI and slot 0's board through the indexer,
            // so targets absent from the JSON keep zero marks.
            foreach(CricketScoreData data in board.cricket_scoreboard.player_one_board)
            {
                ((GameUIManagerCricket)_uiManager).SetCricketMarks(0, data.number, data.marks);
                _playerScoreboard[0][data.number] = data.marks;
            }
        }

        _players[0] = userPlayer;
        _playerTotalStats[0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats;

        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(userPlayer.gameObject);
    }

    public override void CreateLivePlayer()
    {
        // With no Photon connection nothing is created and slot 0 is left as it was.
        if (!PhotonNetwork.connected) return;
        // The profile's DartJson is passed as Photon instantiation data for the networked player
        // object.
        var playerObj = PhotonNetwork.Instantiate("Player/RemotePlayer", Vector3.zero, Quaternion.identity, 0, new object[] { SingletonMonoBehaviour<UserProfile>.Instance.DartJson }).GetComponent<RemotePlayer>();
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(playerObj.gameObject);

        _players[0] = playerObj;
        _playerTotalStats[0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats;
    }

    public override void AddLivePlayer(RemotePlayer player)
    {
        if (!PhotonNetwork.connected) return;
        // The remote player fills slot 1 and takes the selected opponent's lifetime stats.
        _players[1] = player;
        _playerTotalStats[1] = GameModeManager.Instance.SelectedOpponent.TotalCricketStats;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(player.gameObject);
    }

    public override void CreateAIOpponent()
    {
        GameObject prefab = (GameObject)Resources.Load("Player/AIPlayer");
        var playerObj = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<AIPlayer>();

        _players[1] = playerObj;
        _playerTotalStats[1] = GameModeManager.Instance.SelectedOpponent.TotalCricketStats;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(playerObj.gameObject);
    }

    public override void CreateTurnbasedOpponent()
    {
        GameObject prefab = (GameObject)Resources.Load("Player/TurnbasedPlayer");
        var playerObj = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<TurnbasedPlayer>();

        playerObj.Turns = GameModeManager.Instance.CurrentTurnDetails.turn_data;
        // With no stored turn data the opponent starts at 0; otherwise its score is
        // prethrow_score.
        _playerScores[1] = GameModeManager.Instance.CurrentTurnDetails.turn_data == null ? 0 : GameModeManager.Instance.CurrentTurnDetails.prethrow_score;

        _players[1] = playerObj;
        _playerTotalStats[1] = GameModeManager.Instance.SelectedOpponent.TotalCricketStats;

        if(!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.match_stats))
        {
            List<CricketStats> stats = JsonConvert.DeserializeObject<List<CricketStats>>(GameModeManager.Instance.CurrentTurnDetails.match_stats);
            // Entry 1 of the stored stats list belongs to the opponent.
            if(stats[1] != null)
            {
                _playerCurrentStats[1] = stats[1];
            }
        }
        
        if(!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.cricket_scoreboard))
        {
            CricketBoard board = JsonConvert.DeserializeObject<CricketBoard>(GameModeManager.Instance.CurrentTurnDetails.cricket_scoreboard);
            // A missing scoreboard or player_two_board leaves slot 1's marks at zero.
            if(board.cricket_scoreboard != null && board.cricket_scoreboard.player_two_board != null)
            {
                foreach(CricketScoreData data in board.cricket_scoreboard.player_two_board)
                {
                    ((GameUIManagerCricket)_uiManager).SetCricketMarks(1, data.number, data.marks);
                    _playerScoreboard[1][data.number] = data.marks;
                }
            }
        }

        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(playerObj.gameObject);
    }

    public override void CreateLocalOpponent()
    {
        // A local opponent takes the device profile's lifetime stats, the same source
        // CreateLocalPlayer gives slot 0.
        _playerTotalStats[1] = SingletonMonoBehaviour<UserProfile>.Instance.TotalCricketStats;

        GameObject prefab = (GameObject)Resources.Load("Player/UserPlayer");
        UserPlayer userPlayer = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<UserPlayer>();

        _players[1] = userPlayer;
        SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject(userPlayer.gameObject);
    }

	public override GameMode GetGameModeType()
	{
		return GameMode.GameModeCricket;
	}

	public override string ToString()
	{
		return "Cricket";
	}

    public override bool PlayCinematics()
    {
        return true;
    }

    /// <summary>
    /// Ends the current player's turn early: the round-bonus counters are credited from
    /// MarksThisRound as after a third dart, the round tally is cleared, and the turn is handed on
    /// without a win check.
    /// </summary>
    public override void TimeUp()
    {
        Dictionary<int, int> curScore = _playerScoreboard[_currentPlayerIndex];
        Dictionary<int, int> oppScore = _currentPlayerIndex == 0 ? _playerScoreboard[1] : _playerScoreboard[0];

        // Each dart adds at most 3 marks, so 9 is the best possible round and counts as a 9-mark
        // round; 5 to 8 count as 5-plus, and the else keeps a 9-mark round from counting twice.
        if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound == 9)
        {
            ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num9Marks += 1;
            ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num9Marks += 1;
        }
        else if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound >= 5)
        {
            ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num5MarksPlus += 1;
            ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num5MarksPlus += 1;
        }

        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound = 0;

            // Score and boards go to SocialTurnManager before TurnOver, which in a turn-based
            // match passes the turn to SocialTurnManager.TurnOver.
            ScoresForSocial(curScore, oppScore);

        GameModeManager.Instance.TurnOver();
    }

    /// <summary>
    /// Scores one dart (dartNum 0 to 2) for the current player, applying cricket marks and points,
    /// then ends the turn after the third dart or ends the round once the player has won.
    /// </summary>
    public override void DartHit(int dartNum, Vector2 pos)
    {
        base.DartHit(dartNum, pos);

        int dartScore = GetScore(pos);
        int dartRing = GetDartRing(pos);
        BoardComponent comp = GetDartComponent(pos);

        // Any bull hit, or a component equal to the enum's zero value, is treated as target 25 so
        // it lands on the bull key of the board.
        dartRing = (comp == BoardComponent.ComponentBull || comp == 0) ? 25 : dartRing;

        Dart dart = _players[_currentPlayerIndex].Darts()[dartNum];
        dart.Score = dartScore;
        dart.Number = dartRing;
        dart.BoardComponent = comp;
        dart.SetDartScore(dartScore);

        Dictionary<int, int> curScore = _playerScoreboard[_currentPlayerIndex];
        Dictionary<int, int> oppScore = _currentPlayerIndex == 0 ? _playerScoreboard[1] : _playerScoreboard[0];

        // Local copies; only curGameScore changes below, and both are written back after a scoring
        // hit.
        int curGameScore = _playerScores[_currentPlayerIndex];
        int oppGameScore = _currentPlayerIndex == 0 ? _playerScores[1] : _playerScores[0];

        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).DartsThrown += 1;
        ((CricketStats)_playerTotalStats[_currentPlayerIndex]).DartsThrown += 1;

        // Only 15 to 20 and 25 take marks; other hits and misses still count as thrown darts and
        // go straight to the win and end-of-turn checks.
        if (dartRing >= 15 && comp != BoardComponent.ComponentMiss)
        {
            // Marks per hit: single and bull 1, double and double bull 2, triple 3; any other
            // component leaves 0 and adds no marks.
            int multiplier = 0;

            switch (comp)
            {
                case BoardComponent.ComponentWedge:
                    multiplier = 1;
                    break;
                case BoardComponent.ComponentDoubleRing:
                    multiplier = 2;
                    break;
                case BoardComponent.ComponentTripleRing:
                    multiplier = 3;
                    break;
                case BoardComponent.ComponentBull:
                    multiplier = 1;
                    break;
                case BoardComponent.ComponentDoubleBull:
                    multiplier = 2;
                    break;
            }

            // Both counts are read before this dart's marks are added, so num2 records whether the
            // opponent had already closed the number.
            int num = curScore[dartRing];
            int num2 = oppScore[dartRing];

            // Already closed by this player: the dart scores its full dartScore and its marks
            // count in the stats only while the opponent still has the number open.
            if(num == 3)
            {
                if(oppScore[dartRing] != 3)
                {
                    curGameScore += dartScore;
                    ((CricketStats)_playerTotalStats[_currentPlayerIndex]).MarksHit += multiplier;
                    ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksHit += multiplier;
                    ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound += multiplier;
                }
            }
            else
            {
                // Not yet closed: the marks are added first, and any excess over three becomes
                // points below.
                curScore[dartRing] += multiplier;
                ((CricketStats)_playerTotalStats[_currentPlayerIndex]).MarksHit += multiplier;
                ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksHit += multiplier;
                ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound += multiplier;
                if (curScore[dartRing] >= 3)
                {
                    int extraMarks = 0;

                    // Worked case: 2 marks on 20 plus a triple gives 5; the loop trims it to 3
                    // with extraMarks 2 and takes 2 back off the stats. If the opponent has 20
                    // open, 40 points are added and the 2 marks restored, so MarksHit gains 3 in
                    // all; if the opponent has closed 20, there are no points and MarksHit gains
                    // 1.
                    while (curScore[dartRing] > 3)
                    {
                        curScore[dartRing] -= 1;
                        ((CricketStats)_playerTotalStats[_currentPlayerIndex]).MarksHit -= 1;
                        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksHit -= 1;
                        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound -= 1;
                        extraMarks += 1;
                    }

                    if (extraMarks > 0 && num2 < 3)
                    {
                        // Points use the target number, not dartScore, so only the spare marks
                        // score; closing bull with 2 spare marks adds 50.
                        curGameScore += (dartRing * extraMarks);
                        ((CricketStats)_playerTotalStats[_currentPlayerIndex]).MarksHit += extraMarks;
                        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksHit += extraMarks;
                        ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound += extraMarks;
                    }
                }
            }

            // The opponent's score is written back unchanged; only the thrower's can change.
            _playerScores[_currentPlayerIndex] = curGameScore;
            _playerScores[_currentPlayerIndex == 0 ? 1 : 0] = oppGameScore;

            _uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);
            ((GameUIManagerCricket)_uiManager).SetCricketMarks(_currentPlayerIndex, dartRing, curScore[dartRing]);

            dart.SetDartScore(dartScore);
        }

        // didDartZero marks the third dart and only keeps the round bonus from being credited
        // twice when that dart also wins.
        bool winnerNow = false;
        bool didDartZero = false;
        // A win needs every target at exactly three marks and a score at least equal to the
        // opponent's; closing everything while behind lets play go on.
        if(AllCricketNumbersClosed(curScore) && curGameScore >= oppGameScore)
        {
            winnerNow = true;
        }

        // dartNum is zero-based, so 2 is the third dart, which ends the turn.
        if(dartNum == 2)
        {
            didDartZero = true;

            if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound == 9)
            {
                ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num9Marks += 1;
                ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num9Marks += 1;
            }
            else if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound >= 5)
            {
                ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num5MarksPlus += 1;
                ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num5MarksPlus += 1;
            }

            ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound = 0;

            	// A winning third dart skips TurnOver; the win branch below sends the social data
            	// and ends the round instead.
            	if(!winnerNow)
		        {
		            ScoresForSocial(curScore, oppScore);
		
		            GameModeManager.Instance.TurnOver();
		        }
        }

        if (winnerNow)
        {
            // A win before the third dart still earns the round bonus, because the end-of-turn
            // branch above did not run.
            if(!didDartZero)
            {
                if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound == 9)
                {
                    ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num9Marks += 1;
                    ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num9Marks += 1;
                }
                else if(((CricketStats)_playerCurrentStats[_currentPlayerIndex]).MarksThisRound >= 5)
                {
                    ((CricketStats)_playerTotalStats[_currentPlayerIndex]).Num5MarksPlus += 1;
                    ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).Num5MarksPlus += 1;
                }
            }

            // Winning with exactly 8 match darts, as reported by the player object, counts as a
            // perfect game.
            if(_players[_currentPlayerIndex].MatchDartsThrown == 8)
            {
                ((CricketStats)_playerTotalStats[_currentPlayerIndex]).PerfectGames += 1;
                ((CricketStats)_playerCurrentStats[_currentPlayerIndex]).PerfectGames += 1;
            }

            ScoresForSocial(curScore, oppScore);

            RoundOver();
            _uiManager.HideGameHud();
        }
    }

    public override int RequiredPlayers()
    {
		return 2;
    }

	public override void NextTurn()
	{
		base.NextTurn();

		// After the base turn switch, turn panels are hidden and the HUD is shown for the next
		// thrower.
		_uiManager.HideTurnPanels();
		_uiManager.ShowGameHud();
	}

	public override void IntroComplete()
	{
		base.IntroComplete();
		// Both scores are shown again here, including any the turn-based Create* methods restored
		// after Setup's reset had displayed zeros.
		_uiManager.SetScore(0, _playerScores[0].ToString());
		_uiManager.SetScore(1, _playerScores[1].ToString());
		_uiManager.ShowGameHud();
	}

	/// <summary>
	/// Picks the AI's target from the current player's board, aiming at the triple ring by default.
	/// </summary>
	public override void GetAIShot(AIPlayer player, ref int aimNumber, ref BoardComponent aimComponent)
	{
		aimComponent = BoardComponent.ComponentTripleRing;

        Dictionary<int, int> curScore = _playerScoreboard[_currentPlayerIndex];
        Dictionary<int, int> oppScore = _currentPlayerIndex == 0 ? _playerScoreboard[1] : _playerScoreboard[0];

        int curGameScore = _playerScores[_currentPlayerIndex];
        int oppGameScore = _currentPlayerIndex == 0 ? _playerScores[1] : _playerScores[0];

		// Keys are scanned in the dictionary's enumeration order. Both open: aim there and stop.
		// Only the opponent closed: aim and stop only if not behind, since those marks can't
		// score. Only this player closed: aim there when behind, to score, but keep scanning so a
		// later match can replace it. If nothing matches, aimNumber keeps the caller's value.
		foreach (int num in curScore.Keys) 
        {
            int v1 = curScore [num];
            int v2 = oppScore [num];

            if (v2 == 3 && v1 == 3) continue;

            if (v2 < 3 && v1 < 3) 
			{
				aimNumber = num;
				break;
			} 
			else if (v2 == 3 && v1 < 3) 
			{
                if (curGameScore >= oppGameScore)
				{
					aimNumber = num;
					break;
				}
			} 
			else if (v2 < 3 && v1 == 3) 
			{
                if (curGameScore < oppGameScore) 
				{
					aimNumber = num;
				}
			}		
		}
		

		// Bull has no triple ring, so a bull target switches the component to DoubleBull before
		// aimNumber is rewritten.
		if (aimNumber == 25) 
		{
			aimComponent = BoardComponent.ComponentDoubleBull;
			aimNumber = 20;
		}
	}

    /// <summary>
    /// Fresh board with zero marks on 20 down to 15 and on 25, the seven keys DartHit and GetAIShot
    /// index.
    /// </summary>
    private Dictionary<int,int> EmptyCricketBoard()
    {
		return new Dictionary<int, int>()
		{
			{ 20, 0 },
			{ 19, 0 },
			{ 18, 0 },
			{ 17, 0 },
			{ 16, 0 },
			{ 15, 0 },
			{ 25, 0 }
		};
	}

    /// <summary>
    /// True only when every entry is exactly 3; an empty dictionary also returns true.
    /// </summary>
    public bool AllCricketNumbersClosed(Dictionary<int, int> score)
    {
        bool allClosed = true;
        foreach(KeyValuePair<int, int> kvp in score)
        {
            if(kvp.Value != 3)
            {
                allClosed = false;
                break;
            }
        }

        return allClosed;
    }

    /// <summary>
    /// Only for a turn-based opponent: submits player one's score, all players' current stats as
    /// one JSON list (the shape the turn-based Create* methods deserialize from match_stats), and
    /// both boards, with the first argument as player_one_board and the second as player_two_board.
    /// </summary>
    private void ScoresForSocial(Dictionary<int, int> curPlayer, Dictionary<int, int> oppPlayer)
    {
        if(GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased)
        {
            SocialTurnManager.Instance.AddScore(_playerScores[0]);

            SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
            
            List<CricketScoreData> oneCricket = new List<CricketScoreData>();
            List<CricketScoreData> twoCricket = new List<CricketScoreData>();
    
            foreach(KeyValuePair<int, int> kvp in curPlayer)
            {
                oneCricket.Add(new CricketScoreData{number = kvp.Key, marks = kvp.Value});
            }

            PlayerCricketScore scores = new PlayerCricketScore();
            scores.player_one_board = oneCricket;

            foreach(KeyValuePair<int, int> kvp in oppPlayer)
            {
                twoCricket.Add(new CricketScoreData{number = kvp.Key, marks = kvp.Value});
            }

            scores.player_two_board = twoCricket;

            SocialTurnManager.Instance.AddCricketBoard(scores);
        }
    }
}
