// Stand-in for Photon PUN classic: RoomOptions, TypedLobby, LobbyType and MatchmakingMode.
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    /// <summary>Keys of customRoomProperties that the lobby lists (and an SQL lobby filters on).</summary>
    public string[] customRoomPropertiesForLobby = new string[0];
}

public enum LobbyType
{
    Default = 0,
    SqlLobby = 2
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    public override string ToString()
    {
        return string.Format("lobby '{0}' ({1})", Name, Type);
    }
}

/// <summary>How JoinRandomRoom picks among the rooms that fit.</summary>
public enum MatchmakingMode
{
    FillRoom = 0
}
