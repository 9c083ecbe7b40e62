/// <summary>
/// Holds win counts for the player and opponent, filled from a ScoresDetails.
/// </summary>
[System.Serializable]
public class ScoreStats {
    public ScoreStats() {}
    public int PlayerWins { get; set; }
    public int OpponentWins { get; set; }

    public void Replace(ScoresDetails scores) {
        PlayerWins = scores.player;
        OpponentWins = scores.opponent;
    }
}
