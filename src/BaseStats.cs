using Newtonsoft.Json;
using System.Collections.Generic;

//Class that all player stat structures will inherit from
//Contains the stat values and the minimum outline for what all stat structures need
public abstract class BaseStats : BaseProfileItem
{
    /// <summary>
    /// The backing fields are protected so that subclasses can copy or merge them directly, without
    /// firing ProfileModified once for each field.
    /// </summary>
    [UnityEngine.SerializeField]
    protected int _wins;

    [UnityEngine.SerializeField]
    protected int _losses;

    [UnityEngine.SerializeField]
    protected int _currentStreak;

    [UnityEngine.SerializeField]
    protected int _bestStreak;

    [UnityEngine.SerializeField]
    protected int _dartsThrown;

    //Converts the stats object that is returned from the server back into the structure that has been specified in the child object
    //The variable type is Object as each stat structure type has different object layout
    public abstract void Replace(object stats);

    /// <summary>
    /// Copies from another stats object of the same concrete type. Subclasses cast the argument to
    /// their own type.
    /// </summary>
    public abstract void Replace(BaseStats stats);

    //Combines the data uploaded to and pulled from the server
    //Allows for offline play without loss of data
    public abstract void Combine(object serverStats, BaseStats lastSyncStats);

    /// <summary>
    /// Merges as local - lastSync + server for each field. For example, 7 local wins, 5 at the last
    /// sync and 6 on the server give 7 - 5 + 6 = 8.
    /// </summary>
    public abstract void Combine(BaseStats serverStats, BaseStats lastSyncStats);

    //Add all the stats in the structure to the dictionary object while adding a unique prefix so that no collisions occur
    //This object is then uploaded to the server
    public abstract void AddToParamList(ref Dictionary<string, string> paramList);

    #region Propeties
    /// <summary>
    /// Every setter raises ProfileModified, so a parent is told about each change. Use the fields
    /// when a silent bulk update is wanted.
    /// </summary>
    public int Wins
    {
        get
        {
            return _wins;
        }

        set
        {
            _wins = value;

            OnProfileModified();
        }
    }

    public int Losses
    {
        get
        {
            return _losses;
        }

        set
        {
            _losses = value;

            OnProfileModified();
        }
    }

    public int CurrentStreak
    {
        get
        {
            return _currentStreak;
        }

        set
        {
            _currentStreak = value;

            OnProfileModified();
        }
    }

    public int BestStreak
    {
        get
        {
            return _bestStreak;
        }

        set
        {
            _bestStreak = value;

            OnProfileModified();
        }
    }

    public int DartsThrown
    {
        get
        {
            return _dartsThrown;
        }

        set
        {
            _dartsThrown = value;

            OnProfileModified();
        }
    }
    #endregion
}
