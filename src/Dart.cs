using UnityEngine;

/// <summary>
/// One thrown dart. It flies in game time from where it was thrown to its end point, lands there
/// (its "DartHinge" child marks the landing point) and reports the hit to the current game mode,
/// whose DartHit fills in Score, Number and BoardComponent.
/// </summary>
public class Dart : MonoBehaviour {
    public int Score { get; set; }
    public int Number { get; set; }
    public GameModeBase.BoardComponent BoardComponent { get; set; }

    public bool InFlight {
        get {
            return _flying;
        }
    }

    // Private.
    private int _dartNum;
    private Vector3 _start;
    private Vector3 _end;
    private float _flightDuration;
    private float _flightTimer;
    private bool _flying;

    /// <summary>
    /// Starts the flight; dartNum is the dart's index in its player's turn (0 to 2). A speed of 0
    /// or less lands the dart on the next frame.
    /// </summary>
    public void Throw(int dartNum, Vector3 start, Vector3 end, float speed) {
        _dartNum = dartNum;
        _start = start;
        _end = end;
        _flightDuration = speed > 0f ? Vector3.Distance(start, end) / speed : 0f;
        _flightTimer = 0f;
        _flying = true;

        transform.position = start;
    }

    /// <summary>
    /// The score shown for this dart once it has landed.
    /// </summary>
    public void SetDartScore(int score) {
        Score = score;
    }

    void Update() {
        if (!_flying) { return; }

        _flightTimer += Time.deltaTime;
        if (_flightTimer < _flightDuration) {
            float t = _flightTimer / _flightDuration;
            transform.position = _start + (_end - _start) * t;
            return;
        }

        Land();
    }

    private void Land() {
        _flying = false;
        transform.position = _end;

        // The mode scores the hit in the board plane; the board centre is at (0, BoardOffset).
        GameModeBase mode = GameModeManager.CurrentGameMode;
        if (mode != null) {
            mode.DartHit(_dartNum, new Vector2(_end.x, _end.y));
        }
    }
}
