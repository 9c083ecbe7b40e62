/*
 * Runs a two-player X01 darts game: each player starts at StartScore, each turn's darts are taken
 * off that score, and a player wins by reaching exactly zero with a last dart in the double ring
 * or double bull, while a total of 1 or below zero is a bust. DartHit scores each dart against the
 * score stored at the start of the turn, updates per-match and lifetime X01Stats, and on the third
 * dart, a bust or a finish hands control to GameModeManager or RoundOver. GetOutshot is a fixed
 * table of suggested finishing darts, keyed by score and darts left and returned as the nested
 * Outthrow type. GetOutshotForCurrentPlayer matches that table against the darts already thrown;
 * the result drives the board highlight, the HUD and the AI's aim. Setup must run before any
 * Create* method, because those methods write to the score and stats slots 0 and 1 that Setup
 * adds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using I2.Loc;

/// <summary>
/// Slot 0 is the local or signed-in user and slot 1 is the opponent, as the Create* methods assign
/// them. A score in _playerScores is only lowered when a turn is closed, so during a turn it still
/// holds the value the turn started with.
/// </summary>
public class GameModeX01 : GameModeBase
{
	/// <summary>
	/// Instantiated once in Setup; the instance is switched on for a 180 in DartHit and switched
	/// off again in NextTurn.
	/// </summary>
	public GameObject Particle180Prefab;
	/// <summary>
	/// Starting points for every player slot; DartHit compares it with 301 and 501 for the
	/// perfect-game stats, and ToString returns it as the mode's label.
	/// </summary>
	public int StartScore;

	/// <summary>
	/// ParticleSystem on the Particle180Prefab instance; its start color is set to the scoring
	/// player's color each time it is shown.
	/// </summary>
	private ParticleSystem _particle180;
	
	/// <summary>
	/// Ordered list of suggested darts that finish a score. It is built from up to three OutDart
	/// values with misses dropped, so Darts().Count is the number of darts the suggestion really
	/// needs, and an empty instance means no finish is known.
	/// </summary>
	protected class Outthrow
	{
		/// <summary>
		/// One suggested target: a board region plus, for wedges and rings, the segment number it
		/// sits on.
		/// </summary>
		public class OutDart
		{
			/// <summary>
			/// Region to aim at; ComponentMiss marks an unused slot, which the Outthrow constructor
			/// discards.
			/// </summary>
			public BoardComponent BoardComponent;
			/// <summary>
			/// Segment number; GetScore ignores it for both bull regions, which have fixed values.
			/// </summary>
			public int Number;

			/// <summary>
			/// Placeholder used to pad a table row to three slots; being a miss, it never reaches
			/// an Outthrow's list.
			/// </summary>
			public OutDart()
			{
				Number = 0;
				BoardComponent = BoardComponent.ComponentMiss;
			}
			/// <summary>
			/// number defaults to 0 so that bull targets can leave it out.
			/// </summary>
			public OutDart(BoardComponent component, int number = 0)
			{
				BoardComponent = component;
				Number = number;
			}

			/// <summary>
			/// Points this target is worth. Treble 19 gives 19 * 3 = 57, double 16 gives 32, single
			/// bull gives 25 and a miss gives 0. GetOutshotForCurrentPlayer compares this value
			/// with each thrown dart's Score.
			/// </summary>
			public int GetScore()
			{
				switch (BoardComponent)
				{
				case BoardComponent.ComponentDoubleBull:
					return 50;
				case BoardComponent.ComponentBull:
					return 25;
				case BoardComponent.ComponentTripleRing:
					return Number * 3;
				case BoardComponent.ComponentDoubleRing:
					return Number * 2;
				case BoardComponent.ComponentWedge:
					return Number;
				default:
					return 0;
				}
			}

			/// <summary>
			/// Localized label for the HUD. Double bull returns its own string as it is; the wedge,
			/// double and treble labels are templates whose "{0}" is replaced with Number, so the
			/// number appears only where a template contains that marker.
			/// </summary>
			public override string ToString()
			{
				string s = string.Empty;
				// Any region without a branch here, single bull included, leaves s empty, and
				// Replace on an empty string returns an empty string.
				if (BoardComponent == BoardComponent.ComponentDoubleBull) return ScriptLocalization.Get("X01Game/Bull");
				if (BoardComponent == BoardComponent.ComponentWedge) s = ScriptLocalization.Get("X01Game/Single");
				else if (BoardComponent == BoardComponent.ComponentDoubleRing) s = ScriptLocalization.Get("X01Game/Double");
				else if (BoardComponent == BoardComponent.ComponentTripleRing) s = ScriptLocalization.Get("X01Game/Treble");
				return s.Replace ("{0}", Number.ToString ());
			}
		}


		/// <summary>
		/// Darts in throw order; GetOutshotForCurrentPlayer trims thrown darts from the front with
		/// RemoveDartAtIndex(0).
		/// </summary>
		private List<OutDart> darts;

		/// <summary>
		/// Empty suggestion, returned by GetOutshot when no finish is listed; IsValid is false for
		/// it.
		/// </summary>
		public Outthrow()
		{
			darts = new List<OutDart>();
		}

		/// <summary>
		/// Keeps the given order and skips any OutDart whose region is ComponentMiss. A table row
		/// padded with two placeholders therefore becomes a one-dart suggestion.
		/// </summary>
		public Outthrow(OutDart first, OutDart second, OutDart third)
		{
			darts = new List<OutDart>();
			if (first.BoardComponent != BoardComponent.ComponentMiss)
			{
				darts.Add(first);
			}
			if (second.BoardComponent != BoardComponent.ComponentMiss)
			{
				darts.Add(second);
			}
			if (third.BoardComponent != BoardComponent.ComponentMiss)
			{
				darts.Add(third);
			}
		}

		/// <summary>
		/// True while at least one suggested dart remains; callers test this before reading index
		/// 0.
		/// </summary>
		public bool IsValid()
		{
			return darts.Count != 0;
		}

		/// <summary>
		/// Joins the dart labels with no separator; the result is passed to SetGameInfo.
		/// </summary>
		public override string ToString()
		{
			string s = string.Empty;
			foreach (OutDart o in darts)
			{
				s += o.ToString();
			}
			return s;
		}

		/// <summary>
		/// Returns the live list, not a copy, so a caller that changes the list changes this
		/// suggestion.
		/// </summary>
		public List<OutDart> Darts()
		{
			return darts;
		}

		/// <summary>
		/// Past the end this gives an empty string instead of throwing. Callers can therefore fill
		/// all three HUD slots even for one- or two-dart suggestions.
		/// </summary>
		public string DartStringAtIndex(int index)
		{
			if (index >= darts.Count)
			{
				return string.Empty;
			}
			return darts[index].ToString();
		}

		/// <summary>
		/// Later darts shift down by one; an index outside the list throws.
		/// </summary>
		public void RemoveDartAtIndex(int index)
		{
			darts.RemoveAt(index);
		}

		/// <summary>
		/// Unlike DartStringAtIndex, this and DartComponentAtIndex have no bounds check, so an
		/// index past the end throws.
		/// </summary>
		public int DartNumberAtIndex(int index)
		{
			return darts[index].Number;
		}

		public BoardComponent DartComponentAtIndex(int index)
		{
			return darts[index].BoardComponent;
		}
	}

	/// <summary>
	/// Adds one score slot and two X01Stats objects, one for the match and one lifetime, for each
	/// required player. The Create* methods then overwrite slots 0 and 1 by index. It also builds
	/// the board, the segment highlighter and the 180 particles, and registers each with
	/// GameManager as a dynamic object.
	/// </summary>
	public override void Setup (int starterPlayer)
	{
		base.Setup (starterPlayer);

		for (int i=0; i < RequiredPlayers(); i++)
		{
			_playerScores.Add(0);
			_playerTotalStats.Add(new X01Stats());
			_playerCurrentStats.Add(new X01Stats());
		}

		// UI manager taken from the game UI object; NextTurn and DartHit cast it to
		// GameUIManagerX01 for calls only X01 uses.
		_uiManager = _gameUI.GetComponent<GameUIManagerX01>();
		_uiManager.SetActivePlayer(_currentPlayerIndex);
		_uiManager.SetupUI();

		// Board and highlighter prefabs come from GameModeManager; _segment is the component every
		// later highlight call goes through.
		_board = (GameObject)GameObject.Instantiate(GameModeManager.Instance.StandardBoardPrefab);
		GameManager.Instance.AddDynamicObject(_board);
		GameObject s = (GameObject)GameObject.Instantiate(GameModeManager.Instance.SegmentHighlightPrefab);
		GameManager.Instance.AddDynamicObject(s);
		_segment = s.GetComponent<SegHighlight>();

		// Only the ParticleSystem is kept, and its gameObject is what gets registered and toggled.
		GameObject o = (GameObject)GameObject.Instantiate(Particle180Prefab);
		_particle180 = o.GetComponent<ParticleSystem>();
		GameManager.Instance.AddDynamicObject(_particle180.gameObject);

		// Must come after _uiManager is assigned, since ResetPlayerScores pushes every score to
		// the UI.
		ResetPlayerScores();
	}

	/// <summary>
	/// Empties the score and stats lists so that a later Setup's Add calls start again from index
	/// 0; otherwise each Setup would append two more slots after the old ones.
	/// </summary>
	public override void TearDown()
	{
		base.TearDown();
		_playerScores.Clear();
		_playerCurrentStats.Clear();
		_playerTotalStats.Clear();
	}

	/// <summary>
	/// Sets every slot to StartScore and shows it. SetActivePlayer is called for each slot while
	/// writing, then set back to _currentPlayerIndex so the turn owner shown is unchanged.
	/// </summary>
	public override void ResetPlayerScores()
	{
		for (int i=0; i < _playerScores.Count; i++)
		{
			_playerScores[i] = StartScore;
			_uiManager.SetScore(i, _playerScores[i].ToString());
			_uiManager.SetActivePlayer(i);
		}

		if (_uiManager != null)
		{
			_uiManager.SetActivePlayer(_currentPlayerIndex);
		}
	}

	/// <summary>
	/// Slot 0 becomes a local UserPlayer. Its lifetime stats slot holds the profile's TotalX01Stats
	/// object itself, so the increments in DartHit change the profile's totals directly; X01Stats
	/// is a reference type, since DartHit changes its fields through a cast.
	/// </summary>
	public override void CreateLocalPlayer()
	{
		Object player = Resources.Load("Player/UserPlayer");
		UserPlayer newPlayer = ((GameObject)Object.Instantiate(player)).GetComponent<UserPlayer>();
		_playerScores[0] = StartScore;
		_players[0] = newPlayer;
		_playerTotalStats[0]  = UserProfile.Instance.TotalX01Stats;
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
	}

	/// <summary>
	/// Slot 0 for an asynchronous match. The score resumes from player_one_score in the current
	/// turn details, or is StartScore when there are none. Match stats resume from the match_stats
	/// JSON.
	/// </summary>
	public override void CreateTurnbasedPlayer()
	{
		Object player = Resources.Load("Player/UserPlayer");
		UserPlayer newPlayer = ((GameObject)Object.Instantiate(player)).GetComponent<UserPlayer>();
		newPlayer.SocialPlayer = true;
		_playerScores[0] = (GameModeManager.Instance.CurrentTurnDetails == null ? StartScore : GameModeManager.Instance.CurrentTurnDetails.player_one_score);
		_players[0] = newPlayer;
		_playerTotalStats[0] = UserProfile.Instance.TotalX01Stats;
		if (!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.match_stats))
		{
			// This list has the same shape TimeUp and DartHit write with
			// SerializeObject(_playerCurrentStats): entry 0 for slot 0 and entry 1 for slot 1. A
			// null entry leaves the fresh X01Stats from Setup in place.
			List<X01Stats> stats = JsonConvert.DeserializeObject<List<X01Stats>>(GameModeManager.Instance.CurrentTurnDetails.match_stats);
			if (stats[0] != null)
			{
				_playerCurrentStats[0] = stats[0];
			}
		}
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
	}

	/// <summary>
	/// Needs a live Photon connection; without one it returns at once and slot 0 is not filled. The
	/// network object is spawned with the profile's DartJson as instantiation data; its score and
	/// lifetime stats are then set the same way as for a local player.
	/// </summary>
	public override void CreateLivePlayer()
	{
		if (!PhotonNetwork.connected)
		{
			return;
		}
		RemotePlayer newPlayer = PhotonNetwork.Instantiate("Player/RemotePlayer", Vector3.zero, Quaternion.identity, 0, new object[] {UserProfile.Instance.DartJson}).GetComponent<RemotePlayer>();
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
		_players[0] = newPlayer;
		_playerScores[0] = StartScore;
		_playerTotalStats[0] = UserProfile.Instance.TotalX01Stats;
	}

	/// <summary>
	/// Puts an already spawned remote player into slot 1 with StartScore. Its lifetime stats slot
	/// keeps the blank X01Stats from Setup, and nothing happens while disconnected.
	/// </summary>
	public override void AddLivePlayer(RemotePlayer player)
	{
		if (!PhotonNetwork.connected)
		{
			return;
		}
		_players[1] = player;
		_playerScores[1] = StartScore;
		GameManager.Instance.AddDynamicObject(player.gameObject);
	}

	/// <summary>
	/// AI in slot 1, with lifetime stats taken from the selected opponent. GetAIShot reads
	/// _playerScores[1], which is therefore the AI's own score.
	/// </summary>
	public override void CreateAIOpponent()
	{
		Object player = Resources.Load("Player/AIPlayer");
		AIPlayer newPlayer = ((GameObject)Object.Instantiate(player)).GetComponent<AIPlayer>();
		_playerScores[1] = StartScore;
		_players[1] = newPlayer;
		_playerTotalStats[1] = GameModeManager.Instance.SelectedOpponent.TotalX01Stats;
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
	}
	
	/// <summary>
	/// Slot 1 replays the opponent's recorded turns: Turns receives turn_data, and the score is
	/// prethrow_score when turn_data exists, otherwise StartScore. Match stats come from entry 1 of
	/// match_stats, mirroring CreateTurnbasedPlayer.
	/// </summary>
	public override void CreateTurnbasedOpponent()
	{
		Object player = Resources.Load("Player/TurnbasedPlayer");
		TurnbasedPlayer newPlayer = ((GameObject)Object.Instantiate(player)).GetComponent<TurnbasedPlayer>();
		newPlayer.Turns = GameModeManager.Instance.CurrentTurnDetails.turn_data;
		_playerScores[1] = (GameModeManager.Instance.CurrentTurnDetails.turn_data == null ? StartScore : GameModeManager.Instance.CurrentTurnDetails.prethrow_score);
		_players[1] = newPlayer;
		_playerTotalStats[1] = GameModeManager.Instance.SelectedOpponent.TotalX01Stats;
		if (!string.IsNullOrEmpty(GameModeManager.Instance.CurrentTurnDetails.match_stats))
		{
			List<X01Stats> stats = JsonConvert.DeserializeObject<List<X01Stats>>(GameModeManager.Instance.CurrentTurnDetails.match_stats);
			if (stats[1] != null)
			{
				_playerCurrentStats[1] = stats[1];
			}
		}
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
	}

	/// <summary>
	/// Second user on the same device in slot 1. It gets the profile's TotalX01Stats, the same
	/// source CreateLocalPlayer uses for slot 0.
	/// </summary>
	public override void CreateLocalOpponent()
	{
		Object player = Resources.Load("Player/UserPlayer");
		UserPlayer newPlayer = ((GameObject)Object.Instantiate(player)).GetComponent<UserPlayer>();
		_playerScores[1] = StartScore;
		_players[1] = newPlayer;
		_playerTotalStats[1] = UserProfile.Instance.TotalX01Stats;
		GameManager.Instance.AddDynamicObject(newPlayer.gameObject);
	}

	public override GameMode GetGameModeType()
	{
		return GameMode.GameModeX01;
	}

	/// <summary>
	/// The mode's label is just the start score, for example "501".
	/// </summary>
	public override string ToString()
	{
		return StartScore.ToString();
	}

	public override bool PlayCinematics()
	{
		return true;
	}

	/// <summary>
	/// Ends the current turn when time runs out: the darts thrown so far are summed and taken off
	/// the stored score. Unlike DartHit, no bust or double-finish test is applied here.
	/// </summary>
	public override void TimeUp()
	{
		int score = 0;
		// Two passes over the same darts: the first builds the total for the panel and the audio,
		// the second lowers the stored score.
		for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
		{
			score += _players[_currentPlayerIndex].Darts()[i].Score;
		}
		for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
		{
			_playerScores[_currentPlayerIndex] -= _players[_currentPlayerIndex].Darts()[i].Score;
		}

		// Slot 0 is labelled with the profile's name and slot 1 with the selected opponent's name.
		string username = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
		_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanel").Replace("{0}",username), score);
		_uiManager.SetGameInfo(string.Empty);
		_uiManager.HideGameHud();
		_segment.clearHighlight();

		// Reports slot 0's score and the whole match-stats list as JSON before passing the turn
		// on; TurnOver(false) means no 180 flag.
		SocialTurnManager.Instance.AddScore(_playerScores[0]);
		SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
		GameModeManager.Instance.TurnOver(false);
		// The clip is chosen by the turn total as text, so a turn worth 60 plays the clip named
		// "60".
		AudioController.Play(score.ToString());
		_uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);
	}

	/// <summary>
	/// Handles dart dartNum, 0, 1 or 2 within the turn. The dart's score, segment and region come
	/// from its board position through base-class helpers and are written onto the player's Dart.
	/// Everything below uses currentPlayerScore, the score at the start of the turn, and scoreLeft,
	/// that score minus every dart thrown so far this turn.
	/// </summary>
	public override void DartHit(int dartNum, Vector2 pos)
	{
		base.DartHit(dartNum, pos);

		int dartScore = GetScore(pos);
		int dartNumber = GetDartRing(pos);
		BoardComponent dartComponent = GetDartComponent(pos);

		// The dart is filled in before the turn total is summed, so this dart's Score is current
		// when the loop below reads it.
		Dart d = _players[_currentPlayerIndex].Darts()[dartNum];
		d.Score = dartScore;
		d.Number = dartNumber;
		d.BoardComponent = dartComponent;
		d.SetDartScore(dartScore);

		int currentPlayerScore = _playerScores[_currentPlayerIndex];
		// Looked up from the turn-start score with three darts, so a valid result means a finish
		// was on when the turn began, whatever has been thrown since. It is used only for the
		// checkout stats below.
		Outthrow outshot = GetOutshot(currentPlayerScore, 3);
		int scoreLeft = currentPlayerScore;
		int turnScore = 0;
		// Example: start 100 with darts of 60 and 20 gives turnScore 80 and scoreLeft 20.
		for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
		{
			turnScore += _players[_currentPlayerIndex].Darts()[i].Score;
		}
		scoreLeft -= turnScore;

		((X01Stats)_playerCurrentStats[_currentPlayerIndex]).DartScore += dartScore;
		((X01Stats)_playerCurrentStats[_currentPlayerIndex]).DartsThrown++;
		((X01Stats)_playerTotalStats[_currentPlayerIndex]).DartScore += dartScore;
		((X01Stats)_playerTotalStats[_currentPlayerIndex]).DartsThrown++;

		// Every dart, busting ones included, has already been added to both match and lifetime
		// DartScore and DartsThrown before the outcome is decided.
		_uiManager.UpdateScorePanel (_currentPlayerIndex, dartNum, dartScore);

		// Checkout stats count only for turns that began on a listed finish. Reaching zero counts
		// a hit and a chance together, before the double-region test further down. Otherwise a
		// chance is counted when the third dart lands or when the total drops to 1 or below.
		if (outshot.IsValid())
		{
			if (scoreLeft == 0)
			{
				((X01Stats)_playerCurrentStats[_currentPlayerIndex]).CheckoutsHit++;
				((X01Stats)_playerTotalStats[_currentPlayerIndex]).CheckoutsHit++;
				((X01Stats)_playerCurrentStats[_currentPlayerIndex]).CheckoutsAvailable++;
				((X01Stats)_playerTotalStats[_currentPlayerIndex]).CheckoutsAvailable++;
			}
			else if (dartNum == 2 || scoreLeft <= 1)
			{
				((X01Stats)_playerCurrentStats[_currentPlayerIndex]).CheckoutsAvailable++;
				((X01Stats)_playerTotalStats[_currentPlayerIndex]).CheckoutsAvailable++;
			}
		}

		bool oneEighty = false;

		// A total of 1 or below zero is a bust, as no double scores 1; a total of 2 or more lets
		// play go on, and exactly 0 is tested for a double finish. Example: with 40 left, darts of
		// 20 and then double 15 (30) give scoreLeft -10, which takes the last else, and the stored
		// 40 is left as it was.
		if (scoreLeft > 1 || scoreLeft == 0)
		{
			// Turn milestones are judged only after the third dart: exactly 180 is flagged for the
			// celebration below, 140 to 179 counts Num140s and 100 to 139 counts Num100s.
			if (dartNum == 2)
			{
				if (turnScore == 180) 
				{
					oneEighty = true;
				}
				else if (turnScore >= 140) 
				{
					((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Num140s++;
					((X01Stats)_playerTotalStats[_currentPlayerIndex]).Num140s++;
				}
				else if (turnScore >= 100)
				{
					((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Num100s++;
					((X01Stats)_playerTotalStats[_currentPlayerIndex]).Num100s++;
				}
			}
			// Normal progress: after the third dart the turn's darts are taken off the stored
			// score and the turn is closed; after the first or second dart only the finish guide
			// is refreshed for the darts that remain.
			if (scoreLeft > 0)
			{
				if (dartNum == 2)
				{
					// The only place DartHit lowers _playerScores; busts and finishes leave it at
					// the turn-start value.
					for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
					{
						_playerScores[_currentPlayerIndex] -= _players[_currentPlayerIndex].Darts()[i].Score;
					}
					string u = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
					_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanel").Replace("{0}",u), turnScore);
					_uiManager.SetGameInfo(string.Empty);
					_uiManager.HideGameHud();
					_segment.clearHighlight();
					// A 180 is counted in Num180s only here, when the turn also leaves a positive
					// score; the banner shows and the particles take the thrower's color.
					if (oneEighty)
					{
						((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Num180s++;
						((X01Stats)_playerTotalStats[_currentPlayerIndex]).Num180s++;
						((GameUIManagerX01)_uiManager).OneEightyShow();
						_particle180.gameObject.SetActive(true);
						_particle180.startColor = (_currentPlayerIndex == 0 ? Player1Color : Player2Color);
					}
					// Slot 0's score and the serialized match stats go to SocialTurnManager before
					// TurnOver, which receives the 180 flag.
					SocialTurnManager.Instance.AddScore(_playerScores[0]);
					SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
					GameModeManager.Instance.TurnOver(oneEighty);
					// Clip named by the turn total, as in TimeUp.
					AudioController.Play(turnScore.ToString());
				}
				else
				{
					// The return value is not used here; the call is made for the highlight and
					// HUD outshot it sets.
					GetOutshotForCurrentPlayer();
				}
			}
			else if (scoreLeft == 0)
			{
				// A finish counts only when the last dart lands in the double ring or the double
				// bull. HighestCheckout keeps the larger of its current value and the turn-start
				// score, so finishing from 121 records 121 and scores from 100 up also add to
				// Checkouts100Plus.
				if (dartComponent == BoardComponent.ComponentDoubleBull || dartComponent == BoardComponent.ComponentDoubleRing)
				{
					((X01Stats)_playerCurrentStats[_currentPlayerIndex]).HighestCheckout = currentPlayerScore > ((X01Stats)_playerCurrentStats[_currentPlayerIndex]).HighestCheckout ? currentPlayerScore : ((X01Stats)_playerCurrentStats[_currentPlayerIndex]).HighestCheckout;
					((X01Stats)_playerTotalStats[_currentPlayerIndex]).HighestCheckout = currentPlayerScore > ((X01Stats)_playerTotalStats[_currentPlayerIndex]).HighestCheckout ? currentPlayerScore : ((X01Stats)_playerTotalStats[_currentPlayerIndex]).HighestCheckout;
					if (currentPlayerScore >= 100) 
					{
						((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Checkouts100Plus++;
						((X01Stats)_playerTotalStats[_currentPlayerIndex]).Checkouts100Plus++;
					}
					// Perfect games are judged from the player's MatchDartsThrown: 301 finished in
					// six darts or 501 in nine. Any other start score never counts.
					if (StartScore == 301 && _players[_currentPlayerIndex].MatchDartsThrown == 6)
					{
						((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Num301PerfectGames++;
						((X01Stats)_playerTotalStats[_currentPlayerIndex]).Num301PerfectGames++;
					}
					else if (StartScore == 501 && _players[_currentPlayerIndex].MatchDartsThrown == 9)
					{
						((X01Stats)_playerCurrentStats[_currentPlayerIndex]).Num501PerfectGames++;
						((X01Stats)_playerTotalStats[_currentPlayerIndex]).Num501PerfectGames++;
					}
					// The match ends through RoundOver instead of TurnOver, and the early return
					// skips the score refresh at the end of the method.
					_uiManager.SetGameInfo(string.Empty);
					SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
					RoundOver();
					_uiManager.HideGameHud();
					_segment.clearHighlight();
					_uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex].ToString());
					return;
				}
				else
				{
					// Zero reached with a non-double is handled as a bust and the turn-start score
					// is kept; unlike the other bust branch, no "noscore" clip plays here.
					_uiManager.SetGameInfo(string.Empty);
					string u = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
					_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanelBust").Replace("{0}",u), turnScore);
					_uiManager.HideGameHud();
					_segment.clearHighlight();
					SocialTurnManager.Instance.AddScore(_playerScores[0]);
					SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
					GameModeManager.Instance.TurnOver(oneEighty);
				}
			}
			else
			{
				_uiManager.SetGameInfo(string.Empty);
				string u = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
				_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanelBust").Replace("{0}",u), turnScore);
				_uiManager.HideGameHud();
				_segment.clearHighlight();
				SocialTurnManager.Instance.AddScore(_playerScores[0]);
				SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
				GameModeManager.Instance.TurnOver(oneEighty);
				AudioController.Play("noscore");
			}
		}
		else
		{
			// Bust at 1 or below: the HUD is hidden and the turn passed on first, then the bust
			// panel shows the turn total and "noscore" plays. The stored score keeps its
			// turn-start value.
			_uiManager.SetGameInfo(string.Empty);
			_uiManager.HideGameHud();
			SocialTurnManager.Instance.AddScore(_playerScores[0]);
			SocialTurnManager.Instance.AddMatchStats(JsonConvert.SerializeObject(_playerCurrentStats));
			GameModeManager.Instance.TurnOver(oneEighty);
			_segment.clearHighlight();

			string u = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
			_uiManager.ShowTurnPanel(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanelBust").Replace("{0}",u), turnScore);
			AudioController.Play("noscore");
		}
		// Refreshes the display from the stored score, which after a bust is still the turn-start
		// value.
		_uiManager.SetScore(_currentPlayerIndex, _playerScores[_currentPlayerIndex]);
	}

	/// <summary>
	/// Fixed at two: Setup creates two slots, and the Create* methods fill indices 0 and 1.
	/// </summary>
	public override int RequiredPlayers()
	{
		return 2;
	}

	/// <summary>
	/// Prepares the turn of the new current player: hides the 180 effect and the turn panels, then
	/// asks for a finish. If one is on, its first target is highlighted and the required score and
	/// up to three suggested darts are shown; if not, only the normal HUD appears.
	/// </summary>
	public override void NextTurn()
	{
		base.NextTurn();
		_particle180.gameObject.SetActive(false);
		_uiManager.HideTurnPanels();
		Outthrow outshot = GetOutshotForCurrentPlayer();

		if (outshot.IsValid())
		{
			if (_currentPlayerIndex == 0)
			{
				// Everyplay recording starts only for slot 0's turns, and only when a finish is
				// available.
				Everyplay.StartRecording();
			}

			// Guides appear only when they are enabled and the thrower is at this device: slot 0,
			// or either player in a local match. Other opponents get a cleared highlight.
			if (_showGuides && (GameModeManager.Instance.SelectedOpponentType == OpponentType.Local || _currentPlayerIndex == 0))
			{
				_segment.HighlightComponent(outshot.DartComponentAtIndex(0), outshot.DartNumberAtIndex(0));
			}
			else
			{
				_segment.clearHighlight();
			}
			// The required-score line uses the stored score, which at the start of a turn is the
			// full amount to finish.
			string u = _currentPlayerIndex == 0 ? UserProfile.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;
			(_uiManager as GameUIManagerX01).ShowRequiredScore(_currentPlayerIndex, ScriptLocalization.Get("X01Game/UserTurnPanelRequires").Replace("{0}",u), _playerScores[_currentPlayerIndex]);
			(_uiManager as GameUIManagerX01).SetOutshot(outshot.DartStringAtIndex(0),outshot.DartStringAtIndex(1),outshot.DartStringAtIndex(2));
		}
		else
		{
			_uiManager.ShowGameHud();
		}
	}

	/// <summary>
	/// After the intro, writes each slot's score to the UI; ShowGameHud is inside the loop, so it
	/// runs once per player.
	/// </summary>
	public override void IntroComplete()
	{
		base.IntroComplete();

		for (int i=0; i < _playerScores.Count; i++)
		{
			_uiManager.SetScore(i, _playerScores[i].ToString());
			_uiManager.ShowGameHud();
		}
	}

	/// <summary>
	/// Picks the AI's next target through the ref parameters. A known finish comes first: aim at
	/// its first remaining dart. On 180 or 181 it aims treble 20 twice and then single 20; from 180
	/// that is 180 - 60 - 60 - 20 = 40, a double-20 finish, where a third treble would reach 0
	/// outside a double and bust. Otherwise it aims at treble 20, with random switches below.
	/// </summary>
	public override void GetAIShot(AIPlayer player, ref int aimNumber, ref BoardComponent aimComponent)
	{
		Outthrow ot = GetOutshotForCurrentPlayer();
		if (ot.IsValid())
		{
			aimNumber = ot.Darts()[0].Number;
			aimComponent = ot.Darts()[0].BoardComponent;
		}
		else if (_playerScores[1] == 180 || _playerScores[1] == 181)
		{
			aimNumber = 20;
			// For a DartsThrown value other than 0, 1 or 2, aimComponent keeps whatever the caller
			// passed in.
			switch (player.DartsThrown)
			{
			case 0:
			case 1:
				aimComponent = BoardComponent.ComponentTripleRing; break;
			case 2:
				aimComponent = BoardComponent.ComponentWedge; break;
			}
		}
		else
		{
			// Default scoring aim, revised below for each dart already thrown this turn; a later
			// dart's rule replaces an earlier one's choice.
			aimComponent = BoardComponent.ComponentTripleRing;
			aimNumber = 20;
			List<Dart> darts = player.Darts();
			for (int i=0; i < player.DartsThrown; i++)
			{
				float j = UnityEngine.Random.value;
				// A dart already in treble 20 moves the aim off 20 with 30% chance (value above
				// 0.7), then to 19 or 18 with even odds.
				if (darts[i].BoardComponent == BoardComponent.ComponentTripleRing && darts[i].Number == 20 && j > 0.7f)
				{
					j = UnityEngine.Random.value;
					if (j > 0.5f)
					{
						aimNumber = 19;
					}
					else
					{
						aimNumber = 18;
					}
				}
				else if (darts[i].BoardComponent == BoardComponent.ComponentWedge && darts[i].Number == 20)
				{
					// For a single 20, the "DartHinge" child gives the landing point; its y
					// distance from BoardOffset is compared with the treble ring's inner edge.
					Transform ob = darts[i].gameObject.transform.FindChild("DartHinge");

					float distFromCenter = Mathf.Abs(ob.transform.position.y - BoardOffset);
					j = UnityEngine.Random.value;

					// A single 20 that landed within 0.1 units inside BoardTripleInner moves the
					// aim to 19 with 50% chance.
					if (distFromCenter < BoardTripleInner && distFromCenter > (BoardTripleInner - 0.1f) && j > 0.5f) 
					{
						aimNumber = 19;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the finish for the current player given the darts thrown so far, setting the highlight
	/// and the outshot HUD on the way. It first tries to keep following a plan that could have been
	/// made earlier in the turn; failing that, it looks up a new finish from the score that is
	/// left.
	/// </summary>
	protected Outthrow GetOutshotForCurrentPlayer()
	{
		int currentPlayerScore;
		int numAttempts = _players[_currentPlayerIndex].DartsThrown;
		
		//See if current player's dart scores can match one of our pregenerated outs
		for (int j=0; j < numAttempts; j++)
		{
			currentPlayerScore = _playerScores[_currentPlayerIndex];
			List<Dart> darts = _players[_currentPlayerIndex].Darts();
			for (int i=0; i < j; i++)
			{
				currentPlayerScore -= darts[i].Score;
			}
			
			Outthrow outshot = GetOutshot(currentPlayerScore, (3-j));
			if (outshot.IsValid())
			{
				bool outshotValid = true;
				//Check that all previous darts thrown are included in the outshot.
				for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
				{
					if (i >= outshot.Darts().Count)
					{
						outshotValid = false;
						break;
					}
					if (_players[_currentPlayerIndex].Darts()[i].Score != outshot.Darts()[i].GetScore())
					{
						outshotValid = false;
					}
				}
				if (outshotValid)
				{
					// Drops the thrown darts from the front, leaving only those still to throw.
					// Example: start 100 gives treble 20 then double 20; after a 60 the match
					// holds at j = 0 and double 20 is what remains.
					for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
					{
						outshot.RemoveDartAtIndex(0);
					}
					if (_showGuides && (GameModeManager.Instance.SelectedOpponentType == OpponentType.Local || _currentPlayerIndex == 0))
					{
						_segment.HighlightComponent(outshot.DartComponentAtIndex(0), outshot.DartNumberAtIndex(0));
					}
					else
					{
						_segment.clearHighlight();
					}
					(_uiManager as GameUIManagerX01).SetOutshot(outshot.DartStringAtIndex(0),outshot.DartStringAtIndex(1),outshot.DartStringAtIndex(2));
					return outshot;
				}
				else
				{
					// Plan did not match: the info text and the highlight are cleared, and the
					// search goes on with the next j or the fresh lookup.
					_uiManager.SetGameInfo(string.Empty);
					_segment.clearHighlight();
				}
			}
		}
		
		// Try to see if we can make the shot with the remaining darts 
		currentPlayerScore = _playerScores[_currentPlayerIndex];
		// Fresh lookup from the score left after all thrown darts, using the darts that remain.
		// Example: at 100, a single 20 fails the treble-20 plan, and 80 with two darts gives
		// treble 16 then double 16. With three darts thrown, zero remain and the lookup comes back
		// empty.
		for (int i=0; i < _players[_currentPlayerIndex].DartsThrown; i++)
		{
			currentPlayerScore -= _players[_currentPlayerIndex].Darts()[i].Score;
		}
		Outthrow o = GetOutshot(currentPlayerScore, 3 - _players[_currentPlayerIndex].DartsThrown);
		
		if (o.IsValid())
		{
			if (_showGuides && (GameModeManager.Instance.SelectedOpponentType == OpponentType.Local || _currentPlayerIndex == 0))
			{
				_segment.HighlightComponent(o.DartComponentAtIndex(0), o.DartNumberAtIndex(0));
			}
			else
			{
				_segment.clearHighlight();
			}
			// Unlike the matched-plan path, this path also puts the full suggestion text into the
			// game info line.
			_uiManager.SetGameInfo(o.ToString());
			(_uiManager as GameUIManagerX01).SetOutshot(o.DartStringAtIndex(0),o.DartStringAtIndex(1),o.DartStringAtIndex(2));
		}
		else
		{
			_uiManager.SetGameInfo(string.Empty);
		}
		return o;
	}

	/// <summary>
	/// Returns the listed finish for score with dartsRemaining darts. The tables cascade: with 3
	/// darts the three-dart table is checked first, then, because the later tests use &gt;=, the
	/// two-dart and one-dart tables, so 3 darts at 40 give a lone double 20 and 100 comes from the
	/// two-dart table. Scores missing from every table that can be reached, such as 169, and any
	/// score with zero darts give an empty Outthrow.
	/// </summary>
	protected Outthrow GetOutshot(int score, int dartsRemaining)
	{
		if (dartsRemaining == 3)
		{
			switch (score)
			{	
			// Highest listed finish: 60 + 60 + 50.
			case 170: // T20 T20 BullSeye
				return new Outthrow(
				new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
				new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
				new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 167: // T20 T19 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 164: // T19 T19 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 161: // T20 T17 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 160: // T20 T20 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 158: // T20 T20 DB19
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 19)
				);
			case 157: // T19 T20 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 156: // T20 T20 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 155: // T20 T19 DB19
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 19)
				);
			case 154: // T20 T18 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 153: // T20 T19 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 152: // T20 T20 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 151: // T20 T17 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 150: // T20 T18 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 149: // T20 T19 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 148: // T20 T20 DB14
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 14)
				);
			case 147: // T20 T17 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 146: // T20 T18 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 145: // T20 T15 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 144: // T20 T20 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12)
				);
			case 143: // T20 T17 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 142: // T20 T14 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 141: // T20 T15 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 140: // T20 T16 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 139: // T20 T13 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 138: // T20 T14 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 137: // T20 T15 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 136: // T20 T20 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8)
				);
			case 135: // T20 T13 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				);
			case 134: // T20 T14 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 133: // T20 T19 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8)
				);
			case 132: // T20 T16 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12)
				);
			case 131: // T20 T13 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				);
			case 130: // T20 T18 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8)
				);
			case 129: // T19 T16 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12)
				);
			case 128: // T20 T20 DB4
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 4)
				);
			case 127: // T20 T17 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8)
				);
			// First row with a single in it: 57 + 19 + 50 = 126.
			case 126: // T19 19 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 125: // T20 T19 DB4
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 4)
				);
			case 124: // T20 T16 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8)
				);
			case 123: // T20 T13 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12)
				);
			case 122: // T18 18 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull)
				);
			case 121: // T20 T11 DB14
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 11),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 14)
				);
			// Every row from here down uses one single-segment dart, for example 60 + 20 + 40 =
			// 120.
			case 120: // T20 20 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 119: // 19 T20 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 118: // T20 18 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 117: // T20 17 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 116: // T20 16 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 115: // 19 T20 D18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				); 
			case 114: // T20 14 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 113: // T20 13 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 112: // T20 12 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 12),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 111: // T20 19 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 110: // T20 10 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				);
			case 109: // T20 17 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 108: // T19 19 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 107: // T19 10 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			case 106: // T20 10 D18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				); 
			case 105: // T20 13 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 104: // T20 12 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 12),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 103: // T19 10 D18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18)
				); 
			case 102: // T20 10 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			case 101: // T17 10 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20)
				); 
			// Lowest three-dart row: 57 + 10 + 32 = 99. 100 has no row here and falls through to
			// the two-dart table.
			case 99: // T19 10 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16)
				); 
			}
		}

		// Reached with 2 or 3 darts. The rows for 110, 107, 104 and 101 are returned only with
		// exactly 2, since with 3 the three-dart table answers those scores first.
		if (dartsRemaining >= 2)
		{
			switch (score)
			{
			case 110: // T20 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart()
				);
			case 107: // T19 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart()
				);
			case 104: // T18 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart()
				);
			case 101: // T17 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart()
				);
			// With 3 darts, 100 also lands here: 60 + 40.
			case 100: // T20 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				);
			case 98: // T20 DB19
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 19),
					new Outthrow.OutDart()
				);
			case 97: // T19 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				);
			case 96: // T20 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				);
			case 95: // T19 DB19
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 19),
					new Outthrow.OutDart()
				);
			case 94: // T18 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 93: // T19 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 92: // T20 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 91: // T17 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 90: // T18 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 89: // T19 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 88: // T16 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 87: // T17 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 86: // T18 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 85: // T15 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 84: // T16 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 83: // T17 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 82: // T14 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 81: // T15 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 80: // T16 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 79: // T13 DB20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 78: // T18 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12),
					new Outthrow.OutDart()
				); 
			case 77: // T19 DB10
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 10),
					new Outthrow.OutDart()
				); 
			case 76: // T20 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 75: // T13 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 74: // T14 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 73: // T19 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 72: // T16 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12),
					new Outthrow.OutDart()
				); 
			case 71: // T13 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 70: // T18 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			// 19 + 50 = 69, the last two-dart row that ends on the bull.
			case 69: // 19 BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart()
				); 
			case 68: // T20 DB4
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 4),
					new Outthrow.OutDart()
				); 
			case 67: // T17 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 66: // T10 DB18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart()
				); 
			case 65: // T19 DB4
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 4),
					new Outthrow.OutDart()
				); 
			case 64: // T16 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 63: // T13 DB12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12),
					new Outthrow.OutDart()
				); 
			case 62: // T10 DB16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 61: // T15 DB8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentTripleRing, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			// From 60 down, the setup dart is a single. Below 41 only odd scores are listed, and
			// the even ones reach the one-dart table.
			case 60: // 20 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 20),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				);
			case 59: // 19 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 58:
				return new Outthrow( // 18 D20
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 18),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 57: // 17 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 56: // 16 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 55: // 15 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 54: // 14 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 14),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 53: // 13 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 52: // 12 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 12),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 51: // 19 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 19),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			// With two or more darts, 50 gets this row, so the bull finish in the one-dart table
			// is suggested only when one dart remains.
			case 50: // 10 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 49: // 17 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 17),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 48: // 16 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 16),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 47: // 15 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 46: // 6 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 6),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 45: // 13 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 44: // 12 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 12),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 43: // 3 D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 3),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart()
				); 
			case 42: // 10 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 10),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 41: // 9 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 9),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 39: // 7 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 7),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 37: // 5 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 5),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 35: // 3 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 3),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 33: // 1 D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart()
				); 
			case 31: // 15 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 15),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 29: // 13 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 13),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 27: // 11 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 11),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 25: // 9 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 9),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 23: // 7 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 7),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			// 1 + 20 = 21, leaving an even number for a double.
			case 21: // 1 D10
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 10),
					new Outthrow.OutDart()
				); 
			case 19: // 1 D9
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 9),
					new Outthrow.OutDart()
				); 
			case 17: // 1 D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart()
				); 
			case 15: // 1 D7
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 7),
					new Outthrow.OutDart()
				); 
			case 13: // 7 D3
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 7),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 3),
					new Outthrow.OutDart()
				); 
			case 11: // 5 D3
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 5),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 3),
					new Outthrow.OutDart()
				); 
			case 9: // 3 D3
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 3),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 3),
					new Outthrow.OutDart()
				); 
			case 7: // 1 D3
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 3),
					new Outthrow.OutDart()
				); 
			case 5: // 1 D2
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 2),
					new Outthrow.OutDart()
				); 
			// Lowest two-dart row: 1 + 2 = 3.
			case 3: // 1 D1
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentWedge, 1),
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 1),
					new Outthrow.OutDart()
				); 
			}
		}

		// One-dart finishes: each even score from 2 to 40 as its double, plus 50 on the bull. An
		// odd score gets nothing with one dart.
		if (dartsRemaining >= 1)
		{
			switch (score)
			{
			// Reached with 2 or 3 darts only when no earlier row matched; 50 always matches
			// earlier then, so this row serves the one-dart case.
			case 50: // BullSeye
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleBull),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 40: // D20
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 20),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 38: // D19
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 19),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 36: // D18
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 18),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 34: // D17
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 17),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 32: // D16
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 16),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 30: // D15
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 15),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 28: // D14
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 14),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 26: // D13
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 13),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 24: // D12
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 12),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 22: // D11
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 11),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 20: // D10
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 10),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 18: // D9
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 9),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 16: // D8
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 8),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 14: // D7
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 7),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 12: // D6
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 6),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 10: // D5
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 5),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 8: // D4
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 4),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 6: // D3
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 3),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			case 4: // D2
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 2),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			// Lowest finish: double 1 for a score of 2.
			case 2: // D1
				return new Outthrow(
					new Outthrow.OutDart(BoardComponent.ComponentDoubleRing, 1),
					new Outthrow.OutDart(),
					new Outthrow.OutDart()
				);
			}
		}
		// No listed finish: the empty Outthrow, whose IsValid is false.
		return new Outthrow();
	}
}
