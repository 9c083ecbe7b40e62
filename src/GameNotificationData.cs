/*
 * Holds one notification's fields, filled by JSON deserialization in NotificationManager.
 */
using UnityEngine;

public class GameNotificationData
{
	public string guid {get; set;}
	public string message {get; set;}
	public string type {get; set;}
	public string avatar {get; set;}
	public int prize {get; set;}
}
