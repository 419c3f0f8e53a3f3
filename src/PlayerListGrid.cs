using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rebuilds the player list each time the panel is enabled. Populate clears the old rows and
/// creates one row per player or spectator from PlayerManager. It fills in the name, colour and id,
/// and sets which buttons work. It then links keyboard and controller navigation so each column
/// moves up and down between rows, with the back button at both ends.
/// </summary>
public class PlayerListGrid : MonoBehaviour {
	private float refreshTime = 10;
	private float lastRefresh;
	public Transform playerPrefab;
	public PlayerManager pManager;
	public ChatPanel chatPanel; 
	public UIButtonKeys backButtonKeys;
	
	public void OnEnable() {
		Populate();
	}
	
	public void Populate() {
		if(transform.childCount > 0) {
			foreach(Transform child in transform) {
				// Destroy only takes effect at the end of the frame, so the row is switched off now
				// for the grid to skip it.
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}
		List<PlayerData> players = pManager.GetAllPlayersPlusSpec();
		int playerCount = 0;
		PlayerListPlayer prevScript = null;
		foreach (PlayerData p in players) {
			Transform go = (Transform)Instantiate(playerPrefab, transform.position, transform.rotation);
			// Each row gets its list index as a name prefix, so rows from one player list have
			// distinct names.
			go.name = (playerCount++)+go.name;
			PlayerListPlayer script = go.GetComponent<PlayerListPlayer>();
			script.playerName.text = p.name;
			script.playerName.color = GetColor(p.team);
			script.playerId = p.playerId;
			// Kick is only switched on here for the server; otherwise its collider is left as the
			// prefab has it.
			if(Network.isServer) {
				script.kickButton.collider.enabled = true;
			}
			if(p.playerId == pManager.GetLocalId()) {
				script.muteButton.collider.enabled = false; //disable the mute button if he is the local player
				// The local player is always coloured with the team-3 colour, whatever team they
				// are on.
				script.playerName.color = GetColor(3);
			}
			if(chatPanel.IsMuted(p.playerId)) {
				script.muteButton.GetComponent<MutePlayer>().InitMuted();
			}
			// The row is parented only after setup; the scale is reset to 1 after parenting.
			go.parent = transform;
			go.localScale = new Vector3(1,1,1);

			// Every button first points up and down at the back button. Neighbours overwrite this
			// below, so only the first row keeps its up link and only the last row keeps its down
			// link.
			script.kickButton.GetComponent<UIButtonKeys>().selectOnDown = backButtonKeys;
			script.kickButton.GetComponent<UIButtonKeys>().selectOnUp = backButtonKeys;
			script.muteButton.GetComponent<UIButtonKeys>().selectOnDown = backButtonKeys;
			script.muteButton.GetComponent<UIButtonKeys>().selectOnUp = backButtonKeys;
			script.banButton.GetComponent<UIButtonKeys>().selectOnDown = backButtonKeys;
			script.banButton.GetComponent<UIButtonKeys>().selectOnUp = backButtonKeys;
			
			// This is reassigned on each pass, so after the loop the back button's up link is the
			// last row's mute button.
			backButtonKeys.selectOnUp = script.muteButton.GetComponent<UIButtonKeys>();
			if(prevScript != null) {
				//up connections
				script.kickButton.GetComponent<UIButtonKeys>().selectOnUp = prevScript.kickButton.GetComponent<UIButtonKeys>();
				script.muteButton.GetComponent<UIButtonKeys>().selectOnUp = prevScript.muteButton.GetComponent<UIButtonKeys>();
				script.banButton.GetComponent<UIButtonKeys>().selectOnUp = prevScript.banButton.GetComponent<UIButtonKeys>();
				//down connections
				prevScript.kickButton.GetComponent<UIButtonKeys>().selectOnDown = script.kickButton.GetComponent<UIButtonKeys>();
				prevScript.muteButton.GetComponent<UIButtonKeys>().selectOnDown = script.muteButton.GetComponent<UIButtonKeys>();
				prevScript.banButton.GetComponent<UIButtonKeys>().selectOnDown = script.banButton.GetComponent<UIButtonKeys>();
			}else {
				// Only the first row sets the back button's down link, and that row's mute button
				// scrolls the list to the top.
				backButtonKeys.selectOnDown = script.muteButton.GetComponent<UIButtonKeys>();
				script.muteButton.GetComponent<PlayerActionButton>().setScrollToTop = true;
			}
			prevScript = script;
		}
		// Selecting the last row's mute button scrolls the list to the bottom; no rows, no last row.
		if(prevScript != null)
			backButtonKeys.selectOnUp.GetComponent<PlayerActionButton>().setScrollToBottom = true;
		// The grid is repositioned once, after all rows are added and the old ones switched off.
		transform.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Maps team codes to label colours from PlayerManager: 3 for crew mates, 1 for the local
	/// player, 2 for enemies, and white for anything else.
	/// </summary>
	public Color GetColor (int team) {
		switch(team) {
			case 3:
				return pManager.crewMateBox.normal.textColor;
			case 1:
				return pManager.localPlayerBox.normal.textColor;
			case 2:
				return pManager.enemyBox.normal.textColor;
			default:
				return Color.white;
		}
	}
}
