// Stand-in for Photon PUN classic: the connection states PhotonNetwork.connectionState reports.
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected
}
