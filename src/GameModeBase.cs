/*
 * Base for a darts game mode: it holds the players, the thrower's index, timers and stats, and
 * turns a dart's board position into a score with radius constants and a sector table.
 * GameManager's state machine calls UpdatePlayer every frame during play, NextTurn after a turn
 * and RoundFinished after a round or win cinematic. RoundOver counts legs and sets and requests
 * the round or match winner display; RoundFinished then either ends the match or picks the next
 * thrower and restarts through InitialiseGame(false).
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GameModeBase : MonoBehaviour {
    /// <summary>
    /// GetDartComponent never returns ComponentFull; GetScore maps it to 0 through its fallback.
    /// </summary>
    public enum BoardComponent { ComponentDoubleBull = 0, ComponentBull, ComponentTripleRing, ComponentDoubleRing, ComponentWedge, ComponentMiss, ComponentFull }

    /// <summary>
    /// Radii measured from the board centre in dart-position units once BoardOffset is removed;
    /// GetDartComponent compares a dart's distance against them, padded by BoardWireWidth.
    /// </summary>
    public static float BoardBullInner   = 0.0785f;
    public static float BoardBullOuter   = 0.1703f;
	public static float BoardTripleInner = 0.9601f;
	public static float BoardTripleOuter = 1.0780f;
	public static float BoardDoubleInner = 1.6010f;
	public static float BoardDoubleOuter = 1.7010f;
	public static float BoardBoardOuter  = 2.2500f;
	public static float BoardWireWidth   = 0.0100f;
	/// <summary>
	/// Subtracted from a dart's y coordinate so angle and distance are taken from the board centre.
	/// </summary>
	public static float BoardOffset      = 17.30133f;

    /// <summary>
    /// Index 0 is the local user: RoundOver shows the profile username for it, and GameManager
    /// reads this to set PlayerWon.
    /// </summary>
    public bool UserIsPlayer {
        get {
            return _currentPlayerIndex == 0;
        }
    }
    public PlayerBase UserPlayer {
        get {
            return _players[0];
        }
    }

    public int CurrentPlayer {
        get {
            return _currentPlayerIndex;
        }
        set {
            _currentPlayerIndex = value;
        }
    }

    // Public.
    public GameObject GameModeUIPrefab;
    public GameObject ParticleWonPrefab;
    public Color Player1Color;
    public Color Player2Color;

    // Protected.
    [SerializeField]
    protected List<PlayerBase> _players = new List<PlayerBase>(2);
    protected List<BaseStats> _playerTotalStats = new List<BaseStats>();
    protected List<BaseStats> _playerCurrentStats = new List<BaseStats>();
    [SerializeField]
    protected List<int> _playerScores = new List<int>();

    // Protected.
    protected GameUIManagerBase _uiManager;
    protected GameObject _gameUI;
	protected GameObject _board;   
	protected SegHighlight _segment;
	protected ParticleSystem _particleWon;

    protected int _missedTurns;
    /// <summary>
    /// Index into _players of the thrower; NextTurn, RoundFinished and GameManager's quit, leave
    /// and timeout paths rewrite it.
    /// </summary>
    protected int _currentPlayerIndex;
    protected bool _showGuides;

    /// <summary>
    /// Seconds left in a realtime turn, refilled from TimeoutTimePref (default 30) at setup, each
    /// new turn and after a first timeout.
    /// </summary>
    protected float _timer;
    protected float _boardBrightness;

    // Virtual methods...
    public virtual void IntroComplete() {
        // Plays the starting player's throw sound unless the opponent type has value 0, then in
        // turn-based games shows the chat entry tagged with dart -1, while DartHit looks entries
        // up by dart number.
        if (GameModeManager.Instance.SelectedOpponentType != 0) {
            AudioController.Play("Player" + (_currentPlayerIndex + 1) + "Throw");
        }

        if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased) {
            if (GameModeManager.Instance.CurrentTurnDetails.chat != null) {
                var chatObj = GameModeManager.Instance.CurrentTurnDetails.chat.Find(c => c.dart == -1);
                if (chatObj != null) { _uiManager.SpeechBubble(2, chatObj.chat); }
            }
        }
    }

    public abstract GameMode GetGameModeType();
    public abstract int RequiredPlayers();
    public abstract bool PlayCinematics();

    public virtual void GetAIShot(AIPlayer player, ref int aimNumber, ref GameModeBase.BoardComponent aimComponent) { }

    public virtual void ResetPlayerScores() { }

    public virtual void CreateLocalPlayer() { }
    public virtual void CreateLivePlayer() { }
    public virtual void CreateTurnbasedPlayer() { }
    public virtual void CreateTurnbasedOpponent() { }
    public virtual void CreateAIOpponent() { }

    public virtual void AddLivePlayer(RemotePlayer player) { }

    public virtual void CreateLocalOpponent() { }

    public abstract void TimeUp();

    public virtual void SocialTurnOver() { }

    public virtual void Setup(int starterPlayer) {
        // One null slot per required player so subclasses can fill players by index; TearDown
        // clears the list, so a Setup after TearDown starts from empty.
        for (int i = 0; i < RequiredPlayers(); i++) {
            _players.Add(null);
        }

        _currentPlayerIndex = starterPlayer;

        // Create game mode UI...
        _gameUI = Instantiate(GameModeUIPrefab) as GameObject;

        // Parent to UI layout
        GameObject uiLayout = GameObject.FindGameObjectWithTag("GameUI");
        _gameUI.transform.SetParent(uiLayout.transform, false);

        // Create won particles
        uiLayout = Instantiate(ParticleWonPrefab) as GameObject;
        // The same local now holds the won-particle instance, which stays inactive until RoundOver
        // and is parented under GameManager's dynamic objects, so GameManager.InitialiseGame(true)
        // must have set those up.
        _particleWon = uiLayout.GetComponent<ParticleSystem>();
        _particleWon.gameObject.SetActive(false);

        GameManager.Instance.AddDynamicObject(uiLayout);

        // Player Preferences
        _showGuides = (PlayerPrefs.GetInt("OutshotPref", 1) == 1);
        // Read once here: OutshotPref defaults to 1, which turns guides on, and TimeoutTimePref
        // defaults to 30 seconds per turn.
        _timer = PlayerPrefs.GetInt("TimeoutTimePref", 30);

        _missedTurns = 0;      
    }

    /// <summary>
    /// Destroys the player objects and the mode's UI instance; the won particles stay under
    /// GameManager's dynamic objects.
    /// </summary>
    public virtual void TearDown() {
        foreach (var player in _players) {
            if (player != null) {
                Destroy(player.gameObject);
            }
        }

        _players.Clear();
    
        Destroy(_gameUI.gameObject);
    }
    public virtual void Update() {
        // Returns early for any mode that is not GameModeManager's current one; the base has no
        // other work.
        if (GameModeManager.CurrentGameMode != this) { return; }
    }
    public virtual void UpdatePlayer() {
        // Skips the frame when the player list does not match RequiredPlayers.
        if (_players.Count < _currentPlayerIndex || _players.Count != RequiredPlayers()) {
            return;
        }

        // Only realtime games run the countdown, and only the local user's expiry is handled;
        // every other case just forwards the frame to the current player's TurnUpdate.
        if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Realtime) {
            _timer -= Time.deltaTime;
            _uiManager.UpdateTimer(_currentPlayerIndex, _timer);

            if (UserIsPlayer) {
                if (_timer <= 0f) {
                    // Player has timed out..
                    _missedTurns++;

                    // Example with the default MissedTurnsPref of 2: the first expiry tells the
                    // remote player, calls TimeUp and restarts the timer; a second consecutive
                    // expiry makes the user lose through PlayerTimeUp.
                    if (_missedTurns >= PlayerPrefs.GetInt("MissedTurnsPref", 2)) {
                        GameModeManager.Instance.GetRemotePlayer().PlayerMissed();
                        GameManager.Instance.PlayerTimeUp();
                    } else {
                        GameModeManager.Instance.GetRemotePlayer().PlayerTimeUp();
                        TimeUp();
                        _timer = PlayerPrefs.GetInt("TimeoutTimePref", 30);
                    }
                } else {
                    _players[_currentPlayerIndex].TurnUpdate();
                }
            } else {
                _players[_currentPlayerIndex].TurnUpdate();
            }
        } else {
            _players[_currentPlayerIndex].TurnUpdate();
        }
    }
    public virtual void RemoveDart() {
        _players[_currentPlayerIndex].RemoveDart();
    }
    /// <summary>
    /// Brightens the board again and clears the finished player's darts before the index moves,
    /// since CleanUpDarts acts on the current player.
    /// </summary>
    public virtual void NextTurn() {
        // Reset player's shine..
        ToggleBoardShine(true);
        // Clean up player darts...
        _players[_currentPlayerIndex].CleanUpDarts();

        // Wraps round: with two players, index 1 goes back to 0.
        if(_currentPlayerIndex + 1 < _players.Count) { _currentPlayerIndex++; } else { _currentPlayerIndex = 0; }

        _uiManager.SetActivePlayer(_currentPlayerIndex);
        _timer = PlayerPrefs.GetInt("TimeoutTimePref", 30);
    }

    public void ClearUpDarts() {
        _players[_currentPlayerIndex].CleanUpDarts();
    }

    // Event methods..
    public virtual void DartHit(int dartNum, Vector2 pos) {
        // The user's missed-turn count is cleared when the dart numbered 2 lands on the user's own
        // turn.
        if (dartNum == 2 && UserIsPlayer) { _missedTurns = 0; }

        // Now check if there's any speech bubbles to show...
        if(GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased && _currentPlayerIndex == 1 && PlayerPrefs.GetInt("ShowChatPref", 1) == 1) {
            // Only on the opponent's turn in turn-based games with ShowChatPref on (default 1);
            // the chat entry matching this dart number is shown.
            if(GameModeManager.Instance.CurrentTurnDetails.chat != null) {
                var chatObj = GameModeManager.Instance.CurrentTurnDetails.chat.Find(c => c.dart == dartNum);
                if (chatObj != null) { _uiManager.SpeechBubble(2, chatObj.chat); }
            }
        }
    }

    /// <summary>
    /// A leg count above half of LegsRequired wins the set, and a set count above half of
    /// SetsRequired wins the match. Example with LegsRequired 5 and SetsRequired 3: the third leg
    /// (3 &gt; 2.5) wins a set, and the second set (2 &gt; 1.5) triggers the match winner display.
    /// </summary>
    public virtual void RoundOver() {
        _particleWon.gameObject.SetActive(true);
        _particleWon.startColor = _currentPlayerIndex == 0 ? Player1Color : Player2Color;

        // Set the number of sets/legs won..
        _players[_currentPlayerIndex].LegsWon += 1;
        if (_players[_currentPlayerIndex].LegsWon > GameModeManager.Instance.LegsRequired / 2.0f) { _players[_currentPlayerIndex].SetsWon += 1; }

        // Check if set/game has finished
        if (_players[_currentPlayerIndex].LegsWon > GameModeManager.Instance.LegsRequired / 2.0f) {
            // Set has been won..
            if (_players[_currentPlayerIndex].SetsWon > GameModeManager.Instance.SetsRequired / 2.0f) {
                // Game over..
                AudioController.Play("Player" + (_currentPlayerIndex + 1) + "Win");
                GameModeManager.Instance.ShowWinner();
            } else {
                // Round has been won, but not the set..
                string playerName = _currentPlayerIndex == 0 ? SingletonMonoBehaviour<UserProfile>.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;

                _uiManager.HideGameHud();
                // When a set is won but not the match the panel shows set counts with false; a
                // plain leg win below shows leg counts with true. Indices 0 and 1 are both read,
                // so two players are needed.
                _uiManager.ShowSetLeg(playerName, _players[0].SetsWon, _players[1].SetsWon, false);
                
                GameManager.Instance.ShowRoundWinner();
            }
        } else {
            // Round has been won..
            string playerName = _currentPlayerIndex == 0 ? SingletonMonoBehaviour<UserProfile>.Instance.Username : GameModeManager.Instance.SelectedOpponent.Username;

            _uiManager.ShowSetLeg(playerName, _players[0].LegsWon, _players[1].LegsWon, true);
            GameManager.Instance.ShowRoundWinner();
        }

        // Legs are cleared only after the displays above have read them, so the new set starts
        // every player at zero legs.
        if (_players[_currentPlayerIndex].LegsWon > GameModeManager.Instance.LegsRequired / 2.0f) {
            // Set the legs to 0 for the next set..
            foreach (var player in _players) { player.LegsWon = 0; }
        }
    }
    /// <summary>
    /// Ends the match once the thrower has won more than half the sets; otherwise clears darts,
    /// updates the tally and picks the next thrower.
    /// </summary>
    public virtual void RoundFinished() {
        if (_players[_currentPlayerIndex].SetsWon > GameModeManager.Instance.SetsRequired / 2.0f) {
            GameManager.Instance.GameOver();
        } else {
            _players[_currentPlayerIndex].CleanUpDarts();
            // Show Sets/Legs tally panel..
            _uiManager.UpdateSetsLegsPanel(_currentPlayerIndex, _players[_currentPlayerIndex].SetsWon, _players[_currentPlayerIndex].LegsWon);

            // Start the next round
            int legs = 1, sets = 1;
            // Both start at 1, so they number the coming leg within the set and the coming set.
            // Odd sets with odd legs, or even sets with even legs, go to GameManager.PlayerNumber;
            // the other combinations go to the other index. Example: one leg won in set 1 gives
            // legs 2, sets 1, so the other player throws.
            foreach (PlayerBase player in _players) { legs += player.LegsWon; sets += player.SetsWon; }
            
            if (sets % 2 == 1) {
                // Player 1 throws..
                if (legs % 2 == 1) {
                    // Player 1 throws..
                    _currentPlayerIndex = GameManager.Instance.PlayerNumber;
                } else {
                    // Player 2 throws..
                    _currentPlayerIndex = GameManager.Instance.PlayerNumber == 0 ? 1 : 0;
                }
            } else {
                // Player 2 throws..
                if (legs % 2 == 1) {
                    // Player 2 throws..
                    _currentPlayerIndex = GameManager.Instance.PlayerNumber == 0 ? 1 : 0;
                } else {
                    // Player 1 throws..
                    _currentPlayerIndex = GameManager.Instance.PlayerNumber;
                }
            }

            _uiManager.ShowGameHud();
            _uiManager.SetActivePlayer(_currentPlayerIndex);

            // Resets scores and moves GameManager straight to UpdatePlayer for the chosen thrower.
            GameManager.Instance.InitialiseGame(false);
        }
    }
    public virtual void HideUI() {
        _gameUI.SetActive(false);
    }

    /// <summary>
    /// Index 0 is the user and 1 the opponent; the winner's streak rises and replaces the best
    /// streak when it is higher, and the loser's streak resets to zero.
    /// </summary>
    public virtual void PlayerStatsIncrease(bool won) {
        if (won) {
            _playerTotalStats[0].CurrentStreak++;
            _playerTotalStats[0].Wins++;
            if (_playerTotalStats[0].CurrentStreak > _playerTotalStats[0].BestStreak) { _playerTotalStats[0].BestStreak = _playerTotalStats[0].CurrentStreak; }

            _playerTotalStats[1].CurrentStreak = 0;
            _playerTotalStats[1].Losses++;
        } else {
            _playerTotalStats[0].CurrentStreak = 0;
            _playerTotalStats[0].Losses++;

            _playerTotalStats[1].CurrentStreak++;
            _playerTotalStats[1].Wins++;
            if (_playerTotalStats[1].CurrentStreak > _playerTotalStats[1].BestStreak) { _playerTotalStats[1].BestStreak = _playerTotalStats[1].CurrentStreak; }
        }
    }

    // Protected methods
    public void ToggleBoardShine(bool bright) {
		// Uses the board's second child renderer; NextTurn sets the bright value, and
		// GameManager's turn and event cinematic start states set the dim one.
		Renderer brightness = _board.transform.GetChild(1).GetComponent<Renderer>();
		if (bright) {
			brightness.material.SetFloat("_Brightness", 1.3f);
		} else {
			brightness.material.SetFloat("_Brightness", 0.7f);
		}
	}   

    /// <summary>
    /// Returns the sector number a dart lies in, from its angle around the board centre.
    /// </summary>
    protected int GetDartRing(Vector2 pos) {
        // Move vector to new plane
        pos = new Vector2(pos.x, pos.y - BoardOffset);

        // Calculate angle of line from origin to dart..
        float angle = Mathf.Atan2(pos.y, pos.x);

        // Translate angle to right hand side with 0 being top dead centre, offset by half a wedge..
        angle += Mathf.PI + (Mathf.PI / 2f) - (Mathf.PI / 20f);

        // The shift makes 0 point straight up and moves by half a wedge so each sector begins on
        // its boundary; Atan2 lies in [-π, π], so the shifted angle is always positive and one
        // subtraction brings it into (0, 2π].
        while (angle > 2.0f * Mathf.PI) { angle -= 2.0f * Mathf.PI; }

        // Atan2 angles run anticlockwise, so subtracting from 20 makes the index run clockwise.
        // Example: straight up gives atan2 π/2, shifted angle 2π − π/20, index (int)(20 − 19.5) =
        // 0, sector 20; straight right gives 3π/2 − π/20, index (int)5.5 = 5, sector 6.
        int index = (int)((20.0f - (angle / (2.0f * Mathf.PI)) * 20.0f));
        while(index > 19) { index -= 20; }
        while(index < 0) { index += 20; }

        // Sector numbers in clockwise order from the top of the board, matching the index above.
        int[] ringAry = { 20, 1, 18, 4, 13, 6, 10, 15, 2, 17, 3, 19, 7, 16, 8, 11, 14, 9, 12, 5 };
        return ringAry[index];
    }
    /// <summary>
    /// Classifies a dart by its distance from the board centre.
    /// </summary>
    protected BoardComponent GetDartComponent(Vector2 pos) {
        // Move vector to new plane
        pos = new Vector2(pos.x, pos.y - BoardOffset);

        // Calculate length of vector.
        float length = Utils.VectorLength(pos);

        // Tests run from the centre outward, with the miss test before the rings so anything
        // beyond the double ring scores nothing. Example: distance 1.0 is above 0.9601 + 0.01 and
        // below 1.0780 − 0.01, so it is treble; distance 1.2 passes neither ring test and lands in
        // the wedge.
        if (length < BoardBullInner + BoardWireWidth) {
            // Double Bull
            return BoardComponent.ComponentDoubleBull;
        } else if (length < BoardBullOuter + BoardWireWidth) {
		    // Bullseye
            return BoardComponent.ComponentBull;
        } else if (length > BoardDoubleOuter + BoardWireWidth) {
            // Miss
			return BoardComponent.ComponentMiss;
		} else if (length > BoardTripleInner + BoardWireWidth && length < BoardTripleOuter - BoardWireWidth) {
            // Treble Ring....
            return BoardComponent.ComponentTripleRing;
        } else if (length > BoardDoubleInner + BoardWireWidth) {
            // Double Ring...
            return BoardComponent.ComponentDoubleRing;
		} else {
            // In the Wedge.
            return BoardComponent.ComponentWedge;
		}
	}

    /// <summary>
    /// Combines sector and ring: a dart straight up from the centre at distance 1.0 is sector 20 in
    /// the treble ring and scores 60; the bulls ignore the sector.
    /// </summary>
    protected int GetScore(Vector2 pos) {
        int ring = GetDartRing(pos);
        BoardComponent component = GetDartComponent(pos);
        
        switch (component) {
            case BoardComponent.ComponentDoubleBull: {
                return 50;
            }
            case BoardComponent.ComponentBull: {
                return 25;
            }
            case BoardComponent.ComponentTripleRing: {
                return ring * 3;
            }
            case BoardComponent.ComponentDoubleRing: {
                return ring * 2;
            }
            case BoardComponent.ComponentWedge: {
                return ring;
            }
            case BoardComponent.ComponentMiss: {
                return 0;
            }
        }
        
        // Reached only for ComponentFull.
        return 0;
	}

    public Dart GetLastDart() {
        // Returns null rather than indexing an empty list when the current player has thrown no
        // darts.
        if (_players[_currentPlayerIndex].Darts().Count == 0) {
            return null;
        }

        return _players[_currentPlayerIndex].Darts()[_players[_currentPlayerIndex].Darts().Count - 1];
    }
    /// <summary>
    /// Returns the stored lists themselves, so callers see and can change the live values.
    /// </summary>
    public List<BaseStats> GetMatchStats() {
        return _playerCurrentStats;
    }
    public List<int> GetScores() {
        return _playerScores;
    }
}
