using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One dart of a turn-based turn: where it was thrown from, where it landed and its speed (world
/// units per second). Sent in GameTurnRequestDetail.darts and read back as the opponent's
/// TurnsDetails.turn_data. The points are kept as plain numbers so the JSON is flat:
/// {"start_x":0.0,"start_y":16.0,"start_z":-8.0,"end_x":0.0,"end_y":18.32,"end_z":0.0,"speed":27.2}.
/// </summary>
[System.Serializable]
public class GameTurn
{
    public GameTurn()
    {
    }

    public GameTurn(Vector3 startPos, Vector3 endPos, float speed)
    {
        start_x = startPos.x;
        start_y = startPos.y;
        start_z = startPos.z;
        end_x = endPos.x;
        end_y = endPos.y;
        end_z = endPos.z;
        this.speed = speed;
    }

    public float start_x { get; set; }
    public float start_y { get; set; }
    public float start_z { get; set; }
    public float end_x { get; set; }
    public float end_y { get; set; }
    public float end_z { get; set; }
    public float speed { get; set; }

    [JsonIgnore]
    public Vector3 StartPos
    {
        get { return new Vector3(start_x, start_y, start_z); }
    }

    [JsonIgnore]
    public Vector3 EndPos
    {
        get { return new Vector3(end_x, end_y, end_z); }
    }
}
