using UnityEngine;

/// <summary>
/// The person at this device. A throw is the touch gesture read from Input: press, then release
/// over the point to aim at; the dart lands where it was aimed. In a turn-based game
/// (SocialPlayer) every throw is also recorded for the turn sent to the server.
/// </summary>
public class UserPlayer : PlayerBase {
    public bool SocialPlayer;

    public override void TurnUpdate() {
        Vector3 start, aim;
        float speed;
        if (!ThrowFromGesture(out start, out aim, out speed)) { return; }

        // Recorded while the dart flies: the mode may end and submit the turn when it lands.
        if (SocialPlayer) {
            SocialTurnManager.Instance.AddDart(start, aim, speed);
            SocialTurnManager.Instance.AddMatchDarts(MatchDartsThrown);
        }
    }
}
