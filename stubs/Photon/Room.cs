// Stand-in for Photon PUN classic: Room, the room the client is in (PhotonNetwork.room).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room
{
    public readonly string name;
    public readonly byte maxPlayers;
    public readonly Hashtable customProperties;
    internal int masterClientId;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    bool _open;

    internal Room(string name, byte maxPlayers, bool open, Hashtable customProperties)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
        _open = open;
        this.customProperties = customProperties;
    }

    /// <summary>A closed room stays listed for its players but no one else can join it.</summary>
    public bool open
    {
        get { return _open; }
        set
        {
            if (_open == value) return;
            _open = value;
            PhotonNetwork.SendRoomOpen(value);
        }
    }

    internal void SetOpenFromServer(bool value)
    {
        _open = value;
    }

    public override string ToString()
    {
        return string.Format("Room '{0}' {1}/{2} {3}", name, players.Count, maxPlayers, _open ? "open" : "closed");
    }
}
