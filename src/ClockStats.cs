/*
 * Holds Clock statistics: the shared BaseStats counters plus darts on target and perfect games.
 * Values arrive from saved JSON through the string constructor and from the server through Replace
 * or Combine. They leave through AddToParamList as prefixed string pairs. Combine keeps offline
 * play by adding the local changes made since the last sync onto the server values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ClockStats : BaseStats
{
    [SerializeField]
    int _dartsOnTarget;

    [SerializeField]
    int _numPerfectGames;

    public ClockStats()
    {

    }

    //Copies the passed JSON object into this object
    public ClockStats(string json)
    {
        // An empty string leaves every counter at zero.
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        // The private fields of the temporary object can be read because this code is inside
        // ClockStats. Writing the fields directly also skips OnProfileModified.
        ClockStats cs = JsonConvert.DeserializeObject<ClockStats>(json);

        _wins = cs._wins;
        _losses = cs._losses;
        _dartsThrown = cs._dartsThrown;
        _currentStreak = cs._currentStreak;
        _bestStreak = cs._bestStreak;

        _dartsOnTarget = cs._dartsOnTarget;
        _numPerfectGames = cs._numPerfectGames;
    }

    /// <summary>
    /// Property setters raise OnProfileModified, while the constructors, Replace and Combine write
    /// the fields directly and raise nothing.
    /// </summary>
    public int DartsOnTarget
    {
        get
        {
            return _dartsOnTarget;
        }

        set
        {
            _dartsOnTarget = value;

            OnProfileModified();
        }
    }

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

    public override void Replace(object serverStats)
    {
        if (serverStats == null)
        {
            return;
        }

        // The server object is expected to be a ClockStatsDetails, whose snake_case fields such as
        // darts_on_target and perfect map onto the private fields.
        ClockStatsDetails stats = serverStats as ClockStatsDetails;

        _wins = stats.wins;
        _losses = stats.losses;
        _dartsThrown = stats.darts_thrown;
        _currentStreak = stats.current_streak;
        _bestStreak = stats.best_streak;

        _dartsOnTarget = stats.darts_on_target;
        _numPerfectGames = stats.perfect;
    }

    public override void Replace(BaseStats stats)
    {
        if (stats == null)
        {
            return;
        }

        // Copies every field by value from another ClockStats, so the two objects stay independent
        // afterwards.
        ClockStats cs = stats as ClockStats;

        _wins = cs._wins;
        _losses = cs._losses;
        _dartsThrown = cs._dartsThrown;
        _currentStreak = cs._currentStreak;
        _bestStreak = cs._bestStreak;

        _dartsOnTarget = cs._dartsOnTarget;
        _numPerfectGames = cs._numPerfectGames;
    }

    public override void Combine(object serverStats, BaseStats lastSyncStats)
    {
        ClockStatsDetails uploadedStats = serverStats as ClockStatsDetails;
        ClockStats lastStats = lastSyncStats as ClockStats;

        // Each field becomes local minus snapshot plus server. With 12 local wins, 10 at the last
        // sync and 15 on the server, wins become 12 - 10 + 15 = 17, so the two offline wins land
        // on top of the server total. Streaks use the same arithmetic.
        _wins = _wins - lastStats._wins + uploadedStats.wins;
        _losses = _losses - lastStats._losses + uploadedStats.losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats.darts_thrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats.current_streak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats.best_streak;

        _dartsOnTarget = _dartsOnTarget - lastStats._dartsOnTarget + uploadedStats.darts_on_target;
        _numPerfectGames = _numPerfectGames - lastStats._numPerfectGames + uploadedStats.perfect;
    }

    public override void Combine(BaseStats serverStats, BaseStats lastSyncStats)
    {
        ClockStats uploadedStats = serverStats as ClockStats;
        ClockStats lastStats = lastSyncStats as ClockStats;

        _wins = _wins - lastStats._wins + uploadedStats._wins;
        _losses = _losses - lastStats._losses + uploadedStats._losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats._dartsThrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats._currentStreak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats._bestStreak;

        _dartsOnTarget = _dartsOnTarget - lastStats._dartsOnTarget + uploadedStats._dartsOnTarget;
        _numPerfectGames = _numPerfectGames - lastStats._numPerfectGames + uploadedStats._numPerfectGames;
    }

    /// <summary>
    /// Keys carry a clock_ prefix so they cannot clash with other modes' keys in the shared
    /// dictionary. Values are sent as decimal strings.
    /// </summary>
    public override void AddToParamList(ref Dictionary<string, string> paramList)
    {
        Utils.NullCheckBeforeAdd("clock_wins", _wins.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("clock_losses", _losses.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("clock_current_streak", _currentStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("clock_best_streak", _bestStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("clock_darts_thrown", _dartsThrown.ToString(), ref paramList);
        
        Utils.NullCheckBeforeAdd("clock_darts_on_target", _dartsOnTarget.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("clock_perfect", _numPerfectGames.ToString(), ref paramList);
    }
}
