using UnityEngine;

/// <summary>
/// Sends the "Kicked" RPC only to the network player behind one list row, found by its id through
/// the PlayerManager.
/// </summary>
public class KickPlayer : MonoBehaviour {
	public PlayerListPlayer listPlayer;

	public void OnClick() {
		PlayerManager pManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
		NetworkPlayer kickedPlayer = pManager.LookupPlayerWithoutTeam(listPlayer.playerId).player;
		// This RPC overload targets the single NetworkPlayer, not every connection.
		pManager.networkView.RPC("Kicked", kickedPlayer);
	}
}
