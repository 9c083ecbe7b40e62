/*
 * Bundles one player's identity and per-mode stats under short JSON keys, plus opponent-only data.
 * Combine and Replace forward to the general, X01, clock and cricket stats and do not touch
 * TotalScoreStats.
 */
using Newtonsoft.Json;

[System.Serializable]
public class OpponentProfile {
    [JsonProperty("t")] public string PlayerToken;
    [JsonProperty("u")] public string Username;
    [JsonProperty("a")] public string Avatar;
    [JsonProperty("sa")] public string SmallAvatar;

    [JsonProperty("g")] public GeneralStats GeneralStats;
    [JsonProperty("x")] public X01Stats TotalX01Stats;
    [JsonProperty("cl")] public ClockStats TotalClockStats;
    [JsonProperty("cr")] public CricketStats TotalCricketStats;
    [JsonProperty("s")] public ScoreStats TotalScoreStats;


    // data specific to an opponent
    public int WinXP;
    public int LoseXP;
    public string DartJson;

    public OpponentNamesEnum AIName;


    /// <summary>
    /// Starts every stats member as an empty instance, so Combine and Replace have targets even
    /// before any data is loaded.
    /// </summary>
    public OpponentProfile() {
        GeneralStats = new GeneralStats();
        TotalX01Stats = new X01Stats();
        TotalClockStats = new ClockStats();
        TotalCricketStats = new CricketStats();
        TotalScoreStats = new ScoreStats();
    }

    /// <summary>
    /// Both arguments need their four matching stats members set; each member applies the local
    /// minus last-sync plus server rule shown in GeneralStats.Combine.
    /// </summary>
    public void Combine(OpponentProfile serverStats, OpponentProfile lastSyncStats) {
        GeneralStats.Combine(serverStats.GeneralStats, lastSyncStats.GeneralStats);
        TotalX01Stats.Combine(serverStats.TotalX01Stats, lastSyncStats.TotalX01Stats);
        TotalClockStats.Combine(serverStats.TotalClockStats, lastSyncStats.TotalClockStats);
        TotalCricketStats.Combine(serverStats.TotalCricketStats, lastSyncStats.TotalCricketStats);
    }

    public void Replace(OpponentProfile serverProfile) {
        GeneralStats.Replace(serverProfile.GeneralStats);
        TotalX01Stats.Replace(serverProfile.TotalX01Stats);
        TotalClockStats.Replace(serverProfile.TotalClockStats);
        TotalCricketStats.Replace(serverProfile.TotalCricketStats);
    }
}
