/// <summary>
/// Serializable record of one player's scoreboard numbers, keyed by player id.
/// </summary>
[System.Serializable]
public class ScoreUpdate {
  public int playerId;
  public int kills;
  public int score;
  public int deaths;
  public int res;
  public int ping;
}
