/*
 * Builds a two-player comparison table of stat rows, with one subclass per game type. SetupStats
 * clears every container. Each subclass then casts both stats objects to its own type and adds
 * rows in a fixed order to page 0, each with both values, a localized label and a marker on the
 * better side. Ratio stats use -1 when a player has no attempts, so that player loses the
 * comparison and shows "-". A score row is added only when score1 is 0 or more.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public abstract class BaseStatsControl : MonoBehaviour
{ 
    /// <summary>
    /// Picks which player's marker a row shows; Equal hides both markers.
    /// </summary>
    public enum StatCompare { P1Higher, P2Higher, Equal };

    /// <summary>
    /// Each instance must carry a StatsItem, whose Text fields and markers CreateStat fills.
    /// </summary>
    public GameObject StatPrefab;
    /// <summary>
    /// One container per page, selected by CreateStat's pageIndex; every row built here goes to
    /// index 0.
    /// </summary>
    public RectTransform[] Containers;

    /// <summary>
    /// Overrides call this first, so old rows are removed before new ones are added. The score
    /// defaults of -1 mean no score row.
    /// </summary>
    public virtual void SetupStats(BaseStats player1, BaseStats player2, int score1 = -1, int score2 = -1)
    {
        ClearStats();
    }

    protected void CreateStat(int pageIndex, string player1Stat, string player2Stat, string description, StatCompare player1Higher)
    {
        // SetParent with false keeps the prefab's local position, rotation and scale under the
        // container rather than its world placement.
        StatsItem stat = Instantiate(StatPrefab).GetComponent<StatsItem>();
        stat.transform.SetParent(Containers[pageIndex].transform, false);
        stat.Description.text = description;

        stat.Player1Stat.text = player1Stat;
        stat.Player2Stat.text = player2Stat;

        // At most one marker is active, and Equal leaves both off.
        stat.Player1Higher.SetActive(player1Higher == StatCompare.P1Higher);
        stat.Player2Higher.SetActive(player1Higher == StatCompare.P2Higher);
    }

    protected void ClearStats()
    {
        // Destroy is deferred to the end of the frame, so removed rows stay in the hierarchy
        // briefly, next to the rows added right after.
        foreach (RectTransform container in Containers)
        {
            foreach (Transform trans in container)
            {
                Destroy(trans.gameObject);
            }
        }
    }
}

public class ClockStatsControl : BaseStatsControl
{
    public override void SetupStats(BaseStats player1, BaseStats player2, int score1 = -1, int score2 = -1)
    {
        base.SetupStats(player1, player2);

        // Direct casts throw InvalidCastException if the stats passed in are not ClockStats.
        ClockStats clock1 = (ClockStats)player1;
        ClockStats clock2 = (ClockStats)player2;

        StatCompare higher;

        // Score
        if (score1 > -1)
        {
            // A higher score is marked better here; for example, 12 against 9 marks player 1.
            higher = (score1 == score2 ? StatCompare.Equal : (score1 > score2 ? StatCompare.P1Higher : StatCompare.P2Higher));
            CreateStat(0, score1.ToString(), score2.ToString(), ScriptLocalization.Get("General/Score"), higher);
        }

        // Darts Per Target
        float p1DartsPerTarget = clock1.DartsThrown > 0 ? (float)clock1.DartsOnTarget / (float)clock1.DartsThrown : -1f;
        float p2DartsPerTarget = clock2.DartsThrown > 0 ? (float)clock2.DartsOnTarget / (float)clock2.DartsThrown : -1f;

        higher = (p1DartsPerTarget == p2DartsPerTarget ? StatCompare.Equal : (p1DartsPerTarget > p2DartsPerTarget ? StatCompare.P1Higher : StatCompare.P2Higher));
        // Display uses the same DartsThrown test as the ratio, so -1 is never printed, only "-".
        string dartsPerTarget1 = clock1.DartsThrown > 0 ? String.Format("{0:0.00}", p1DartsPerTarget) : "-";
        string dartsPerTarget2 = clock2.DartsThrown > 0 ? String.Format("{0:0.00}", p2DartsPerTarget) : "-";

        CreateStat(0, dartsPerTarget1, dartsPerTarget2, ScriptLocalization.Get("ClockGame/DartsPerTarget"), higher);

        // Perfect Clocks
        higher = (clock1.PerfectGames == clock2.PerfectGames ? StatCompare.Equal : (clock1.PerfectGames > clock2.PerfectGames ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, clock1.PerfectGames.ToString(), clock2.PerfectGames.ToString(), ScriptLocalization.Get("ClockGame/PerfectClock"), higher);

        // Add some blanks
        CreateStat(0, string.Empty, string.Empty, string.Empty, StatCompare.Equal);
        CreateStat(0, string.Empty, string.Empty, string.Empty, StatCompare.Equal);
        CreateStat(0, string.Empty, string.Empty, string.Empty, StatCompare.Equal);
    }
}

public class CricketStatsControl : BaseStatsControl
{
    public override void SetupStats(BaseStats player1, BaseStats player2, int score1 = -1, int score2 = -1)
    {
        base.SetupStats(player1, player2, score1, score2);

        // Both casts throw if the stats passed in are not CricketStats.
        CricketStats cricket1 = (CricketStats)player1;
        CricketStats cricket2 = (CricketStats)player2;

        StatCompare higher;

        // Score
        if (score1 > -1)
        {
            higher = (score1 == score2 ? StatCompare.Equal : (score1 > score2 ? StatCompare.P1Higher : StatCompare.P2Higher));
            CreateStat(0, score1.ToString(), score2.ToString(), ScriptLocalization.Get("General/Score"), higher);
        }

        // Marks Per Round
        float p1MPR = cricket1.DartsThrown > 0 ? (float)cricket1.MarksHit / (float)cricket1.DartsThrown : -1f;
        float p2MPR = cricket2.DartsThrown > 0 ? (float)cricket2.MarksHit / (float)cricket2.DartsThrown : -1f;

        higher = (p1MPR == p2MPR ? StatCompare.Equal : (p1MPR > p2MPR ? StatCompare.P1Higher : StatCompare.P2Higher));
        string mpr1 = cricket1.DartsThrown > 0 ? String.Format("{0:0.00}", p1MPR) : "-";
        string mpr2 = cricket2.DartsThrown > 0 ? String.Format("{0:0.00}", p2MPR) : "-";

        CreateStat(0, mpr1, mpr2, ScriptLocalization.Get("CricketGame/MPR"), higher);

        // 5 Marks Plus
        higher = (cricket1.Num5MarksPlus == cricket2.Num5MarksPlus ? StatCompare.Equal : (cricket1.Num5MarksPlus > cricket2.Num5MarksPlus ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, cricket1.Num5MarksPlus.ToString(), cricket2.Num5MarksPlus.ToString(), ScriptLocalization.Get("CricketGame/5MarksPlus"), higher);

        // 9 Marks
        higher = (cricket1.Num9Marks == cricket2.Num9Marks ? StatCompare.Equal : (cricket1.Num9Marks > cricket2.Num9Marks ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, cricket1.Num9Marks.ToString(), cricket2.Num9Marks.ToString(), ScriptLocalization.Get("CricketGame/9Marks"), higher);

        // Perfect Cricket
        higher = (cricket1.PerfectGames == cricket2.PerfectGames ? StatCompare.Equal : (cricket1.PerfectGames > cricket2.PerfectGames ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, cricket1.PerfectGames.ToString(), cricket2.PerfectGames.ToString(), ScriptLocalization.Get("CricketGame/PerfectCricket"), higher);

        // Add some blanks
        CreateStat(0, string.Empty, string.Empty, string.Empty, StatCompare.Equal);
    }
}

/// <summary>
/// Holds the editor-assigned references for one stat row; CreateStat writes the texts and toggles
/// the markers.
/// </summary>
public class StatsItem : MonoBehaviour
{
    public Text Description;

    public Text Player1Stat;
    public Text Player2Stat;

    public GameObject Player1Higher;
    public GameObject Player2Higher;
}

public class X01StatsControl : BaseStatsControl
{
    public override void SetupStats(BaseStats player1, BaseStats player2, int score1 = -1, int score2 = -1)
    {
        base.SetupStats(player1, player2, score1, score2);

        // Both casts throw if the stats passed in are not X01Stats.
        X01Stats x20x1 = (X01Stats)player1;
        X01Stats x20x2 = (X01Stats)player2;

        StatCompare higher;

        // Score
        if (score1 > -1)
        {
            // The comparison is reversed here, so the lower score gets the marker; for example, 40
            // against 120 marks player 1.
            higher = (score1 == score2 ? StatCompare.Equal : (score1 < score2 ? StatCompare.P1Higher : StatCompare.P2Higher));
            CreateStat(0, score1.ToString(), score2.ToString(), ScriptLocalization.Get("General/Score"), higher);
        }

        // Darts Per Round
        float p1DPR = x20x1.DartsThrown > 0 ? (float)x20x1.DartScore / (float)x20x1.DartsThrown * 3f : -1f;
        float p2DPR = x20x2.DartsThrown > 0 ? (float)x20x2.DartScore / (float)x20x2.DartsThrown * 3f : -1f;

        higher = (p1DPR == p2DPR ? StatCompare.Equal : (p1DPR > p2DPR ? StatCompare.P1Higher : StatCompare.P2Higher));
        string dpr1 = x20x1.DartsThrown > 0 ? String.Format("{0:0.00}", p1DPR) : "-";
        string dpr2 = x20x2.DartsThrown > 0 ? String.Format("{0:0.00}", p2DPR) : "-";

        CreateStat(0, dpr1, dpr2, ScriptLocalization.Get("X01Game/3DA"), higher);

        // 180s
        higher = (x20x1.Num180s == x20x2.Num180s ? StatCompare.Equal : (x20x1.Num180s > x20x2.Num180s ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Num180s.ToString(), x20x2.Num180s.ToString(), ScriptLocalization.Get("X01Game/180s"), higher);

        // 140s Plus
        higher = (x20x1.Num140s == x20x2.Num140s ? StatCompare.Equal : (x20x1.Num140s > x20x2.Num140s ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Num140s.ToString(), x20x2.Num140s.ToString(), ScriptLocalization.Get("X01Game/140s"), higher);

        // 100s Plus
        higher = (x20x1.Num100s == x20x2.Num100s ? StatCompare.Equal : (x20x1.Num100s > x20x2.Num100s ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Num100s.ToString(), x20x2.Num100s.ToString(), ScriptLocalization.Get("X01Game/100s"), higher);

        // Checkout Percent
        float p1Checkout = x20x1.CheckoutsAvailable > 0 ? (float)x20x1.CheckoutsHit / (float)x20x1.CheckoutsAvailable * 100f : -1f;
        float p2Checkout = x20x2.CheckoutsAvailable > 0 ? (float)x20x2.CheckoutsHit / (float)x20x2.CheckoutsAvailable * 100f : -1f;

        higher = (p1Checkout == p2Checkout ? StatCompare.Equal : (p1Checkout > p2Checkout ? StatCompare.P1Higher : StatCompare.P2Higher));
        string checkout1 = x20x1.CheckoutsAvailable > 0 ? String.Format("{0:0.00}%", p1Checkout) : "-";
        string checkout2 = x20x2.CheckoutsAvailable > 0 ? String.Format("{0:0.00}%", p2Checkout) : "-";

        CreateStat(0, checkout1, checkout2, ScriptLocalization.Get("X01Game/CheckoutPercent"), higher);

        // Highest Checkout
        higher = (x20x1.HighestCheckout == x20x2.HighestCheckout ? StatCompare.Equal : (x20x1.HighestCheckout > x20x2.HighestCheckout ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.HighestCheckout.ToString(), x20x2.HighestCheckout.ToString(), ScriptLocalization.Get("X01Game/HighestCheckout"), higher);

        // Checkouts 100 Plus
        higher = (x20x1.Checkouts100Plus == x20x2.Checkouts100Plus ? StatCompare.Equal : (x20x1.Checkouts100Plus > x20x2.Checkouts100Plus ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Checkouts100Plus.ToString(), x20x2.Checkouts100Plus.ToString(), ScriptLocalization.Get("X01Game/Checkouts100Plus"), higher);

        // Perfect Games 301
        higher = (x20x1.Num301PerfectGames == x20x2.Num301PerfectGames ? StatCompare.Equal : (x20x1.Num301PerfectGames > x20x2.Num301PerfectGames ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Num301PerfectGames.ToString(), x20x2.Num301PerfectGames.ToString(), ScriptLocalization.Get("X01Game/301Perfect"), higher);

        // Perfect Games 501
        higher = (x20x1.Num501PerfectGames == x20x2.Num501PerfectGames ? StatCompare.Equal : (x20x1.Num501PerfectGames > x20x2.Num501PerfectGames ? StatCompare.P1Higher : StatCompare.P2Higher));
        CreateStat(0, x20x1.Num501PerfectGames.ToString(), x20x2.Num501PerfectGames.ToString(), ScriptLocalization.Get("X01Game/501Perfect"), higher);
    }
}
