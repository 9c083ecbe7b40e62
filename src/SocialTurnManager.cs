using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Persistent singleton that stores online-match turns in PlayerPrefs and sends them to the server
/// one at a time from an Update state machine.
/// </summary>
public class SocialTurnManager : MonoBehaviour 
{
	public static SocialTurnManager Instance;

	private List<GameTurnRequest> _pendingTurns;
	private GameTurnRequest _currentGame;
	private GameTurnRequest _lastSentGame;

	private int _state = 0;
	private int _lastUsableIndex = 0;

	private float _currentTime = 0.0f;
	private float holdTime = 5.0f;

	private int _quitMoney = 0;
	private int _gamesForfeit = 0;

	void Awake()
	{
		// Duplicates created by later scene loads destroy themselves, so only the first instance
		// loads and saves the turn queue.
		if (Instance == null)
		{
			DontDestroyOnLoad(gameObject);

			Instance = this;

			Init();
		}
		else
		{
			Destroy(gameObject);
		}
	}

    public bool HasGame
    {
        get { return _currentGame != null; }
    }

    public string Token
    {
        get { return _currentGame == null ? string.Empty : _currentGame.request.game_token; }
    }

	/// <summary>
	/// Creates a new request
	/// </summary>
	/// <param name="game_id">Game identifier.</param>
	public void NewGame( string game_id , int prevSequenceNum)
	{
		_currentGame = new GameTurnRequest();

		_currentGame.request.game_token = game_id;
        // The new turn takes the next sequence number after the last one the server confirmed. A
        // value of 1 later marks a match that had no earlier turn.
        _currentGame.request.sequence_number = prevSequenceNum + 1;
		_pendingTurns.Add(_currentGame);

		// The list is saved as soon as a turn is created, so a match the app is closed during can
		// be found and forfeited on the next login.
		PlayerPrefs.SetString("SocialPendingTurns", JsonConvert.SerializeObject(_pendingTurns));
	}

	public void ClearGame()
	{
		// The removal is not saved here. The stored list keeps the turn until the next save.
		_pendingTurns.Remove(_currentGame);
		_currentGame = null;
	}

	private void SaveTurns()
	{
		PlayerPrefs.SetString("SocialPendingTurns", JsonConvert.SerializeObject(_pendingTurns));
	}

	/// <summary>
	/// Clear the enitre array when you know the user will not connect
	/// </summary>
	public void ClearAll()
	{
		_pendingTurns.Clear();
		SaveTurns();
		_currentGame = null;
	}

	/// <summary>
	/// Adds the dart.
	/// </summary>
	/// <param name="startPos">Start position.</param>
	/// <param name="endPos">End position.</param>
	/// <param name="speed">Speed.</param>
	public void AddDart(Vector3 startPos , Vector3 endPos , float speed)
	{
		if (_currentGame == null)
		{
			return;
		}

		GameTurn dart = new GameTurn(startPos, endPos, speed);
		_currentGame.request.darts.Add(dart);

		SaveTurns();
	}
		
	/// <summary>
	/// Adds the score.
	/// </summary>
	/// <param name="score">Score.</param>
	public void AddScore(int score)
	{
		if (_currentGame == null)
		{
			return;
		}

		// The score and chat setters below do not save. Their values reach storage only on the
		// next save.
		_currentGame.request.score = score;
	}

	/// <summary>
	/// Marks the complete.
	/// </summary>
	public void MarkComplete()
	{
		if (_currentGame == null)
		{
			return;
		}

		_currentGame.request.user_complete = true;
		SaveTurns();
	}

    /// <summary>
    /// Adds the chat.
    /// </summary>
    /// <param name="key">Chat key.</param>
    public void AddChat(string key)
    {
        if (_currentGame == null)
        {
            return;
        }

        if (_currentGame.request.chat == null)
        {
            _currentGame.request.chat = new List<SocialChat>();
        }

        // A chat sent before any dart is tagged -1. Otherwise it is tagged with the count of darts
        // thrown so far.
        int dartNum = _currentGame.request.darts.Count == 0 ? -1 : _currentGame.request.darts.Count;

        SocialChat newChat = new SocialChat
        {
            dart = dartNum,
            chat = key
        };

        _currentGame.request.chat.Add(newChat);
    }

    public void AddMatchDarts(int dartsThrown)
    {
        if (_currentGame == null)
        {
            return;
        }

        _currentGame.request.darts_thrown = dartsThrown;
    }

    public void AddMatchStats(string stats)
    {
        if (_currentGame == null)
        {
            return;
        }

        _currentGame.request.match_stats = stats;
    }

	public void AddCricketBoard(PlayerCricketScore board)
	{
		if (_currentGame == null)
		{
			return;
		}

		if (_currentGame.request.cricket_scoreboard == null)
		{
			_currentGame.request.cricket_scoreboard = new CricketBoard();
		}

		_currentGame.request.cricket_scoreboard.cricket_scoreboard = board;
	}

	/// <summary>
	/// This will flag the current array ready to transmit
	/// </summary>
	public void TurnOver()
	{
		if (_currentGame == null)
		{
			return;
		}

		// The turn is saved as ready before the current game is dropped, so it stays queued for
		// sending even if the app closes.
		_currentGame.ReadyToSend = true;

		PlayerPrefs.SetString("SocialPendingTurns", JsonConvert.SerializeObject(_pendingTurns));

		_currentGame = null;
	}
		
	/// <summary>
	/// Get the list of darts for this game
	/// </summary>
	/// <returns>The turn for identifier.</returns>
	/// <param name="game_id">Game identifier.</param>
	public List<GameTurn> GetTurnForId(string game_id)
	{
		GameTurnRequest fetchedGame = _pendingTurns.FirstOrDefault(t => t.request.game_token == game_id);
		if (fetchedGame == null)
		{
			return null;
		}
		else
		{
			return fetchedGame.request.darts;
		}
	}

	/// <summary>
	/// Checks to see if the app has dumped it's memory for completed game ( but not yet sent data to the server )
	/// </summary>
	/// <returns><c>true</c>, if turn pending was ised, <c>false</c> otherwise.</returns>
	/// <param name="game_id">Game identifier.</param>
	public bool IsTurnPending(string game_id)
	{
		// The second check looks at every queued turn, not only the turn that matches game_id.
		if (_pendingTurns != null && _pendingTurns.Any(t => t.request.game_token == game_id) && _pendingTurns.Any(t => t.ReadyToSend))
		{
			return true;
		}
		else
		{
			return _lastSentGame != null && _lastSentGame.request.game_token == game_id;
		}
	}
		
	/// <summary>
	/// Network Management
	/// </summary>

	/// <summary>
	/// Inits the turn manager
	/// </summary>
	private void Init()
	{
		// An empty or missing saved value deserialises to null, and the check below replaces it
		// with an empty list.
		_pendingTurns = JsonConvert.DeserializeObject<List<GameTurnRequest>>(PlayerPrefs.GetString("SocialPendingTurns"));

		if (_pendingTurns == null)
		{
			_pendingTurns = new List<GameTurnRequest>();
		}

		_gamesForfeit = 0;

		// The handler unsubscribes itself once it runs, so quit matches are checked only on the
		// first login after launch.
		UserProfile.userLoggedIn += CheckForQuitMatches;
	}

	/// <summary>
	/// The state machine to manage turn transmission
	/// </summary>
	private void Update()
	{
		// States: 0 waits holdTime seconds, 1 checks the queue, 2 picks and sends a turn, 3 waits
		// for the server reply, 4 removes the turn that was sent.
		switch (_state)
		{
		case 0:
			{
				_currentTime += Time.deltaTime;
				if(_currentTime >= holdTime)
				{
					_currentTime = 0.0f;
					_state = 1;
				}
				break;
			}
		case 1:
			{
				if(_pendingTurns.Count > 0)
				{
					_state = 2;
				}
				else
				{
					_state = 0;
				}
				break;
			}
		case 2:
			{
				_lastUsableIndex = -1;

				FindPendingTurn();

				// determine if there is a game to send
				if(_lastUsableIndex == -1)
				{
					_state = 0;
				}
				else
				{
					// The index is kept so that state 4 removes this same entry. The list must not
					// change order while the request is in flight.
					_lastSentGame = _pendingTurns[_lastUsableIndex];
					_state = 3;
					StartCoroutine(NetworkEngine.Instance.SubmitTurn(_lastSentGame, SubmitTurnResponseHandler));
				}
				break;
			}
		case 3:
			{
				// waiting for the service to respond
				break;
			}
		case 4:
			{
				// This runs for success and for server errors. Either way, the turn is dropped
				// and never sent again.
				_pendingTurns.RemoveAt(_lastUsableIndex);
				_lastUsableIndex = -1;
				_lastSentGame = null;

				if(_pendingTurns.Count == 0)
				{
					// fake a refresh on the profile data
					SingletonMonoBehaviour<MenuManager>.Instance.RefreshPage(false);
				}

				_state = 1;
				break;
			}
		}
	}

	private void FindPendingTurn()
	{
		for(int i = 0; i < _pendingTurns.Count; i++)
		{
			if(_pendingTurns[i].ReadyToSend)
			{
				_lastUsableIndex = i;
				break;
			}
		}
	}
		
	private void CheckForQuitMatches()
	{
		UserProfile.userLoggedIn -= CheckForQuitMatches;

		// loop through all the turns, forfeit matches that aren't ready to send
		if(_pendingTurns.Count > 0)
		{
			foreach(GameTurnRequest turn in _pendingTurns)
			{
				// Unfinished turns that have at least one dart count as abandoned matches.
				// Unfinished turns with no darts are left alone.
				if(!turn.ReadyToSend && turn.request.darts.Count > 0)
				{
					_gamesForfeit++;

					_lastSentGame = turn;
					// State 3 stops the sender while quit and forfeit requests run. Each reply
					// handler calls this method again to handle the next match.
					_state = 3;

					// A first-turn match is quit, which may refund coins. A later turn is
					// forfeited.
					if(turn.request.sequence_number == 1)
					{
						StartCoroutine(NetworkEngine.Instance.QuitSocialGame( _lastSentGame.request.game_token, QuitSocialGameResponseHandler));
					}
					else
					{
						StartCoroutine(NetworkEngine.Instance.ForfeitSocialGame( _lastSentGame.request.game_token, ForfeitSocialGameResponseHandler));
					}
					// Only one request runs at a time. The foreach stops here because the list
					// changes when the reply arrives.
					break;
				}
			}
		}
		else
		{
			// The sender restarts only once the list is empty. While any unfinished turn without
			// darts remains queued, the sender stays paused.
			_state = 1;

			if(_gamesForfeit > 0)
			{
				SingletonMonoBehaviour<GameAnalytics>.Instance.LogEvent("QuitSocialGame", "App restart");

				if(_quitMoney > 0)
				{
					SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("Game/ForfeitTitle"),  
						string.Format(I2.Loc.ScriptLocalization.Get("General/QuitGamesQuit"), _gamesForfeit, _quitMoney), I2.Loc.ScriptLocalization.Get("General/OK"), () => {
							SIS.DBManager.IncreaseFunds("coins", _quitMoney);

							SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();

							_quitMoney = 0;

							SingletonMonoBehaviour<MenuManager>.Instance.ClosePopup(true);
						});
				}
				else
				{
					SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(I2.Loc.ScriptLocalization.Get("Game/ForfeitTitle"),  
						string.Format(I2.Loc.ScriptLocalization.Get("General/ForfeitGamesQuit"), _gamesForfeit), I2.Loc.ScriptLocalization.Get("General/OK"));
				}

				PlayerPrefs.SetString("SocialPendingTurns", JsonConvert.SerializeObject(_pendingTurns));
			}
		}
	}

	/// <summary>
	/// Callback for the service
	/// </summary>
	/// <param name="response">Response.</param>
	private void SubmitTurnResponseHandler(Response response)
	{
		if (!response.Error)
		{
            SubmitTurnResponse obj = JsonConvert.DeserializeObject<SubmitTurnResponse>(response.Body);

            if (obj.error.code == 0)
			{
                // Success
                UTNotifications.Manager.Instance.SetBadge(obj.response.pending_turns);

                _state = 4;	
			}
            else if (obj.error.code == 9000)
            {
                // Game already over
                // Don't resend
                _state = 4;
            }
            else
            {
                _state = 4;
            }
        }
        else
        {
			// A transport failure leaves the turn in the queue, so it is retried on the next pass.
			_state = 1;	
		}
	}

	/// <summary>
	/// Callback for closing app with a network game still in play
	/// </summary>
	/// <param name="response">Response.</param>
	private void ForfeitSocialGameResponseHandler(Response response)
	{
		// this executes async so some games may forfeit before a profile is even loaded
		if(!response.Error)
		{
			_pendingTurns.Remove(_lastSentGame);
		}

		CheckForQuitMatches();
	}

	/// <summary>
	/// Callback for closing app with a network game still in play and no turns played yet
	/// </summary>
	/// <param name="response">Response.</param>
	private void QuitSocialGameResponseHandler(Response response)
	{
		if(!response.Error)
		{
			QuitForfeitSocialGameResponse obj = JsonConvert.DeserializeObject<QuitForfeitSocialGameResponse>(response.Body);

			_pendingTurns.Remove(_lastSentGame);
			_quitMoney += obj.response.coins;
		}
		CheckForQuitMatches();
	}
}
