using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Live matchmaking in the SQL lobby: joins an open room whose venue (C0) and mode (C1) are among
/// the selected ones, and when none fits creates one through ServerOptions.CreateRoom with a map
/// queue of the selection. The search stays started once a room is found (a rematch reuses it)
/// until CancelMatchmaking.
/// </summary>
public class Matchmaking : MonoBehaviour
{
    List<EnvironmentType> _environments = new List<EnvironmentType>();
    List<GameMode> _modes = new List<GameMode>();

    bool _started = false;
    int _players;

    public void SetEnvironmentSelection(EnvironmentType environment, bool selected)
    {
        _environments.Remove(environment);

        if (selected)
        {
            _environments.Add(environment);
        }
    }

    public void SetModeSelection(GameMode mode, bool selected)
    {
        _modes.Remove(mode);

        if (selected)
        {
            _modes.Add(mode);
        }
    }

    public bool IsMatchmakingStarted()
    {
        return _started;
    }

    /// <summary>
    /// Does nothing (the caller tries again) while the last room is still being left or nothing is
    /// selected.
    /// </summary>
    public void StartMatchmaking(int players)
    {
        if (_started || PhotonNetwork.room != null)
        {
            return;
        }

        if (_environments.Count == 0 || _modes.Count == 0)
        {
            Debug.LogWarning("Matchmaking needs a venue and a mode selected");
            return;
        }

        _players = players;

        _started = PhotonNetwork.JoinRandomRoom(null, (byte)players, MatchmakingMode.FillRoom, MultiplayerConnector.Lobby, GetLobbyFilter());
    }

    public void CancelMatchmaking()
    {
        if (!_started)
        {
            return;
        }

        _started = false;

        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    /// <summary>
    /// The SQL lobby filter, e.g. "C0 = 1 AND C1 = 0", or with several selected
    /// "(C0 = 1 OR C0 = 3) AND C1 = 0".
    /// </summary>
    string GetLobbyFilter()
    {
        List<int> environments = new List<int>();
        foreach (EnvironmentType environment in _environments)
        {
            environments.Add((int)environment);
        }

        List<int> modes = new List<int>();
        foreach (GameMode mode in _modes)
        {
            modes.Add((int)mode);
        }

        return string.Format("{0} AND {1}", GetFilterClause(RoomProperty.Environment, environments), GetFilterClause(RoomProperty.GameMode, modes));
    }

    string GetFilterClause(string key, List<int> values)
    {
        string clause = string.Empty;

        foreach (int value in values)
        {
            if (clause.Length > 0)
            {
                clause += " OR ";
            }
            clause += string.Format("{0} = {1}", key, value);
        }

        return values.Count > 1 ? "(" + clause + ")" : clause;
    }

    void OnPhotonRandomJoinFailed()
    {
        if (!_started)
        {
            return;
        }

        // Nothing fits, so this player opens a room for the selection; the room name is the
        // live game's token.
        List<MapQueueEntry> entries = new List<MapQueueEntry>();
        foreach (EnvironmentType environment in _environments)
        {
            foreach (GameMode mode in _modes)
            {
                entries.Add(new MapQueueEntry() { Environment = environment, GameMode = mode });
            }
        }

        ServerOptions.CreateRoom(System.Guid.NewGuid().ToString("N"), MapQueue.CreateMapQueue(entries), _players);
    }

    void OnPhotonCreateRoomFailed()
    {
        // The caller starts a new search.
        _started = false;
    }

    void OnJoinedRoom()
    {
        // Cancelled while the join was on its way.
        if (!_started)
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    void OnDisconnectedFromPhoton()
    {
        _started = false;
    }
}

// LiveMatchmakeMenuManager.cs names this namespace in a using directive; nothing of it is used.
namespace DartsDBPro.Core { }
