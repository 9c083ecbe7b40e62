using UnityEngine;

/// <summary>
/// The computer opponent. After a short think it asks the current mode where to aim
/// (GetAIShot), turns that number and ring into a board point and throws with a scatter. The
/// scatter shrinks with the selected opponent's rank, from the Pilot (widest) to the Boss.
/// </summary>
public class AIPlayer : PlayerBase {
    /// <summary>
    /// Spread (standard deviation, in board units) of the weakest and the strongest opponent.
    /// </summary>
    public float WeakestScatter = 0.3f;
    public float StrongestScatter = 0.07f;
    /// <summary>
    /// Game seconds before each dart.
    /// </summary>
    public float ThinkTime = 1f;

    // Dartboard numbers in clockwise order, starting from 20 at the top, as GameModeBase.GetDartRing.
    private static readonly int[] _ringAry = { 20, 1, 18, 4, 13, 6, 10, 15, 2, 17, 3, 19, 7, 16, 8, 11, 14, 9, 12, 5 };

    private float _thinkTimer;

    public override void TurnUpdate() {
        if (!CanThrow()) { return; }

        _thinkTimer += Time.deltaTime;
        if (_thinkTimer < ThinkTime) { return; }
        _thinkTimer = 0f;

        // The modes leave the aim alone when nothing suits, so start from treble 20.
        int aimNumber = 20;
        GameModeBase.BoardComponent aimComponent = GameModeBase.BoardComponent.ComponentTripleRing;
        GameModeManager.CurrentGameMode.GetAIShot(this, ref aimNumber, ref aimComponent);

        Vector3 aim = GetBoardPoint(aimNumber, aimComponent);

        float scatter = GetScatter();
        float dx, dy;
        Gaussian(out dx, out dy);
        Vector3 end = new Vector3(aim.x + dx * scatter, aim.y + dy * scatter, 0f);

        Vector3 start = ThrowPosition;
        ThrowDart(start, end, SpeedFor(start, end));
    }

    /// <summary>
    /// The centre of a number's segment in the given ring, in world coordinates. The radius is the
    /// middle of the band GameModeBase.GetDartComponent gives that component (wires included); the
    /// angle inverts GameModeBase.GetDartRing, so the point scores as aimed.
    /// </summary>
    private static Vector3 GetBoardPoint(int number, GameModeBase.BoardComponent component) {
        float radius;
        switch (component) {
            case GameModeBase.BoardComponent.ComponentDoubleBull: {
                return new Vector3(0f, GameModeBase.BoardOffset, 0f);
            }
            case GameModeBase.BoardComponent.ComponentBull: {
                radius = ((GameModeBase.BoardBullInner + GameModeBase.BoardWireWidth) + (GameModeBase.BoardBullOuter + GameModeBase.BoardWireWidth)) / 2f;
                // Any point of the ring is a bull; aim straight up.
                return new Vector3(0f, GameModeBase.BoardOffset + radius, 0f);
            }
            case GameModeBase.BoardComponent.ComponentTripleRing: {
                radius = ((GameModeBase.BoardTripleInner + GameModeBase.BoardWireWidth) + (GameModeBase.BoardTripleOuter - GameModeBase.BoardWireWidth)) / 2f;
                break;
            }
            case GameModeBase.BoardComponent.ComponentDoubleRing: {
                radius = ((GameModeBase.BoardDoubleInner + GameModeBase.BoardWireWidth) + (GameModeBase.BoardDoubleOuter + GameModeBase.BoardWireWidth)) / 2f;
                break;
            }
            default: {
                // Single: the wide band between the treble and double rings.
                radius = ((GameModeBase.BoardTripleOuter - GameModeBase.BoardWireWidth) + (GameModeBase.BoardDoubleInner + GameModeBase.BoardWireWidth)) / 2f;
                break;
            }
        }

        int index = System.Array.IndexOf(_ringAry, number);
        if (index < 0) { index = 0; }

        // GetDartRing: index = (int)(20 - angle / 2π * 20) with angle = atan2 + 3π/2 - π/20, so the
        // middle of segment index lies at angle = (20 - (index + 0.5)) / 20 * 2π.
        float angle = (20f - (index + 0.5f)) / 20f * 2f * Mathf.PI;
        angle -= Mathf.PI + (Mathf.PI / 2f) - (Mathf.PI / 20f);

        return new Vector3(radius * Mathf.Cos(angle), GameModeBase.BoardOffset + radius * Mathf.Sin(angle), 0f);
    }

    /// <summary>
    /// The selected opponent's rank runs from pilot (weakest) to boss (strongest).
    /// </summary>
    private float GetScatter() {
        OpponentProfile opponent = GameModeManager.Instance.SelectedOpponent;
        int rank = opponent == null ? (int)OpponentNamesEnum.pilot : (int)opponent.AIName;

        float t = (float)(rank - (int)OpponentNamesEnum.pilot) / (float)((int)OpponentNamesEnum.boss - (int)OpponentNamesEnum.pilot);
        if (t < 0f) { t = 0f; }
        if (t > 1f) { t = 1f; }

        return WeakestScatter + (StrongestScatter - WeakestScatter) * t;
    }

    /// <summary>
    /// Two independent standard normal values (Box-Muller).
    /// </summary>
    private static void Gaussian(out float x, out float y) {
        float u1 = Mathf.Max(Random.value, 1e-7f);
        float u2 = Random.value;

        float r = Mathf.Sqrt(-2f * Mathf.Log(u1));
        x = r * Mathf.Cos(2f * Mathf.PI * u2);
        y = r * Mathf.Sin(2f * Mathf.PI * u2);
    }
}
