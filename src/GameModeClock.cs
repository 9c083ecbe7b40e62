/*
 * Runs an "around the clock" darts mode for two players, where each player must hit the numbers 1
 * to 20 in order, then a bull, then a double bull to win. Setup fills the per-player score and
 * stats lists and creates the board and segment highlight, and the Create/Add methods then
 * overwrite slot 0 (the user) and slot 1 (the opponent) with players, starting scores and stats.
 * DartHit scores each dart, advances the thrower's target, updates stats and UI, and ends the turn
 * or the round. NextTurn and IntroComplete redraw the target guide from the current target.
 * TearDown empties the lists, so Setup must run again before any player slot is written.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class GameModeClock : GameModeBase
{
	public GameModeClock ()
	{
	}

	public override void Setup (int starterPlayer)
	{
		// The base setup runs first, and the code below then reads _currentPlayerIndex and
		// _gameUI.
		base.Setup (starterPlayer);
		//
		// Setup all the players
		for (int player = 0; player < RequiredPlayers (); player++) {
			_playerScores.Add (1);
			_playerTotalStats.Add (new ClockStats());
			_playerCurrentStats.Add (new ClockStats());
		}


		_uiManager = _gameUI.GetComponent<GameUIManagerAtC>();
		_uiManager.SetActivePlayer (_currentPlayerIndex);
		_uiManager.SetupUI ();

		_board = GameObject.Instantiate (GameModeManager.Instance.ClockBoardPrefab);
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (_board);
		GameObject go = GameObject.Instantiate(GameModeManager.Instance.SegmentHighlightPrefab);
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (go);
		_segment = go.GetComponent<SegHighlight> ();

		// Re-sets every score to 1 and pushes it to the UI, which needs _uiManager from the step
		// above.
		ResetPlayerScores ();
	}

	public override void TearDown ()
	{
		base.TearDown ();
		// Clearing the lists keeps a later Setup from appending on top of old entries.
		_playerScores.Clear ();
		_playerCurrentStats.Clear ();
		_playerTotalStats.Clear ();
	}

	public override void ResetPlayerScores ()
	{
		for (int player = 0; player < _playerScores.Count; player++) {
			_playerScores [player] = 1;
			_uiManager.SetScore (player, _playerScores[player]);
		}
	}

	public override void CreateLocalPlayer ()
	{
		Object resource = Resources.Load ("Player/UserPlayer");
		UserPlayer player1 = ((GameObject)Instantiate (resource)).GetComponent<UserPlayer> ();
		// Slot 0's total stats become the profile's TotalClockStats object, and DartHit increments
		// DartsThrown, DartsOnTarget and PerfectGames on that object.
		_playerScores[0] = 1;
		_players[0] = player1;
		_playerTotalStats [0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats;
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (player1.gameObject);
	}

	public override void CreateTurnbasedPlayer ()
	{
		Object resource = Resources.Load ("Player/UserPlayer");
		UserPlayer player1 = ((GameObject)Instantiate (resource)).GetComponent<UserPlayer> ();
		player1.SocialPlayer = true;
		// A resumed turn-based match starts player one from the stored score, not from 1.
		_playerScores[0] = GameModeManager.Instance.CurrentTurnDetails.player_one_score;
		_players[0] = player1;
		_playerTotalStats [0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats;
		if (!string.IsNullOrEmpty (GameModeManager.Instance.CurrentTurnDetails.match_stats)) {
			// match_stats holds a JSON list of ClockStats in player order, and element 0 belongs
			// to this player. A null element keeps the fresh stats made in Setup.
			var playerStats = JsonConvert.DeserializeObject<List<ClockStats>> (GameModeManager.Instance.CurrentTurnDetails.match_stats);
			if (playerStats [0] != null) {
				_playerCurrentStats [0] = playerStats [0];
			}
		}
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (player1.gameObject);
	}

	public override void CreateLivePlayer ()
	{
		// Without a Photon connection no player is created and slot 0 keeps its Setup defaults.
		if( !PhotonNetwork.connected ) {
			return;
		}
		// The user's DartJson is passed as instantiation data for the networked player object.
		GameObject remotePlayer = PhotonNetwork.Instantiate("Player/RemotePlayer", Vector3.zero, Quaternion.identity, 0, new object[]{ SingletonMonoBehaviour<UserProfile>.Instance.DartJson }) as GameObject;
		RemotePlayer player2 = remotePlayer.GetComponent<RemotePlayer>();
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (player2.gameObject);
		_players[0] = player2;
		// A live player starts at 0, unlike the other create paths, which start at 1.
		_playerScores[0] = 0;
		_playerTotalStats [0] = SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats;
	}

	public override void AddLivePlayer (RemotePlayer player)
	{
		if( !PhotonNetwork.connected ) {
			return;
		}
		// The score for slot 1 is not set here, so it keeps the value from Setup or
		// ResetPlayerScores.
		_players[1] = player;
		_playerTotalStats [1] = GameModeManager.Instance.SelectedOpponent.TotalClockStats;
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject( player.gameObject );
	}

	public override void CreateAIOpponent ()
	{
		Object resource = Resources.Load ("Player/AIPlayer");
		AIPlayer player2 = ((GameObject)Instantiate (resource)).GetComponent<AIPlayer> ();
		_playerScores[1] = 1;
		_players[1] = player2;
		_playerTotalStats [1] = GameModeManager.Instance.SelectedOpponent.TotalClockStats;
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject( player2.gameObject );
	}

	public override void CreateTurnbasedOpponent ()
	{
		Object resource = Resources.Load ("Player/TurnbasedPlayer");
		TurnbasedPlayer player2 = ((GameObject)Instantiate (resource)).GetComponent<TurnbasedPlayer> ();
		player2.Turns = GameModeManager.Instance.CurrentTurnDetails.turn_data;
		// With no turn data the opponent starts at target 1. Otherwise it resumes from
		// prethrow_score.
		_playerScores[1] = GameModeManager.Instance.CurrentTurnDetails.turn_data == null ? 1 : GameModeManager.Instance.CurrentTurnDetails.prethrow_score;
		_players[1] = player2;
		_playerTotalStats [1] = GameModeManager.Instance.SelectedOpponent.TotalClockStats;
		if (!string.IsNullOrEmpty (GameModeManager.Instance.CurrentTurnDetails.match_stats)) {
			var playerStats = JsonConvert.DeserializeObject<List<ClockStats>> (GameModeManager.Instance.CurrentTurnDetails.match_stats);
			// Element 1 of the stored match stats belongs to the opponent.
			if (playerStats [1] != null) {
				_playerCurrentStats [1] = playerStats [1];
			}
		}
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject( player2.gameObject );
	}

	public override void CreateLocalOpponent ()
	{
		Object resource = Resources.Load ("Player/UserPlayer");
		UserPlayer player2 = ((GameObject)Instantiate (resource)).GetComponent<UserPlayer> ();
		_playerScores[1] = 1;
		_players[1] = player2;
		_playerTotalStats[1] = SingletonMonoBehaviour<UserProfile>.Instance.TotalClockStats;
		SingletonMonoBehaviour<GameManager>.Instance.AddDynamicObject (player2.gameObject);
	}

	public override GameMode GetGameModeType ()
	{
		return GameMode.GameModeClock;
	}

	public override string ToString ()
	{
		return "AtC";
	}

	public override bool PlayCinematics ()
	{
		return true;
	}

	public override void TimeUp ()
	{
		// Saves current-match stats, ends the turn and shows the turn panel for the player whose
		// time ran out. Unlike ScoresForSocial, it does not check the opponent type and does not
		// add a score.
		SocialTurnManager.Instance.AddMatchStats (JsonConvert.SerializeObject( _playerCurrentStats ));
		GameModeManager.Instance.TurnOver (false);
		_segment.clearHighlight ();
		string playerName = _currentPlayerIndex == 0 ? SingletonMonoBehaviour<UserProfile>.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
		_uiManager.ShowTurnPanel (_currentPlayerIndex, I2.Loc.ScriptLocalization.Get( "ClockGame/UserTurnPanel" ).Replace( "{0}", playerName ), _playerScores [_currentPlayerIndex]);
		_uiManager.HideGameHud ();
		_uiManager.SetScore (_currentPlayerIndex, _playerScores [_currentPlayerIndex]);		
	}

	public override void DartHit (int dartNum, Vector2 pos)
	{
		base.DartHit (dartNum, pos);
		
		int score = GetScoreForClock (pos);
		int dartRing = GetDartRing (pos);
		BoardComponent boardComponent = GetDartComponent (pos);
		
		// dartNum indexes the thrower's Darts list, and this code treats 2 as the last dart of a
		// turn.
		Dart lastDart = _players [_currentPlayerIndex].Darts () [dartNum];
		lastDart.Score = score;
		lastDart.Number = dartRing;
		lastDart.BoardComponent = boardComponent;
		lastDart.SetDartScore (score);
		
		//
		// Increment Dart Stats
		((ClockStats)_playerCurrentStats[_currentPlayerIndex]).DartsThrown++;
		((ClockStats)_playerTotalStats[_currentPlayerIndex]).DartsThrown++;
		
		// For rings 1 to 9 the panel shows the points, for example 10 for a double 5. For rings 10
		// and up it shows the ring number, so a double 15 shows 15 even though its score is 30.
		int lastDartScore = dartRing <= 9 ? score : dartRing;
		_uiManager.UpdateScorePanel (_currentPlayerIndex, dartNum, lastDartScore);

		bool specialWin = false;
		// A score of 1 to 20 means the current target is that number. 21 means a bull is needed,
		// and 22 means a double bull is needed.
		if (_playerScores [_currentPlayerIndex] <= 20) {
			if (_playerScores [_currentPlayerIndex] == dartRing) {

				//
				// Perform advance
				BoardComponent component = GetDartComponent (pos);
				// A double on a low target skips ahead: target 4 hit in the double ring gives
				// 4*2+1 = 9, and target 9 gives 19. A double on 10 to 20, a triple or a plain
				// wedge only adds one, for example 10 becomes 11. A bull never advances a numbered
				// target because of the component check.
				int multiplier = (component == BoardComponent.ComponentDoubleRing && dartRing <= 9) ? 2 : 1; 
				if (component == BoardComponent.ComponentWedge ||
				    component == BoardComponent.ComponentDoubleRing ||
				    component == BoardComponent.ComponentTripleRing) {
					_playerScores[_currentPlayerIndex] = multiplier == 1 ? _playerScores[_currentPlayerIndex]+1 : _playerScores[_currentPlayerIndex] * multiplier + 1;
					((ClockStats)_playerCurrentStats[_currentPlayerIndex]).DartsOnTarget += 1;
					((ClockStats)_playerTotalStats[_currentPlayerIndex]).DartsOnTarget += 1;
				}
			}
		} else if (_playerScores [_currentPlayerIndex] == 21) {
			
			//
			// must hit a bull to continue
			if (GetDartComponent (pos) == BoardComponent.ComponentBull) {
				_playerScores [_currentPlayerIndex]++;
				((ClockStats)_playerCurrentStats[_currentPlayerIndex]).DartsOnTarget += 1;
				((ClockStats)_playerTotalStats[_currentPlayerIndex]).DartsOnTarget += 1;
			}		
		} else if (_playerScores [_currentPlayerIndex] == 22 &&
		           GetDartComponent (pos) == BoardComponent.ComponentDoubleBull) {
			//
			// Player has won
			((ClockStats)_playerCurrentStats[_currentPlayerIndex]).DartsOnTarget ++;
			((ClockStats)_playerTotalStats[_currentPlayerIndex]).DartsOnTarget ++;
			// Hitting the double bull at 22 ends the round for this player instead of moving the
			// score further.
			specialWin = true;
		}
		
		if (specialWin) {
			// A win with MatchDartsThrown equal to 8 is recorded as a perfect game in both stat
			// sets.
			if( _players[_currentPlayerIndex].MatchDartsThrown == 8 ) {
				((ClockStats)_playerCurrentStats[_currentPlayerIndex]).PerfectGames++;
				((ClockStats)_playerTotalStats[_currentPlayerIndex]).PerfectGames++;
			}
			_uiManager.HideGameHud ();
			ScoresForSocial();
			RoundOver ();
			_segment.clearHighlight ();
		} else if (dartNum == 2) {
			ScoresForSocial();
			GameModeManager.Instance.TurnOver (false);
			_segment.clearHighlight ();
			string playerName = _currentPlayerIndex == 0 ? SingletonMonoBehaviour<UserProfile>.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
			_uiManager.ShowTurnPanel (_currentPlayerIndex, I2.Loc.ScriptLocalization.Get( "ClockGame/UserTurnPanel" ).Replace( "{0}", playerName ), _playerScores [_currentPlayerIndex]);
			_uiManager.HideGameHud ();			
		} else if (_showGuides && _currentPlayerIndex == 0) {
			if (_playerScores [_currentPlayerIndex] == 21) {
				_segment.HighlightComponent(BoardComponent.ComponentBull, 20);
			} else if (_playerScores [_currentPlayerIndex] == 22) {
				_segment.HighlightComponent(BoardComponent.ComponentDoubleBull, 20);
			} else {
				_segment.HighlightComponent (BoardComponent.ComponentFull, _playerScores [_currentPlayerIndex]);
			}
		} else {
			_segment.clearHighlight ();
		}
		
		// Runs after every branch, so the score display always matches the score after this dart.
		_uiManager.SetScore (_currentPlayerIndex, _playerScores [_currentPlayerIndex]);
	}
	
	public override int RequiredPlayers ()
	{
		return 2;
	}
	
	public override void NextTurn ()
	{
		base.NextTurn ();
		if (_showGuides && _currentPlayerIndex == 0) {
			if (_playerScores [_currentPlayerIndex] == 21) {
				_segment.HighlightComponent(BoardComponent.ComponentBull, 20);
			} else if (_playerScores [_currentPlayerIndex] == 22) {
				_segment.HighlightComponent(BoardComponent.ComponentDoubleBull, 20);
			} else {
				_segment.HighlightComponent (BoardComponent.ComponentFull, _playerScores [_currentPlayerIndex]);
			}
		} else {
			_segment.clearHighlight ();
		}
		_uiManager.HideTurnPanels ();
		_uiManager.ShowGameHud ();
	}

	public override void IntroComplete ()
	{
		base.IntroComplete();
		_uiManager.SetScore (0, _playerScores[0]);
		_uiManager.SetScore (1, _playerScores[1]);
		if (_showGuides && _currentPlayerIndex == 0) {
			if (_playerScores [_currentPlayerIndex] == 21) {
				_segment.HighlightComponent(BoardComponent.ComponentBull, 20);
			} else if (_playerScores [_currentPlayerIndex] == 22) {
				_segment.HighlightComponent(BoardComponent.ComponentDoubleBull, 20);
			} else {
				_segment.HighlightComponent (BoardComponent.ComponentFull, _playerScores [_currentPlayerIndex]);
			}
		} else {
			_segment.clearHighlight ();
		}
		_uiManager.ShowGameHud ();
	}	
	
	public override void GetAIShot (AIPlayer player, ref int aimNumber, ref BoardComponent aimComponent)
	{
		// The AI always aims at the current target, so its aim follows the same 1 to 22
		// progression as the player's score.
		aimNumber = _playerScores[_currentPlayerIndex];
		
		//
		// To Clock targets and moves
		if (aimNumber <= 20) {
			// For 1, 2, 4 and 9 the AI goes for the triple 75% of the time and the double
			// otherwise. For 3 and 5 to 8 it goes for the triple 30% of the time. Only a double on
			// 1 to 9 skips targets in DartHit, and targets 10 to 20 get the plain wedge.
			switch (aimNumber) {
			case 1:
			case 2:
			case 4:
			case 9:
				aimComponent = Random.value > 0.25f ? BoardComponent.ComponentTripleRing : BoardComponent.ComponentDoubleRing;
				break;
			case 3:
			case 5:
			case 6:
			case 7:
			case 8:
				aimComponent = Random.value > 0.7f ? BoardComponent.ComponentTripleRing : BoardComponent.ComponentDoubleRing;
				break;
			default:
				aimComponent = BoardComponent.ComponentWedge;
				break;
			}
		} else if (aimNumber == 21) {
			aimComponent = BoardComponent.ComponentBull;
		} else if (aimNumber == 22) {
			aimComponent = BoardComponent.ComponentDoubleBull;
		}
	}

	private int GetScoreForClock (Vector2 pos)
	{
		int dartRing = GetDartRing (pos);
		BoardComponent boardComponent = GetDartComponent (pos);
		
		// Points per dart: a double bull is 50 and a bull 25. A double is twice the ring, so a
		// double 7 gives 14. A triple counts as the ring value alone, like a wedge, so a triple 7
		// gives 7. Anything else, such as a miss, scores 0.
		switch (boardComponent) {
		case BoardComponent.ComponentDoubleBull:
			return 50;
		case BoardComponent.ComponentBull:
			return 25;
		case BoardComponent.ComponentDoubleRing:
			return dartRing * 2;
		case BoardComponent.ComponentTripleRing:
		case BoardComponent.ComponentWedge:
			return dartRing;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Adds the scores for social.
	/// </summary>
	void ScoresForSocial ()
	{
		// Only turn-based matches send player 0's score and the serialized current stats to
		// SocialTurnManager. Other opponent types send nothing.
		if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased) {
			SocialTurnManager.Instance.AddScore (_playerScores [0]);
			SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject( _playerCurrentStats ));
		}		
	}
}
