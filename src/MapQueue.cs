using System.Collections.Generic;

/// <summary>
/// The map queue of a live room: the venue and mode of each match in the room, kept in the room
/// property RoomProperty.MapQueue as "environment:mode" enum values joined by commas (e.g. "0:0"
/// or "1:0,3:2"), with the current position in RoomProperty.MapIndex.
/// </summary>
public static class MapQueue
{
    public static string CreateMapQueue(List<MapQueueEntry> entries)
    {
        string mapQueue = string.Empty;

        foreach (MapQueueEntry entry in entries)
        {
            if (mapQueue.Length > 0)
            {
                mapQueue += ",";
            }
            mapQueue += string.Format("{0}:{1}", (int)entry.Environment, (int)entry.GameMode);
        }

        return mapQueue;
    }

    /// <summary>
    /// The entry at the joined room's map index, or MapQueueEntry.None outside a room or when the
    /// room has no map queue.
    /// </summary>
    public static MapQueueEntry GetCurrentMap()
    {
        if (PhotonNetwork.room == null)
        {
            return MapQueueEntry.None;
        }

        object mapQueue = PhotonNetwork.room.customProperties[RoomProperty.MapQueue];
        object mapIndex = PhotonNetwork.room.customProperties[RoomProperty.MapIndex];

        if (mapQueue == null || mapIndex == null)
        {
            return MapQueueEntry.None;
        }

        return GetSingleEntryInMapQueue(mapQueue.ToString(), System.Convert.ToInt32(mapIndex));
    }

    /// <summary>
    /// MapQueueEntry.None when the index is outside the queue or the entry does not name a known
    /// venue and mode.
    /// </summary>
    public static MapQueueEntry GetSingleEntryInMapQueue(string mapQueue, int index)
    {
        if (string.IsNullOrEmpty(mapQueue))
        {
            return MapQueueEntry.None;
        }

        string[] entries = mapQueue.Split(',');

        if (index < 0 || index >= entries.Length)
        {
            return MapQueueEntry.None;
        }

        string[] parts = entries[index].Split(':');
        int environment, gameMode;

        if (parts.Length != 2 || !int.TryParse(parts[0], out environment) || !int.TryParse(parts[1], out gameMode))
        {
            return MapQueueEntry.None;
        }

        if (environment < 0 || environment >= (int)EnvironmentType.Count || gameMode < 0 || gameMode >= (int)GameMode.Count)
        {
            return MapQueueEntry.None;
        }

        return new MapQueueEntry() { Environment = (EnvironmentType)environment, GameMode = (GameMode)gameMode };
    }
}
