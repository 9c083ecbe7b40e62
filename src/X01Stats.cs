/*
 * Holds one player's X01 counters on top of the counters inherited from BaseStats. It moves them
 * between three forms: JSON text, server payloads of type X01StatsDetails, and other X01Stats
 * objects. Each property setter writes one field and then calls OnProfileModified, while the
 * Replace and Combine overloads write the backing fields directly and raise nothing. Replace
 * overwrites the fields from a source, and Combine merges a server copy into the local one, using
 * the copy taken at the last sync as the baseline. AddToParamList flattens the fields into string
 * pairs with x01_ keys for upload.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// X01 (301/501) stats: points scored, checkouts hit and available, 100+/140+/180 turns, the
/// highest checkout, checkouts of 100 or more and perfect 301 and 501 games, on top of the base
/// stats.
/// </summary>
[Serializable]
public class X01Stats : BaseStats
{
    /// <summary>
    /// These fields are private but stored by Unity's serializer through SerializeField; the
    /// Replace and Combine methods below write them directly, bypassing the setters.
    /// </summary>
    [SerializeField]
    int _dartScore;

    [SerializeField]
    int _checkoutsHit;

    [SerializeField]
    int _checkoutsAvailable;

    [SerializeField]
    int _num100s;

    [SerializeField]
    int _num140s;

    [SerializeField]
    int _num180s;

    [SerializeField]
    int _highestCheckout;

    [SerializeField]
    int _checkouts100Plus;

    [SerializeField]
    int _num301PerfectGames;

    [SerializeField]
    int _num501PerfectGames;

    /// <summary>
    /// Leaves every counter at zero; Json.NET also uses this public parameterless constructor when
    /// the string constructor deserializes.
    /// </summary>
    public X01Stats()
    {

    }

    //Copies the passed JSON object into this object
    public X01Stats(string json)
    {
        // Null or empty text leaves a zeroed object and never reaches the deserializer.
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        // The deserialized value is typed X01Stats, so overload resolution picks
        // Replace(BaseStats), which copies its counters over this object. JSON holding the literal
        // null yields a null object, and Replace then returns with nothing changed.
        Replace(JsonConvert.DeserializeObject<X01Stats>(json));
    }

    /// <summary>
    /// Total points scored by all darts thrown; with DartsThrown it gives the three-dart average.
    /// </summary>
    public int DartScore
    {
        // Example: 12 darts scoring 300 in all give 300 / 12 × 3 = 75 as the three-dart average.
        get
        {
            return _dartScore;
        }

        set
        {
            _dartScore = value;

            // Every setter stores the value before calling OnProfileModified, so whatever reacts
            // to the call already sees the new value.
            OnProfileModified();
        }
    }

    public int CheckoutsHit
    {
        get
        {
            return _checkoutsHit;
        }

        set
        {
            _checkoutsHit = value;

            OnProfileModified();
        }
    }

    public int CheckoutsAvailable
    {
        get
        {
            return _checkoutsAvailable;
        }

        set
        {
            _checkoutsAvailable = value;

            OnProfileModified();
        }
    }

    public int Num100s
    {
        get
        {
            return _num100s;
        }

        set
        {
            _num100s = value;

            OnProfileModified();
        }
    }

    public int Num140s
    {
        get
        {
            return _num140s;
        }

        set
        {
            _num140s = value;

            OnProfileModified();
        }
    }

    public int Num180s
    {
        get
        {
            return _num180s;
        }

        set
        {
            _num180s = value;

            OnProfileModified();
        }
    }

    public int HighestCheckout
    {
        get
        {
            return _highestCheckout;
        }

        // The setter accepts any value, including one lower than the current best; only the
        // Combine overloads keep the maximum.
        set
        {
            _highestCheckout = value;

            OnProfileModified();
        }
    }

    public int Checkouts100Plus
    {
        get
        {
            return _checkouts100Plus;
        }

        set
        {
            _checkouts100Plus = value;

            OnProfileModified();
        }
    }

    public int Num301PerfectGames
    {
        get
        {
            return _num301PerfectGames;
        }

        set
        {
            _num301PerfectGames = value;

            OnProfileModified();
        }
    }

    public int Num501PerfectGames
    {
        get
        {
            return _num501PerfectGames;
        }

        set
        {
            _num501PerfectGames = value;

            OnProfileModified();
        }
    }

    /// <summary>
    /// Expects an X01StatsDetails, because the result of the as cast is read directly. A null
    /// argument returns and leaves the object unchanged. Unlike the setters, this raises no
    /// OnProfileModified.
    /// </summary>
    public override void Replace(object serverStats)
    {
        if (serverStats == null)
        {
            return;
        }

        // Server payloads come as X01StatsDetails, whose field names are in snake_case.
        X01StatsDetails stats = serverStats as X01StatsDetails;

        // The inherited BaseStats counters come first, then the X01 ones; each snake_case payload
        // field maps to the matching backing field.
        _wins = stats.wins;
        _losses = stats.losses;
        _dartsThrown = stats.darts_thrown;
        _currentStreak = stats.current_streak;
        _bestStreak = stats.best_streak;

        _dartScore = stats.dart_score;
        _checkoutsHit = stats.checkouts_hit;
        _checkoutsAvailable = stats.checkouts_available;
        _num100s = stats.num_100s;
        _num140s = stats.num_140s;
        _num180s = stats.num_180s;
        _highestCheckout = stats.highest_checkout;
        _checkouts100Plus = stats.checkouts_100_plus;
        _num301PerfectGames = stats.perfect_301;
        _num501PerfectGames = stats.perfect_501;
    }

    /// <summary>
    /// Copies the five inherited counters and the ten X01 counters from another object, and is the
    /// path the JSON constructor uses. A null source leaves this object unchanged.
    /// </summary>
    public override void Replace(BaseStats stats)
    {
        if (stats == null)
        {
            return;
        }

        // The argument must be an X01Stats, since the cast result is dereferenced without a check.
        X01Stats xs = stats as X01Stats;

        _wins = xs._wins;
        _losses = xs._losses;
        _dartsThrown = xs._dartsThrown;
        _currentStreak = xs._currentStreak;
        _bestStreak = xs._bestStreak;

        _dartScore = xs._dartScore;
        _checkoutsHit = xs._checkoutsHit;
        _checkoutsAvailable = xs._checkoutsAvailable;
        _num100s = xs._num100s;
        _num140s = xs._num140s;
        _num180s = xs._num180s;
        _highestCheckout = xs._highestCheckout;
        _checkouts100Plus = xs._checkouts100Plus;
        _num301PerfectGames = xs._num301PerfectGames;
        _num501PerfectGames = xs._num501PerfectGames;
    }

    /// <summary>
    /// Merges a server payload into local values that may have changed since the last sync. It
    /// needs an X01StatsDetails and an X01Stats baseline, neither of them null. Each counter
    /// becomes local − last sync + server, which adds the local gain since the sync to the server
    /// total. Example: 10 local wins, 7 at the last sync and 9 on the server give 10 − 7 + 9 = 12.
    /// </summary>
    public override void Combine(object serverStats, BaseStats lastSyncStats)
    {
        X01StatsDetails uploadedStats = serverStats as X01StatsDetails;
        X01Stats lastStats = lastSyncStats as X01Stats;

        // Local minus the last sync value plus the server value, as the other stats merge. The
        // highest checkout is a best, not a count, so the higher of local and server is kept.
        _wins = _wins - lastStats._wins + uploadedStats.wins;
        _losses = _losses - lastStats._losses + uploadedStats.losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats.darts_thrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats.current_streak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats.best_streak;

        _dartScore = _dartScore - lastStats._dartScore + uploadedStats.dart_score;
        _checkoutsHit = _checkoutsHit - lastStats._checkoutsHit + uploadedStats.checkouts_hit;
        _checkoutsAvailable = _checkoutsAvailable - lastStats._checkoutsAvailable + uploadedStats.checkouts_available;
        _num100s = _num100s - lastStats._num100s + uploadedStats.num_100s;
        _num140s = _num140s - lastStats._num140s + uploadedStats.num_140s;
        _num180s = _num180s - lastStats._num180s + uploadedStats.num_180s;
        // Example: a local 120 against a server 96 keeps 120; the last-sync baseline plays no part
        // for this field.
        _highestCheckout = uploadedStats.highest_checkout > _highestCheckout ? uploadedStats.highest_checkout : _highestCheckout;
        _checkouts100Plus = _checkouts100Plus - lastStats._checkouts100Plus + uploadedStats.checkouts_100_plus;
        _num301PerfectGames = _num301PerfectGames - lastStats._num301PerfectGames + uploadedStats.perfect_301;
        _num501PerfectGames = _num501PerfectGames - lastStats._num501PerfectGames + uploadedStats.perfect_501;
    }

    /// <summary>
    /// Applies the same merge as the overload above to a server copy already held as X01Stats; both
    /// arguments must be X01Stats objects.
    /// </summary>
    public override void Combine(BaseStats serverStats, BaseStats lastSyncStats)
    {
        X01Stats uploadedStats = serverStats as X01Stats;
        X01Stats lastStats = lastSyncStats as X01Stats;

        _wins = _wins - lastStats._wins + uploadedStats._wins;
        _losses = _losses - lastStats._losses + uploadedStats._losses;
        _dartsThrown = _dartsThrown - lastStats._dartsThrown + uploadedStats._dartsThrown;
        _currentStreak = _currentStreak - lastStats._currentStreak + uploadedStats._currentStreak;
        _bestStreak = _bestStreak - lastStats._bestStreak + uploadedStats._bestStreak;

        _dartScore = _dartScore - lastStats._dartScore + uploadedStats._dartScore;
        _checkoutsHit = _checkoutsHit - lastStats._checkoutsHit + uploadedStats._checkoutsHit;
        _checkoutsAvailable = _checkoutsAvailable - lastStats._checkoutsAvailable + uploadedStats._checkoutsAvailable;
        _num100s = _num100s - lastStats._num100s + uploadedStats._num100s;
        _num140s = _num140s - lastStats._num140s + uploadedStats._num140s;
        _num180s = _num180s - lastStats._num180s + uploadedStats._num180s;
        _highestCheckout = uploadedStats._highestCheckout > _highestCheckout ? uploadedStats._highestCheckout : _highestCheckout;
        _checkouts100Plus = _checkouts100Plus - lastStats._checkouts100Plus + uploadedStats._checkouts100Plus;
        _num301PerfectGames = _num301PerfectGames - lastStats._num301PerfectGames + uploadedStats._num301PerfectGames;
        _num501PerfectGames = _num501PerfectGames - lastStats._num501PerfectGames + uploadedStats._num501PerfectGames;
    }

    /// <summary>
    /// Adds fifteen pairs through Utils.NullCheckBeforeAdd into the caller's dictionary, the five
    /// inherited counters and then the ten X01 counters, each value written as int.ToString text.
    /// </summary>
    public override void AddToParamList(ref Dictionary<string, string> paramList)
    {
        // Keys carry an "x01_" prefix so they do not clash with other modes in the shared upload
        // list.
        Utils.NullCheckBeforeAdd("x01_wins", _wins.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_losses", _losses.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_current_streak", _currentStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_best_streak", _bestStreak.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_darts_thrown", _dartsThrown.ToString(), ref paramList);

        Utils.NullCheckBeforeAdd("x01_dart_score", _dartScore.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_checkouts_hit", _checkoutsHit.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_checkouts_available", _checkoutsAvailable.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_num_100s", _num100s.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_num_140s", _num140s.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_num_180s", _num180s.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_highest_checkout", _highestCheckout.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_checkouts_100_plus", _checkouts100Plus.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_perfect_301", _num301PerfectGames.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("x01_perfect_501", _num501PerfectGames.ToString(), ref paramList);
    }
}
