using System;
using UnityEngine;

/// <summary>
/// Sits beside a USpeaker and a NetworkView on each player's voice object (tagged "uSpeakSender").
/// Knows whose voice it carries on every peer, and the players that voice goes to.
/// </summary>
[Serializable]
public class BOTCNetworkUSpeakSender : MonoBehaviour {
	
	// Id of the player whose voice this is; -1 until known.
	public int playerId = -1;
	// The players that this voice goes to (the local player's team, bots left out).
	public NetworkPlayer[] teamPlayers = new NetworkPlayer[0];
	
	// Called on the local player's own sender; buffered so players joining later learn it too.
	public virtual void SetLocalPlayer(int id) {
		playerId = id;
		networkView.RPC("SetPlayerId", RPCMode.OthersBuffered, id);
	}
	
	[RPC]
	public virtual void SetPlayerId(int id) {
		playerId = id;
	}
	
	// The USpeaker's recorded audio goes to this object's copies on the team's players.
	public virtual void USpeakOnSerializeAudio(byte[] data) {
		foreach(NetworkPlayer p in teamPlayers)
			networkView.RPC("ReceiveAudio", p, data);
	}
	
	[RPC]
	public virtual void ReceiveAudio(byte[] data) {
		GetComponent<USpeaker>().ReceiveAudio(data);
	}
}
