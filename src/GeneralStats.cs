/*
 * Holds a player's overall counters and currency on top of the shared BaseStats fields, and keeps
 * them in step with the server. A profile is built from saved JSON. It is then either overwritten
 * wholesale by Replace or merged by Combine against the last synced snapshot, and flattened into
 * request parameters by AddToParamList. The public setters call OnProfileModified, while Replace
 * and Combine write the fields directly and so do not.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class GeneralStats : BaseStats {
    [SerializeField] private int _winnings;
    [SerializeField] private int _xp;
    [SerializeField] private int _pp;
    [SerializeField] private int _balance;

    public GeneralStats(){}

    /// <summary>
    /// An empty or null json gives zero counters, and only the user's own profile also starts with
    /// a balance of 200. Otherwise the text is read into a second instance and its fields are
    /// copied over, because a constructor cannot deserialize into itself. The balance is copied
    /// only for the user's profile, so any other profile built here keeps a balance of 0.
    /// </summary>
    public GeneralStats(string json, bool usersProfile = false) {
        if(string.IsNullOrEmpty(json)) {
            if (usersProfile) {
                _balance = 200;
            }
            return;
        }

        GeneralStats returnStats = JsonConvert.DeserializeObject<GeneralStats>(json);
        _wins = returnStats._wins;
        _losses = returnStats._losses;
        _dartsThrown = returnStats._dartsThrown;
        _currentStreak = returnStats._currentStreak;
        _bestStreak = returnStats._bestStreak;
        _winnings = returnStats._winnings;
        _xp = returnStats._xp;

        if (usersProfile) {
            _balance = returnStats.Balance;
        }
    }

    public int Balance {
        get { return _balance; }
        set { _balance = value; OnProfileModified(); }
    }
    /// <summary>
    /// Level and PPLevel are not serialized. Each read recomputes them from _xp or _pp through
    /// AwardsManager, whose Instance must exist by then.
    /// </summary>
    [JsonIgnore]
    public int Level {
        get { return AwardsManager.Instance.GetLevel(_xp); }
    }
    [JsonIgnore]
    public int PPLevel {
        get { return AwardsManager.Instance.GetPrestigeLevel(_pp); }
    }  
    public int Winnings {
        get { return _winnings; }
        set { _winnings = value; OnProfileModified(); }
    }
    public int XP {
        get { return _xp; }
        set { _xp = value; OnProfileModified(); }
    }
    public int PP {
        get { return _pp; }
        set { _pp = value; OnProfileModified(); }
    }


    /// <summary>
    /// Overwrites every field from a server GeneralStatsDetails. Any other argument type gives null
    /// from the as cast, and the first field read then throws.
    /// </summary>
    public override void Replace(object serverStats) {
        GeneralStatsDetails stats = serverStats as GeneralStatsDetails;
        _wins = stats.wins;
        _losses = stats.losses;
        _dartsThrown = stats.darts_thrown;
        _currentStreak = stats.current_streak;
        _bestStreak = stats.best_streak;
        _winnings = stats.winnings;
        _xp = stats.xp;
        _pp = stats.pp;
        _balance = stats.balance;
    }

    public override void Replace(BaseStats stats) {
        GeneralStats generalStats = stats as GeneralStats;
        _wins = generalStats._wins;
        _losses = generalStats._losses;
        _dartsThrown = generalStats._dartsThrown;
        _currentStreak = generalStats._currentStreak;
        _bestStreak = generalStats._bestStreak;
        _winnings = generalStats._winnings;
        _xp = generalStats._xp;
        _pp = generalStats._pp;
        _balance = generalStats._balance;
    }

    /// <summary>
    /// Three-way merge: each field becomes local minus last-synced plus server, so changes made
    /// locally since the last sync are layered onto the server's values. For example, local wins
    /// 12, last sync 10 and server 15 give 12 - 10 + 15 = 17. The streak fields are merged the same
    /// additive way. Both arguments must be GeneralStats.
    /// </summary>
    public override void Combine(BaseStats serverStats, BaseStats lastSyncStats) {
        GeneralStats ss = serverStats as GeneralStats;
        GeneralStats ls = lastSyncStats as GeneralStats;
        _wins = _wins - ls._wins + ss._wins;
        _losses = _losses - ls._losses + ss._losses;
        _dartsThrown = _dartsThrown - ls._dartsThrown + ss._dartsThrown;
        _currentStreak = _currentStreak - ls._currentStreak + ss._currentStreak;
        _bestStreak = _bestStreak - ls._bestStreak + ss._bestStreak;
        _winnings = _winnings - ls._winnings + ss._winnings;
        _xp = _xp - ls._xp + ss._xp;
        _pp = _pp - ls._pp + ss._pp;
        _balance = _balance - ls._balance + ss._balance;
    }

    /// <summary>
    /// Same merge as the overload above, with the server side given as GeneralStatsDetails.
    /// </summary>
    public override void Combine(object serverStats, BaseStats lastSyncStats) {
        GeneralStatsDetails ss = serverStats as GeneralStatsDetails;
        GeneralStats ls = lastSyncStats as GeneralStats;
        _wins = _wins - ls._wins + ss.wins;
        _losses = _losses - ls._losses + ss.losses;
        _dartsThrown = _dartsThrown - ls._dartsThrown + ss.darts_thrown;
        _currentStreak = _currentStreak - ls._currentStreak + ss.current_streak;
        _bestStreak = _bestStreak - ls._bestStreak + ss.best_streak;
        _winnings = _winnings - ls._winnings + ss.winnings;
        _xp = _xp - ls._xp + ss.xp;
        _pp = _pp - ls._pp + ss.pp;
        _balance = _balance - ls._balance + ss.balance;
    }

    /// <summary>
    /// Writes every counter as a decimal string under a general_ prefixed key.
    /// </summary>
    public override void AddToParamList(ref Dictionary<string, string> paramList) {
        Utils.NullCheckBeforeAdd("general_xp", _xp.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_pp", _pp.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_winnings", _winnings.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_balance", _balance.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_wins", _wins.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_losses", _losses.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_current_streak", _currentStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_best_streak", _bestStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("general_darts_thrown", _dartsThrown.ToString(), ref paramList);
    }
}
