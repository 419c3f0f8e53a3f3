using UnityEngine;

/// <summary>
/// Toggles one player's mute state, both in the chat panel and in that player's voice sender, and
/// swaps the button label to match.
/// </summary>
public class MutePlayer : MonoBehaviour {
	public PlayerListPlayer listPlayer;
	public ChatPanel chatPanel;
	/// <summary>
	/// True means the next click mutes; InitMuted sets it to false for a player who is already
	/// muted.
	/// </summary>
	private bool mute = true;
	public UILabel buttonLabel;
	
	public void OnClick() {
		ChatPanel chat = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Top Left/Panel").GetComponent<ChatPanel>();
		if(mute) {
			chat.MutePlayer(listPlayer.playerId);
			buttonLabel.text = "Unmute";
		}else {
			chat.UnmutePlayer(listPlayer.playerId);
			buttonLabel.text = "Mute";
		}
		// This runs before the flip, so it passes the old value: a muting click sets USpeaker.Mute
		// to true.
		MuteVOIP(listPlayer.playerId);
		mute = !mute;
	}
	
	public void InitMuted() {
		mute = false;
		buttonLabel.text = "Unmute";
	}
	
	public void MuteVOIP(int muteId) {
		BOTCNetworkUSpeakSender[] playerSenders = FindObjectsOfType(typeof(BOTCNetworkUSpeakSender)) as BOTCNetworkUSpeakSender[];
		foreach(BOTCNetworkUSpeakSender s in playerSenders) {
			if(s.playerId == muteId) {
				s.GetComponent<USpeaker>().Mute = mute;
			}
		}
	}
}
