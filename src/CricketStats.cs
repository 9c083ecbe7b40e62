/*
 * Holds Cricket statistics: the shared BaseStats counters plus perfect games, marks hit, and the
 * _5MarksPlus and _9Marks counts. It follows the same load, replace, merge and upload paths as
 * ClockStats, but with cricket_ keys. MarksThisRound is a separate working value that none of
 * those paths touch.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class CricketStats : BaseStats
{
    [SerializeField]
    int _numPerfectGames;

    [SerializeField]
    int _marksHit;

    [SerializeField]
    int _5MarksPlus;

    [SerializeField]
    int _9Marks;

    public CricketStats()
    {

    }

    //Copies the passed JSON object into this object
    public CricketStats(string json)
    {
        // Empty input leaves every counter at zero.
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        // Deserializes into a throwaway instance and copies its nine fields. The direct field
        // writes raise no ProfileModified.
        CricketStats css = JsonConvert.DeserializeObject<CricketStats>(json);

        _wins = css._wins;
        _losses = css._losses;
        _dartsThrown = css._dartsThrown;
        _currentStreak = css._currentStreak;
        _bestStreak = css._bestStreak;

        _marksHit = css._marksHit;
        _5MarksPlus = css._5MarksPlus;
        _9Marks = css._9Marks;
        _numPerfectGames = css._numPerfectGames;
    }

    /// <summary>
    /// Setters raise OnProfileModified so a parent can learn of the change; the bulk copy and merge
    /// methods bypass them.
    /// </summary>
    public int PerfectGames
    {
        get
        {
            return _numPerfectGames;
        }

        set
        {
            _numPerfectGames = value;

            OnProfileModified();
        }
    }

    public int MarksHit
    {
        get
        {
            return _marksHit;
        }

        set
        {
            _marksHit = value;

            OnProfileModified();
        }
    }

    public int Num5MarksPlus
    {
        get
        {
            return _5MarksPlus;
        }

        set
        {
            _5MarksPlus = value;

            OnProfileModified();
        }
    }

    public int Num9Marks
    {
        get
        {
            return _9Marks;
        }

        set
        {
            _9Marks = value;

            OnProfileModified();
        }
    }

    /// <summary>
    /// Not copied by the constructor, Replace or Combine, and not uploaded by AddToParamList. Its
    /// setter raises no ProfileModified.
    /// </summary>
    public int MarksThisRound { get; set; }

    public override void Replace(object serverStats)
    {
        if (serverStats == null)
        {
            return;
        }

        // Expects a CricketStatsDetails, whose marks_hit, five_marks_plus, nine_marks and perfect
        // fields fill the cricket-specific counters.
        CricketStatsDetails stats = serverStats as CricketStatsDetails;

        _wins = stats.wins;
        _losses = stats.losses;
        _dartsThrown = stats.darts_thrown;
        _currentStreak = stats.current_streak;
        _bestStreak = stats.best_streak;

        _marksHit = stats.marks_hit;
        _5MarksPlus = stats.five_marks_plus;
        _9Marks = stats.nine_marks;
        _numPerfectGames = stats.perfect;
    }

    public override void Replace(BaseStats stats)
    {
        if (stats == null)
        {
            return;
        }

        // Copies all nine fields by value from another CricketStats.
        CricketStats cs = stats as CricketStats;

        _wins = cs._wins;
        _losses = cs._losses;
        _dartsThrown = cs._dartsThrown;
        _currentStreak = cs._currentStreak;
        _bestStreak = cs._bestStreak;

        _marksHit = cs._marksHit;
        _5MarksPlus = cs._5MarksPlus;
        _9Marks = cs._9Marks;
        _numPerfectGames = cs._numPerfectGames;
    }

    public override void Combine(object serverStats, BaseStats lastSyncStats)
    {
        CricketStatsDetails uploadedStats = serverStats as CricketStatsDetails;
        CricketStats lastStats = lastSyncStats as CricketStats;

        // Each field becomes local minus the last-sync snapshot plus server. With 40 darts thrown
        // locally, 30 at the last sync and 100 on the server, darts thrown becomes 40 - 30 + 100 =
        // 110. The snapshot and the server object must both be non-null and of the expected types.
        _wins = _wins - lastStats._wins + uploadedStats.wins;
        _losses = _losses - lastStats._losses + uploadedStats.losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats.darts_thrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats.current_streak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats.best_streak;

        _marksHit = _marksHit - lastStats._marksHit + uploadedStats.marks_hit;
        _5MarksPlus = _5MarksPlus - lastStats._5MarksPlus + uploadedStats.five_marks_plus;
        _9Marks = _9Marks - lastStats._9Marks + uploadedStats.nine_marks;
        _numPerfectGames = _numPerfectGames - lastStats._numPerfectGames + uploadedStats.perfect;
    }

    public override void Combine(BaseStats serverStats, BaseStats lastSyncStats)
    {
        CricketStats uploadedStats = serverStats as CricketStats;
        CricketStats lastStats = lastSyncStats as CricketStats;

        // Applies the same merge as above when the server data is already a CricketStats, reading
        // its private fields directly.
        _wins = _wins - lastStats._wins + uploadedStats._wins;
        _losses = _losses - lastStats._losses + uploadedStats._losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats._dartsThrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats._currentStreak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats._bestStreak;

        _marksHit = _marksHit - lastStats._marksHit + uploadedStats._marksHit;
        _5MarksPlus = _5MarksPlus - lastStats._5MarksPlus + uploadedStats._5MarksPlus;
        _9Marks = _9Marks - lastStats._9Marks + uploadedStats._9Marks;
        _numPerfectGames = _numPerfectGames - lastStats._numPerfectGames + uploadedStats._numPerfectGames;
    }

    public override void AddToParamList(ref Dictionary<string, string> paramList)
    {
        // Keys use cricket_ prefixes, and the marks counters go out as cricket_5_marks_plus and
        // cricket_9_marks.
        Utils.NullCheckBeforeAdd("cricket_wins", _wins.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_losses", _losses.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_current_streak", _currentStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_best_streak", _bestStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_darts_thrown", _dartsThrown.ToString(), ref paramList);

        Utils.NullCheckBeforeAdd("cricket_marks_hit", _marksHit.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_5_marks_plus", _5MarksPlus.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_9_marks", _9Marks.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("cricket_perfect", _numPerfectGames.ToString(), ref paramList);
    }
}
