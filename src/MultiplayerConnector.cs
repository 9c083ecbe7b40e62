/*
 * Wraps the Photon connection. Connect starts a settings-based connection, the master-server
 * callback marks the connector connected and joins a fixed SQL lobby, and joining a room copies
 * the current map queue entry into the environment and game mode managers for a realtime match.
 * The _connected and _playerInRoom flags are set and cleared only by these Photon callbacks and
 * Disconnect.
 */
using UnityEngine;

public class MultiplayerConnector : MonoBehaviour
{
	private bool _connected = false;
	private bool _playerInRoom = false;

	private static MultiplayerConnector instance;
	/// <summary>
	/// Finds a game object named MultiplayerConnector on first access, or creates one, then caches
	/// its component.
	/// </summary>
	public static MultiplayerConnector Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject MultiplayerConnector = GameObject.Find("MultiplayerConnector");

                if (MultiplayerConnector == null)
                {
                    MultiplayerConnector = new GameObject("MultiplayerConnector");
                    MultiplayerConnector.AddComponent<MultiplayerConnector>();
                }

                instance = MultiplayerConnector.GetComponent<MultiplayerConnector> ();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads the static instance field directly, so Instance must have been accessed before this
    /// property is read.
    /// </summary>
    public static bool IsConnected
    {
    	get
    	{
    		return !PhotonNetwork.offlineMode &&
                    PhotonNetwork.connectionState == ConnectionState.Connected &&
    				instance._connected;
    	}
    }

	public bool IsInRoom
    {
        get
        {
			return _playerInRoom;
		}
    }
	
	private static TypedLobby _lobby;
	public static TypedLobby Lobby
	{
        get
        {
        	if (_lobby == null) {
				_lobby = new TypedLobby("DartsMatchLobby", LobbyType.SqlLobby);
			}
			return _lobby;
		}
	}
	
	void Start ()
    {
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Does nothing unless fully disconnected. autoJoinLobby is turned off because
	/// OnConnectedToMaster joins Lobby itself.
	/// </summary>
	public void Connect ()
    {
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected) {
			return;
		}
		
		PhotonNetwork.autoJoinLobby = false;
		
		try {
			PhotonNetwork.ConnectUsingSettings("1.0");
		} catch {
			Debug.LogWarning("Couldn't connect to server");
		}
	}

	public void Disconnect ()
	{
		if (!PhotonNetwork.connected) {
			return;
		}
		
		_connected = false;
		PhotonNetwork.Disconnect();
	}

	/// <summary>
	/// Sets the player name and adds the player token as a custom property only if the key is
	/// absent.
	/// </summary>
	void OnConnectedToPhoton ()
	{
		PhotonNetwork.BackgroundTimeout = 5f;
		PhotonNetwork.playerName = SingletonMonoBehaviour<UserProfile>.Instance.Username;

		if (!PhotonNetwork.player.customProperties.ContainsKey("player_token"))
        {
			PhotonNetwork.player.customProperties.Add("player_token", SingletonMonoBehaviour<UserProfile>.Instance.PlayerToken);
		}
	}

	void OnConnectedToMaster ()
    {
		Debug.Log("OnConnectedToMaster");
		_connected = true;

		PhotonNetwork.JoinLobby(Lobby);
	}
	
	void OnJoinedLobby ()
	{
		Debug.Log("Joined Lobby");
    }

	void OnCreatedRoom ()
    {
		Debug.Log("OnCreatedRoom");
	}
	
	/// <summary>
	/// A room with no current map entry is left at once, and _playerInRoom stays false.
	/// </summary>
	void OnJoinedRoom ()
    {
		Debug.Log("OnJoinedRoom");

		MapQueueEntry entry = MapQueue.GetCurrentMap();

		if (entry.Equals(MapQueueEntry.None)) {
			PhotonNetwork.LeaveRoom();
			return;
		}

		EnvironmentManager.Instance.SelectedEnvironment = entry.Environment;
		GameModeManager.Instance.SelectedGameMode = entry.GameMode;
		GameModeManager.Instance.SelectedOpponentType = OpponentType.Realtime;
		GameModeManager.Instance.SelectedPlayerType = PlayerType.RealTime;

		_playerInRoom = true;
	}
	
	/// <summary>
	/// Only the master client can close the room to further joins.
	/// </summary>
	public void CloseRoom ()
	{
		if (PhotonNetwork.isMasterClient)
			PhotonNetwork.room.open = false;
	}

    void OnLeftRoom ()
    {
		_playerInRoom = false;
	}
	
	void OnLeftLobby ()
    {
		_playerInRoom = false;
	}

	void OnPhotonCreateRoomFailed ()
    {
		Debug.Log("OnPhotonCreateRoomFailed");
	}

    void OnPhotonJoinRoomFailed () 
    {
		Debug.Log("OnPhotonJoinRoomFailed");
	}

	void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
    {
		Debug.Log("Player Joined");
	}
	
	public void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
    {
		Debug.Log("Player Left");
        // PlayerLeft is forwarded only while a game is running.
        if (SingletonMonoBehaviour<MenuManager>.Instance.InGame) {
            SingletonMonoBehaviour<GameManager>.Instance.PlayerLeft();
        }
	}
}
