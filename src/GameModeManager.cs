/*
 * Holds the match settings in one persistent GameModeManager and owns the game-mode components on
 * its GameObject, which Awake registers under their GetGameModeType. The selected mode is set up
 * through InitialiseSelectedGameMode, then InitialisePlayers creates the player and then the
 * opponent through that mode. Cricket's Create* methods index lists its Setup fills, so setup must
 * come first. TurnOver and ShowWinner send the end of a turn or match through SocialTurnManager in
 * turn-based games and otherwise to GameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class GameModeManager : MonoBehaviour
{
	public GameObject StandardBoardPrefab;
	public GameObject ClockBoardPrefab;
	public GameObject SegmentHighlightPrefab;
	
	public static GameModeManager Instance;
	public GameMode SelectedGameMode;
	public PlayerType SelectedPlayerType;
	public OpponentType SelectedOpponentType;
	public OpponentProfile SelectedOpponent;

    public TurnsDetails CurrentTurnDetails;

	public bool IsTournament { get; set; }

	public bool IsRanked { get; set; }

	public bool TutorialMode { get; set; }

	public bool IsRematch { get; set; }
	public int LegsRequired;
	public int SetsRequired;
	public int Prize;
	public int WonXP;
	public int LossXP;
    public string IAPNameForRematch;

	private Dictionary<GameMode, GameModeBase> _gameModes;

    public static GameModeBase CurrentGameMode
    {
        get
        {
            if (Instance == null)
                return null;

            return Instance.GetCurrentGameMode();
        }
    }

	/// <summary>
	/// The first instance survives scene loads and becomes Instance; later copies destroy their
	/// GameObject.
	/// </summary>
	private void Awake()
	{
		if (Instance == null) 
		{
			DontDestroyOnLoad (gameObject);
			Instance = this;
		} 
		else
		{ 
			Destroy(gameObject); 
		}
		
		FindGameModes();
	}
	
	/// <summary>
	/// Throws KeyNotFoundException if no component registered that mode.
	/// </summary>
	public GameModeBase GetGamemode(GameMode mode)
	{
		return _gameModes[mode];
	}
	
	public GameModeBase GetCurrentGameMode()
	{
		return GetGamemode(SelectedGameMode);
	}
	
	/// <summary>
	/// Each game-mode component on this GameObject is stored under its own GetGameModeType; two
	/// components reporting the same mode make Dictionary.Add throw.
	/// </summary>
	private void FindGameModes()
	{
		_gameModes = new Dictionary<GameMode, GameModeBase>();
		
		GameModeBase[] gameModes = GetComponents<GameModeBase>();
		
		foreach(GameModeBase mode in gameModes)
		{
			_gameModes.Add(mode.GetGameModeType(), mode);
		}
	}

    public void InitialiseSelectedGameMode(int starterPlayer)
    {
        _gameModes[SelectedGameMode].Setup(starterPlayer);
    }

    public void InitialisePlayers()
	{
        AdManager.RequestInterstitialAd();

		if (SelectedPlayerType == PlayerType.Local) 
		{
            GetCurrentGameMode().CreateLocalPlayer();

             SingletonMonoBehaviour<AdManager>.Instance.LocalGamesPlayed += 1;

        } 
        else if (SelectedPlayerType == PlayerType.RealTime)
        {
            GetCurrentGameMode().CreateLivePlayer();

            SingletonMonoBehaviour<AdManager>.Instance.LiveGamesPlayed += 1;
        }
        else if (SelectedPlayerType == PlayerType.Turnbased)
        {
            GetCurrentGameMode().CreateTurnbasedPlayer();
            SingletonMonoBehaviour<AdManager>.Instance.SocialGamesPlayed += 1;
        }

		// For any other opponent type nothing is created here.
		if (SelectedOpponentType == OpponentType.Local) 
		{
            GetCurrentGameMode().CreateLocalOpponent();
		} 
		else if (SelectedOpponentType == OpponentType.AI) 
		{
            GetCurrentGameMode().CreateAIOpponent();
		}
        else if (SelectedOpponentType == OpponentType.Turnbased) 
        {
            GetCurrentGameMode().CreateTurnbasedOpponent();
        }
    }
	
	public void Teardown()
	{
		_gameModes[SelectedGameMode].TearDown ();
		
		GameObject gameWorld = GameObject.Find ("GameWorld");
		if(gameWorld != null)
		{
			Destroy(gameWorld);
		}
	}

	/// <summary>
	/// Recording stops at every turn end. A turn-based match takes the social path only while the
	/// current mode's UserIsPlayer is true; otherwise GameManager ends the turn directly.
	/// </summary>
	public void TurnOver(bool special = false)
	{
        Everyplay.StopRecording();

        if (SelectedOpponentType == OpponentType.Turnbased && GetCurrentGameMode().UserIsPlayer)
        {
            SocialTurnManager.Instance.TurnOver();
            SingletonMonoBehaviour<GameManager>.Instance.SocialTurnOver(special);
        }
        else
        {
            SingletonMonoBehaviour<GameManager>.Instance.TurnOver(special);
        }
	}

	public void ShowWinner()
	{
        if (SelectedOpponentType == OpponentType.Turnbased)
        {
            // A turn-based match is marked complete before its final turn is submitted.
            SocialTurnManager.Instance.MarkComplete( );
            SocialTurnManager.Instance.TurnOver();
        }

        SingletonMonoBehaviour<GameManager>.Instance.ShowWinner();
	}

	public RemotePlayer GetRemotePlayer()
	{
		// The cast throws InvalidCastException if UserPlayer is not a RemotePlayer.
		return (RemotePlayer)CurrentGameMode.UserPlayer;
	}
}
