using UnityEngine;

/// <summary>
/// Holds the label widgets of one scoreboard row for a player.
/// </summary>
public class PlayerScore : MonoBehaviour {
	
	public UILabel playerName;
	public UILabel score;
	public UILabel kills;
	public UILabel deaths;
	public UILabel res;
	public UILabel ping;
}
