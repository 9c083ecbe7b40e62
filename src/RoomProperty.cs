/*
 * Defines short key strings for Photon room custom properties, shared between room creation and
 * the code that reads room state.
 */
using System;

public class RoomProperty
{
	public const string MapQueue = "MQ";
	public const string MapIndex = "MI";
	public const string Environment = "C0";
	public const string GameMode = "C1";
	public const string SkillLevel = "C2";
	public const string StartPlayer = "C3";
}
