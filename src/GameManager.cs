/*
 * Runs a match as a singleton that survives scene loads. LaunchGame loads the selected environment
 * asynchronously, then InitialiseGame(true) resets match flags, finds the scene roots and sets up
 * the environment, game mode and players. From then on Update drives a frame-based state machine:
 * callers enter Hold with a _postHoldState, cinematic start states hand over to ShowingCinematic,
 * and when the environment stops animating control moves to _nextGameState, whose handler calls
 * back into the current game mode. Quit, leave and timeout paths pause the machine and finish the
 * match through GameOver.
 */
using Newtonsoft.Json;
using I2.Loc;

using UnityEngine;
using UnityEngine.EventSystems;


public class GameManager : SingletonMonoBehaviour<GameManager> {
    public bool OverlayVisible { get; set; }
    public bool PlayerWon { get; set; }
    /// <summary>
    /// Static, so callers need no instance reference; it reads the singleton's state, so it is true
    /// only while Update is idling in Paused.
    /// </summary>
    public static bool IsPaused { 
        get {
            return SingletonMonoBehaviour<GameManager>.Instance._gameState == GameState.Paused;
        }
    }
    
    // Private attributes..
    private AsyncOperation _async;
    /// <summary>
    /// Root named "GameWorld", found in InitialiseGame(true); while it is null Update returns at
    /// once, so the state machine stays idle until a game has been initialised.
    /// </summary>
    private GameObject _gameScene;
    /// <summary>
    /// Parent for objects created at runtime, placed under _gameScene; AddDynamicObject needs it
    /// set.
    /// </summary>
    private GameObject _dynamicObjects;
    
    public enum GameState {
        Hold,
        ShowingCinematic,
        IntroCinematicOver,
        TurnCinematicStart,
        EventCinematicStart,
        TurnCinematicOver,
        SocialTurnCinematicOver,
        WinCinematicStart,
        WinCinematicOver,
        RoundWinCinematicStart,
        RoundWinCinematicOver,
        UpdatePlayer,
        Paused,
    }
    /// <summary>
    /// State handled by Update each frame; most public methods only change this and the two
    /// follow-up states, and Update does the work.
    /// </summary>
    private GameState _gameState;
    /// <summary>
    /// Where ShowingCinematic goes once the environment reports it has stopped animating; flows
    /// that never enter ShowingCinematic ignore it.
    /// </summary>
    private GameState _nextGameState;
    /// <summary>
    /// Where Hold goes once _holdTimer passes HoldTime. Example: TurnOver() sets Hold,
    /// TurnCinematicStart and TurnCinematicOver, so after TurnHoldTime the turn cinematic starts,
    /// and when it ends NextTurn runs and play returns to UpdatePlayer.
    /// </summary>
    private GameState _postHoldState;
    private GameState _previousState;
    /// <summary>
    /// Seconds accumulated in the current Hold; reset to zero only when a hold expires.
    /// </summary>
    private float _holdTimer;

    /// <summary>
    /// Decided once in Awake from whether an object named "Menu" exists; InitialiseGame hides the
    /// menu only when it is true.
    /// </summary>
    private bool _hasMenuManager;
    /// <summary>
    /// Set by the first GameOver call so that any later call takes the player-left branch; cleared
    /// only by InitialiseGame(true).
    /// </summary>
    private bool _gameComplete;

    // Public attributes..
    public float CinematicHoldTime = 1.5f;
    public float TurnHoldTime      = 0.5f;

    public int PlayerNumber;

    /// <summary>
    /// Length of the current Hold. The non-cinematic branches of TurnOver and SocialTurnOver do not
    /// set it, so those holds reuse whatever value was last stored.
    /// </summary>
    public float HoldTime;
    public bool HasPlayerLeft;
    public bool PlayerHasQuit;
    public int StartingPlayer;

    protected override void Awake() {
        base.Awake();

        // Keeps the manager and its children alive across scene loads, including the environment
        // load in StartLevelLoad.
        DontDestroyOnLoad(gameObject);

        GameObject menu = GameObject.Find("Menu");
        _hasMenuManager = (menu != null);

        // UI input needs an EventSystem; when the scene has none, one is built with a standalone
        // input module and parented here so it persists along with the manager.
        menu = GameObject.Find("EventSystem");
        if (menu == null) {
            menu = new GameObject();
            menu.name = "EventSystem";
            menu.AddComponent<EventSystem>();
            menu.AddComponent<StandaloneInputModule>();
            menu.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Requires InitialiseGame(true) to have run first, since _dynamicObjects is only assigned
    /// there.
    /// </summary>
    public void AddDynamicObject(GameObject obj) {
        obj.transform.SetParent(_dynamicObjects.transform);
    }

    /// <summary>
    /// Entry point for a new match; loading and initialisation continue asynchronously in
    /// StartLevelLoad.
    /// </summary>
    public void LaunchGame() {
        StartCoroutine(StartLevelLoad());
    }

    /// <summary>
    /// With true, starts a fresh match after the level has loaded; with false, as called between
    /// rounds, it keeps players and scene and only resets scores and resumes turn updates.
    /// </summary>
    public void InitialiseGame(bool startNewGame) {
        if (startNewGame) {
            _gameComplete = false;

            OverlayVisible = false;
            PlayerWon = false;
            PlayerHasQuit = false;

            HasPlayerLeft = false;

            Camera.main.transform.eulerAngles = Vector3.zero;
            Camera.main.transform.position = new Vector3(0f, 16.65f, -24f);

            _gameScene = GameObject.Find("GameWorld");

            // An existing DynamicObjects object is reused and one is created only when missing; it
            // is assigned before the environment and game mode are initialised.
            _dynamicObjects = GameObject.Find("DynamicObjects");
            if (_dynamicObjects == null) {
                _dynamicObjects = new GameObject("DynamicObjects");
            }
            _dynamicObjects.transform.SetParent(_gameScene.transform);

            EnvironmentManager.Instance.InitialiseSelectedEnvironment();
            GameModeManager.Instance.InitialiseSelectedGameMode(StartingPlayer);

            GameModeManager.Instance.InitialisePlayers();

            // Init game mode..
            PhotonNetwork.isMessageQueueRunning = true;

            // Photon's message queue is set running just above, after the players are created.
            // With cinematics, a hold of CinematicHoldTime leads to ShowingCinematic, which waits
            // for the intro animation and then reaches IntroCinematicOver; without them the camera
            // turns orthographic and the hold leads straight to IntroCinematicOver.
            if (GameModeManager.CurrentGameMode.PlayCinematics()) {
                EnvironmentManager.Instance.ShowIntroCinematic();

                HoldTime = CinematicHoldTime;
                _gameState = GameState.Hold;
                _postHoldState = GameState.ShowingCinematic;
                _nextGameState = GameState.IntroCinematicOver;
            } else {
                Camera.main.orthographic = true;

                HoldTime = CinematicHoldTime;
                _gameState = GameState.Hold;
                _postHoldState = GameState.IntroCinematicOver;
            }

            // Skipped when no "Menu" object existed at Awake.
            if (_hasMenuManager) {
                MenuManager.Instance.SetMenuVisibility(false);
                MenuManager.Instance.HideGameLoading();
            }
        } else {
            // Between-round path: no hold or cinematic, so the next Update frame goes straight to
            // UpdatePlayer for the thrower RoundFinished has chosen.
            GameModeManager.CurrentGameMode.ResetPlayerScores();
            _gameState = GameState.UpdatePlayer;
        }
    }

    /// <summary>
    /// With cinematics, special picks the event cinematic instead of the turn cinematic; either way
    /// it plays after TurnHoldTime and TurnCinematicOver then calls NextTurn. Without cinematics
    /// the hold leads directly to TurnCinematicOver.
    /// </summary>
    public void TurnOver(bool special = false) {
        if (GameModeManager.CurrentGameMode.PlayCinematics()) {
            HoldTime = TurnHoldTime;
            _gameState = GameState.Hold;
            if (special) {
                _postHoldState = GameState.EventCinematicStart;
            } else {
                _postHoldState = GameState.TurnCinematicStart;
            }
            _nextGameState = GameState.TurnCinematicOver;
        } else {
            _gameState = GameState.Hold;
            _postHoldState = GameState.TurnCinematicOver;
        }
    }   

    /// <summary>
    /// Same flow as TurnOver, but the final state shows the results screen through SocialRoundOver
    /// and pauses instead of passing the turn on.
    /// </summary>
    public void SocialTurnOver(bool special = false) {
        if (GameModeManager.CurrentGameMode.PlayCinematics()) {
            HoldTime = TurnHoldTime;
            _gameState = GameState.Hold;
            if (special) {
                _postHoldState = GameState.EventCinematicStart;
            } else {
                _postHoldState = GameState.TurnCinematicStart;
            }
            _nextGameState = GameState.SocialTurnCinematicOver;
        } else {
            _gameState = GameState.Hold;
            _postHoldState = GameState.SocialTurnCinematicOver;
        }
    }

    /// <summary>
    /// Plays the round cinematic whether or not the mode uses cinematics; PlayerWon is true only
    /// when the current player index is 0, the local user.
    /// </summary>
    public void ShowRoundWinner() {
        PlayerWon = GameModeManager.CurrentGameMode.UserIsPlayer;

        HoldTime = TurnHoldTime;
        _gameState = GameState.Hold;
        _postHoldState = GameState.RoundWinCinematicStart;
        _nextGameState = GameState.RoundWinCinematicOver;
    }

    /// <summary>
    /// Like ShowRoundWinner but with the winning cinematic; WinCinematicOver then calls
    /// RoundFinished and pauses.
    /// </summary>
    public void ShowWinner() {
        PlayerWon = GameModeManager.CurrentGameMode.UserIsPlayer;

        HoldTime = TurnHoldTime;
        _gameState = GameState.Hold;
        _postHoldState = GameState.WinCinematicStart;
        _nextGameState = GameState.WinCinematicOver;
    }

    public void GameOver() {
        // The first call ends the match: perspective camera, game UI hidden, game-over screen
        // shown. Any later call is handled as the other player leaving and relies on the current
        // overlay being the results overlay.
        if (!_gameComplete) {
            // Game Over cinematic...
            Camera.main.orthographic = false;
            _gameComplete = true;

            GameModeManager.CurrentGameMode.HideUI();

            MenuManager.Instance.ShowGameOverScreen();
        } else {
            // Player has left the game, if both are still live..
            GameResultsOverlayManager gameResults = MenuManager.Instance.GetCurrentOverlay() as GameResultsOverlayManager;
            gameResults.PlayerLeftGame();
        }
    }

    public void SocialRoundOver() {
        GameModeManager.CurrentGameMode.HideUI();

        MenuManager.Instance.ShowResultsScreen();
    }

    // Event method called by states overlay..
    public void ToggleStateOverlay(bool closed) {
        // Receives closed as true when the overlay closes, so OverlayVisible holds the inverse.
        OverlayVisible = !closed;
    }
    
    /// <summary>
    /// Paused stops Update from advancing turns, and index 1 makes UserIsPlayer false, so PlayerWon
    /// records a loss for the quitting user.
    /// </summary>
    public void PlayerQuit() {
        PlayerHasQuit = true;
        _gameState = GameState.Paused;
        GameModeManager.CurrentGameMode.CurrentPlayer = 1;
        PlayerWon = GameModeManager.CurrentGameMode.UserIsPlayer;
        Camera.main.transform.SetParent(null);
        
        // A realtime opponent is told directly; a turn-based game asks the server to quit on the
        // first turn or forfeit otherwise, and the response handlers finish the game; every other
        // opponent type ends at once through GameOver.
        if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Realtime) {
            GameModeManager.Instance.GetRemotePlayer().PlayerQuit();
        }
        if (GameModeManager.Instance.SelectedOpponentType == OpponentType.Turnbased) {
            MenuManager.Instance.ShowDataLoading("");
            GameAnalytics.Instance.LogEvent("QuitSocialGame", "MenuClose");
            if (GameModeManager.Instance.CurrentTurnDetails.first_turn) { StartCoroutine(NetworkEngine.Instance.QuitSocialGame(SocialTurnManager.Instance.Token, QuitGameResponseHandler)); }
            else { StartCoroutine(NetworkEngine.Instance.ForfeitSocialGame(SocialTurnManager.Instance.Token, ForfeitGameResponseHandler)); }
        } else {
            GameModeManager.CurrentGameMode.ClearUpDarts();
            GameOver();
        }
    }
    
    public void PlayerLeft() {
        // Ignored once the user has quit, so it cannot overwrite that result; index 0 then makes
        // PlayerWon true.
        if (PlayerHasQuit) { return; }
        HasPlayerLeft = true;
        _gameState = GameState.Paused;
        GameModeManager.CurrentGameMode.CurrentPlayer = 0;
        PlayerWon = GameModeManager.CurrentGameMode.UserIsPlayer;
        Camera.main.transform.SetParent(null);

        GameOver();
    }

    public void PlayerTimeUp() {
        _gameState = GameState.Paused;
        GameModeManager.CurrentGameMode.CurrentPlayer = 0;
        // Index 0 is selected but the value is negated, so PlayerWon ends false and the user loses
        // on timeout.
        PlayerWon = !GameModeManager.CurrentGameMode.UserIsPlayer;
        Camera.main.transform.SetParent(null);

        GameOver();
    }
    
    // Coroutines
    private System.Collections.IEnumerator StartLevelLoad() {
        // Waiting for the load to finish lets InitialiseGame find the objects of the loaded scene.
        _async = EnvironmentManager.Instance.LoadSelectedEnvrionment();
        yield return _async;
        InitialiseGame(true);
        yield break;
    }
    
    // MonoBehaviour methods..
    void Update() {
        if (_gameScene == null) { return; }

        switch (_gameState) {
            case GameState.Paused: {
                break;
            }
            // Example: with HoldTime 0.5 at 60 frames per second, about 0.0167 s per frame, the
            // timer first exceeds it after about 30 frames.
            case GameState.Hold: {
                _holdTimer += Time.deltaTime;
                if (_holdTimer > HoldTime) {
                    _holdTimer = 0f;
                    _gameState = _postHoldState;
                }
                break;
            }
            // Polled every frame; the cinematic started by the previous state counts as over as
            // soon as the environment stops animating.
            case GameState.ShowingCinematic: {
                if (!EnvironmentManager.Instance.SelectedEnvironmentAnimating()) {
                    _gameState = _nextGameState;
                }
                break;
            }           
            // Steady state during play: the game mode runs its per-frame player logic until
            // something calls TurnOver, ShowWinner or a similar method.
            case GameState.UpdatePlayer: {
                GameModeManager.CurrentGameMode.UpdatePlayer();
                break;
            }
            case GameState.IntroCinematicOver: {
                GameModeManager.CurrentGameMode.IntroComplete();
                _gameState = GameState.UpdatePlayer;
                break;
            }
            case GameState.TurnCinematicStart: {
                GameModeManager.CurrentGameMode.ToggleBoardShine(false);
                EnvironmentManager.Instance.ShowTurnCinematic();
                _gameState = GameState.ShowingCinematic;
                break;
            }
            case GameState.EventCinematicStart: {
                GameModeManager.CurrentGameMode.ToggleBoardShine(false);
                EnvironmentManager.Instance.ShowEventCinematic();
                _gameState = GameState.ShowingCinematic;
                break;
            }
            case GameState.TurnCinematicOver: {
                GameModeManager.CurrentGameMode.NextTurn();
                _gameState = GameState.UpdatePlayer;
                break;
            }
            // Social games end the round here and stay paused.
            case GameState.SocialTurnCinematicOver: {
                SocialRoundOver();
                _gameState = GameState.Paused;
                break;
            }
            case GameState.WinCinematicStart: {
                EnvironmentManager.Instance.ShowWinningCinematic();
                _gameState = GameState.ShowingCinematic;
                break;
            }
            case GameState.WinCinematicOver: {
                GameModeManager.CurrentGameMode.RoundFinished();
                // Runs after RoundFinished, so it replaces any state RoundFinished set.
                _gameState = GameState.Paused;
                break;
            }
            case GameState.RoundWinCinematicStart: {
                EnvironmentManager.Instance.ShowRoundCinematic();
                _gameState = GameState.ShowingCinematic;
                break;
            }
            // Sets no state itself; when RoundFinished starts the next round, its
            // InitialiseGame(false) call moves the machine to UpdatePlayer.
            case GameState.RoundWinCinematicOver: {
                GameModeManager.CurrentGameMode.RoundFinished();
                break;
            }
        }
    }
    
    /// <summary>
    /// A transport error and a non-zero server code both end in the single error popup at the
    /// bottom; code 0 credits the returned coins, refreshes the balance and shows a confirmation
    /// whose OK clears the game and shows the loading screen.
    /// </summary>
    private void QuitGameResponseHandler(Response response) {
        bool error = false;
        string errMessage = string.Empty;
        string errorCode = string.Empty;

        MenuManager.Instance.HideDataLoading();

        if (response.Error) {
            error = true;
            errMessage = ScriptLocalization.Get("General/NetworkFailure");
            errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        } else {
            QuitForfeitSocialGameResponse qfResponse = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);

            // Code 0 means success; any other code shows the server's own message and code.
            switch (qfResponse.error.code) {
                case 0:
                    // Edit Player's balance
                    SIS.DBManager.IncreaseFunds("coins", qfResponse.response.coins);
                    UserProfile.Instance.ChangeBalance();
                    MenuManager.Instance.ShowMessagePopup(ScriptLocalization.Get("SocialTurns/SocialTurns_QuitHeader"), string.Format(ScriptLocalization.Get("SocialTurns/SocialTurns_QuitBody"), qfResponse.response.coins), ScriptLocalization.Get("General/OK"), () => {
                        SocialTurnManager.Instance.ClearGame();
                        // Finish Match..
                        GameModeManager.CurrentGameMode.ClearUpDarts();
                        MenuManager.Instance.ShowGameLoading(false, false);
                    }, string.Empty, string.Empty, null);
                    break;
                default:
                    error = true;
                    errMessage = qfResponse.error.message;
                    errorCode = qfResponse.error.code.ToString();
                    break;
            }
        }

        if (error) {
            MenuManager.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"), string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode), ScriptLocalization.Get("General/OK"), null, errMessage, string.Empty, null);
        }   
    }

    /// <summary>
    /// Follows the quit handler, but on success the open popup is closed first and the
    /// confirmation's OK ends the match through GameOver; the coin amount is only shown in the
    /// text, not credited.
    /// </summary>
    private void ForfeitGameResponseHandler(Response response) {
        bool error = false;
        string errMessage = string.Empty;
        string errorCode = string.Empty;

        MenuManager.Instance.HideDataLoading();

        if (response.Error) {
            error = true;
            errMessage = ScriptLocalization.Get("General/NetworkFailure");
            errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        } else {
            QuitForfeitSocialGameResponse qfResponse = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);

            switch (qfResponse.error.code) {
                case 0:
                    MenuManager.Instance.ClosePopup(false);
                    MenuManager.Instance.ShowMessagePopup(ScriptLocalization.Get("SocialTurns/SocialTurns_ForfeitHeader"), string.Format(ScriptLocalization.Get("SocialTurns/SocialTurns_ForfeitBody"), qfResponse.response.coins), ScriptLocalization.Get("General/OK"), () => {
                        SocialTurnManager.Instance.ClearGame();
                        MenuManager.Instance.ClosePopup(false);
                        GameModeManager.CurrentGameMode.ClearUpDarts();
                        GameOver();
                    }, string.Empty, string.Empty, null);
                    break;
                default:
                    error = true;
                    errMessage = qfResponse.error.message;
                    errorCode = qfResponse.error.code.ToString();
                    break;
            }
        }

        if (error) {
            MenuManager.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"), string.Format(ScriptLocalization.Get("General/ErrorCode"), errorCode), ScriptLocalization.Get("General/OK"), null, errMessage, string.Empty, null);
        }
    }
}
