/*
 * Pairs an environment with a game mode to identify one map queue entry, and compares entries by
 * both fields. None uses the Count member of each enum as the marker for no entry.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public struct MapQueueEntry
{
	public EnvironmentType Environment;
	public GameMode GameMode;

    public static MapQueueEntry None { get { return new MapQueueEntry() { Environment = EnvironmentType.Count, GameMode = GameMode.Count }; } }

	public override bool Equals(object obj)
    {
		if (obj is MapQueueEntry) {
			MapQueueEntry entry = (MapQueueEntry)obj;
			return Environment == entry.Environment && GameMode == entry.GameMode;
		}
		return false;
    }
    public override int GetHashCode()
    {
		// Sums the two hash codes, so entries that are equal always hash alike.
		return Environment.GetHashCode() + GameMode.GetHashCode();
	}
	public override string ToString() {
		return string.Format("{0} ({1})", Environment, GameMode);
	}
}
