// Stand-in for Photon PUN classic: PhotonPlayer, one player (actor) of the room.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    /// <summary>Actor number in the current room; -1 while not in a room.</summary>
    public int ID { get; internal set; }
    public readonly bool isLocal;
    public string name;
    /// <summary>
    /// The local player's properties are sent with each create/join, so set them before joining.
    /// </summary>
    public Hashtable customProperties = new Hashtable();

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        this.name = name;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, name);
    }
}
