/*
 * Lists the environments and modes offered online, and creates a Photon room whose custom
 * properties hold the whole map queue string, index 0 and the first entry's environment and game
 * mode. Only the environment and game mode keys are exposed to the lobby, which lets SQL lobby
 * matchmaking filter on them.
 */
using ExitGames.Client.Photon;

public class ServerOptions
{
    public static EnvironmentType[] AvailableEnvironments = new EnvironmentType[]
    {
        EnvironmentType.StandardPub,
        EnvironmentType.IrishPub,
		EnvironmentType.GracelandBar,
		EnvironmentType.Rome,
		EnvironmentType.Beijing
    };
    
    public static GameMode[] AvailableModes = new GameMode[]
    {
        GameMode.GameModeX01,
        GameMode.GameModeClock,
        GameMode.GameModeCricket
    };

    public static void CreateRoom(string name, string mapQueueString, int maxPlayers = 2)
    {
		// The room starts on entry 0, which matches the MapIndex value stored below.
		MapQueueEntry entry = MapQueue.GetSingleEntryInMapQueue(mapQueueString, 0);

		RoomOptions theOptions = new RoomOptions();
		theOptions.maxPlayers = (byte)maxPlayers;
		theOptions.customRoomProperties = new Hashtable();

		theOptions.customRoomProperties.Add(RoomProperty.MapQueue, mapQueueString);
		theOptions.customRoomProperties.Add(RoomProperty.MapIndex, 0);
		theOptions.customRoomProperties.Add(RoomProperty.Environment, entry.Environment);
		theOptions.customRoomProperties.Add(RoomProperty.GameMode, entry.GameMode);
		// StartPlayer begins at 0. No SkillLevel property is added here.
		theOptions.customRoomProperties.Add(RoomProperty.StartPlayer, 0);

		theOptions.customRoomPropertiesForLobby = new string[2] {RoomProperty.Environment, RoomProperty.GameMode};
		PhotonNetwork.CreateRoom(name, theOptions, MultiplayerConnector.Lobby);
    }
}
