using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for everyone who throws at the board: holds the darts of the current turn, counts the
/// darts thrown in the turn and in the match, and keeps the legs and sets won. The game mode calls
/// TurnUpdate every frame while it is this player's turn; the turn's darts stay on the board until
/// the mode calls CleanUpDarts, which also starts the next turn's count from zero.
/// </summary>
public abstract class PlayerBase : MonoBehaviour {
    /// <summary>
    /// The modes score dartNum 0 to 2 and end the turn on the third dart at the latest.
    /// </summary>
    protected const int DartsPerTurn = 3;

    /// <summary>
    /// Where thrown darts start from: in front of the board, towards the camera. FlightTime is the
    /// time in game seconds a dart takes to reach the board.
    /// </summary>
    public Vector3 ThrowPosition = new Vector3(0f, 16f, -8f);
    public float FlightTime = 0.3f;

    public int DartsThrown {
        get {
            return _dartsThrown;
        }
    }
    public int MatchDartsThrown {
        get {
            return _matchDartsThrown;
        }
    }
    public int LegsWon { get; set; }
    public int SetsWon { get; set; }

    // Protected.
    protected List<Dart> _darts = new List<Dart>(DartsPerTurn);
    protected int _dartsThrown;
    protected int _matchDartsThrown;
    private bool _touchStarted;

    /// <summary>
    /// Called by the game mode each frame of this player's turn.
    /// </summary>
    public abstract void TurnUpdate();

    /// <summary>
    /// The darts of the current turn in throwing order, so index dartNum is the dart a mode's
    /// DartHit is scoring.
    /// </summary>
    public List<Dart> Darts() {
        return _darts;
    }

    /// <summary>
    /// Takes the last dart of the turn back off the board; it no longer counts as thrown.
    /// </summary>
    public virtual void RemoveDart() {
        if (_darts.Count == 0) { return; }

        Dart dart = _darts[_darts.Count - 1];
        _darts.RemoveAt(_darts.Count - 1);
        if (dart != null) { Destroy(dart.gameObject); }

        _dartsThrown--;
        _matchDartsThrown--;
    }

    /// <summary>
    /// Removes the turn's darts from the board. The next dart thrown is dart 0 of a new turn.
    /// </summary>
    public virtual void CleanUpDarts() {
        foreach (Dart dart in _darts) {
            if (dart != null) { Destroy(dart.gameObject); }
        }

        _darts.Clear();
        _dartsThrown = 0;
    }

    /// <summary>
    /// A player may throw while the turn has darts left, the last dart has landed and no overlay
    /// (pause screen, help, chat menu) covers the game.
    /// </summary>
    protected bool CanThrow() {
        if (_dartsThrown >= DartsPerTurn) { return false; }
        if (_darts.Count > 0 && _darts[_darts.Count - 1] != null && _darts[_darts.Count - 1].InFlight) { return false; }
        if (GameManager.Instance != null && GameManager.Instance.OverlayVisible) { return false; }

        return true;
    }

    /// <summary>
    /// The touch gesture of this device's user: the button goes down, then is released over the
    /// aimed point, where a dart is thrown (no scatter). Returns true on that throw, with where it
    /// started and landed and its speed.
    /// </summary>
    protected bool ThrowFromGesture(out Vector3 start, out Vector3 aim, out float speed) {
        start = ThrowPosition;
        aim = Vector3.zero;
        speed = 0f;

        if (!CanThrow()) {
            _touchStarted = false;
            return false;
        }
        if (Input.GetMouseButtonDown(0)) {
            _touchStarted = true;
            return false;
        }
        if (!_touchStarted || !Input.GetMouseButtonUp(0)) {
            return false;
        }
        _touchStarted = false;

        Camera cam = Camera.main;
        if (cam == null) { return false; }

        // The screen depth is the camera's distance to the board plane, so a perspective camera
        // maps onto the board as well.
        Vector3 screenPoint = Input.mousePosition;
        screenPoint.z = Mathf.Abs(cam.transform.position.z);

        Vector3 worldPoint = cam.ScreenToWorldPoint(screenPoint);
        aim = new Vector3(worldPoint.x, worldPoint.y, 0f);
        speed = SpeedFor(start, aim);
        ThrowDart(start, aim, speed);
        return true;
    }

    /// <summary>
    /// Speed that takes a dart from start to end in FlightTime.
    /// </summary>
    protected float SpeedFor(Vector3 start, Vector3 end) {
        return FlightTime > 0f ? Vector3.Distance(start, end) / FlightTime : 0f;
    }

    /// <summary>
    /// Creates the dart object (a "Dart" with its "DartHinge" child), counts it as thrown and sends
    /// it from start to end at speed (world units per second). It reports its landing to the mode.
    /// </summary>
    protected Dart ThrowDart(Vector3 start, Vector3 end, float speed) {
        GameObject dartObject = new GameObject("Dart");
        GameObject hinge = new GameObject("DartHinge");
        hinge.transform.SetParent(dartObject.transform, false);
        dartObject.transform.SetParent(transform, false);

        Dart dart = dartObject.AddComponent<Dart>();

        int dartNum = _dartsThrown;
        _darts.Add(dart);
        _dartsThrown++;
        _matchDartsThrown++;

        dart.Throw(dartNum, start, end, speed);
        return dart;
    }
}
