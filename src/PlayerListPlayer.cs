using UnityEngine;

/// <summary>
/// Holds the widgets of one player-list row, which PlayerListGrid fills in.
/// </summary>
public class PlayerListPlayer : MonoBehaviour {

	public int playerId;
	public UILabel playerName;
	public UIButton muteButton;
	public UIButton kickButton; 
	public UIButton banButton;
}
