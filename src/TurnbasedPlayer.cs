using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The turn-based opponent. Its turn replays the darts it threw on its own device (Turns, from
/// the server's turn_data): each flies from where it was thrown to where it landed at the
/// recorded speed, one after another, and the mode scores them as they land.
/// </summary>
public class TurnbasedPlayer : PlayerBase {
    public List<GameTurn> Turns;

    /// <summary>
    /// Game seconds before each replayed dart.
    /// </summary>
    public float ReplayDelay = 1f;

    // Private.
    private int _nextTurn;
    private float _replayTimer;
    private bool _turnClosed;

    public override void TurnUpdate() {
        if (!CanThrow()) { return; }

        if (Turns == null || _nextTurn >= Turns.Count) {
            // Every recorded dart has landed and the mode has not ended the turn: it ends as a
            // turn cut short does, through the mode's TimeUp.
            if (!_turnClosed) {
                _turnClosed = true;
                GameModeManager.CurrentGameMode.TimeUp();
            }
            return;
        }

        _replayTimer += Time.deltaTime;
        if (_replayTimer < ReplayDelay) { return; }
        _replayTimer = 0f;

        GameTurn turn = Turns[_nextTurn];
        _nextTurn++;

        ThrowDart(turn.StartPos, turn.EndPos, turn.speed);
    }
}
