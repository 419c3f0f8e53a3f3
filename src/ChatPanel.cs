/*
 * On the server, picks who receives each chat message. On each client, formats the message with
 * the sender's name and channel colors, shows it in ChatDisplay and skips muted senders. The
 * toggle key cycles ALWAYS_ON, AUTOHIDE and HIDE. In AUTOHIDE the panel opens for new messages and
 * hides autohideTime seconds later. ChatInput calls StartInput and EndInput in pairs, and
 * AUTOHIDE_ON keeps the panel open while the player types.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class ChatPanel : MonoBehaviour {
	
	public ChatDisplay chatDisplay;
	public PlayerManager pManager;
	public UIPanel myPanel;
	public ChatInput chatInput;
	public string team1HexColor;
	public string team2HexColor;
	public string crewHexColor;
	
	private ChatMode currentDisplayType;
	private float lastMessage;
	private float autohideTime;
	private List<int> muteList;
		
	public ChatPanel(){
		currentDisplayType = ChatMode.AUTOHIDE;
		autohideTime = 4.0f;
		muteList = new List<int>();
	}
	
	public virtual void MutePlayer(int playerId){
		// The same id can be added twice, and Remove drops only one entry, so it then needs two
		// UnmutePlayer calls.
		muteList.Add(playerId);
	}
	
	public virtual void UnmutePlayer(int playerId){
		muteList.Remove(playerId);
	}
	
	public virtual bool IsMuted(int playerId){
		return muteList.Contains(playerId);
	}
	
	public virtual void StartInput(){
		if(currentDisplayType == ChatMode.AUTOHIDE){
			myPanel.enabled = true;
			// While the mode is AUTOHIDE_ON, Update's timer no longer applies, so the panel stays
			// open during typing.
			currentDisplayType = ChatMode.AUTOHIDE_ON;
		}
		else if(currentDisplayType == ChatMode.HIDE){
			myPanel.enabled = true;
		}
	}
	
	public virtual void EndInput(){
		// In HIDE mode the panel was opened only for typing, so it closes again here.
		if(currentDisplayType == ChatMode.HIDE){
			myPanel.enabled = false;
		}
		else if(currentDisplayType == ChatMode.AUTOHIDE_ON){
			// Restarting the timer gives the full autohideTime, 4 seconds by default, before the
			// panel hides.
			lastMessage = Time.time;
			currentDisplayType = ChatMode.AUTOHIDE;
		}
	}
	
	public virtual void Update () {	
		// The toggle is ignored while the chat field has focus.
		if(!chatInput.myInput.selected && cInput.GetKeyDown("ToggleChatMode")){
			switch(currentDisplayType){
				case ChatMode.ALWAYS_ON:
					currentDisplayType = ChatMode.AUTOHIDE;
				break;
				case ChatMode.AUTOHIDE:
					currentDisplayType = ChatMode.HIDE;
					myPanel.enabled = false;
				break;
				case ChatMode.HIDE:
					currentDisplayType = ChatMode.ALWAYS_ON;
					myPanel.enabled = true;
				break;
				// Toggling while typing goes back to AUTOHIDE, and EndInput then leaves the mode
				// and the timer as they are.
				case ChatMode.AUTOHIDE_ON:
					currentDisplayType = ChatMode.AUTOHIDE;
				break;
			}
		}
		
		if(currentDisplayType == ChatMode.AUTOHIDE && myPanel.enabled){
			// Example: with the last message at 10.0 s, the panel hides on the first frame after
			// 14.0 s.
			if(Time.time - lastMessage > autohideTime)
				myPanel.enabled = false;
		}
	}
	
	public virtual void Start(){
		// The colors are turned into hex strings once here, for the color tags that
		// AttachNameAndColor builds.
		team1HexColor = DataUtils.ConvertColorToHex(pManager.localPlayerBox.normal.textColor);
		team2HexColor = DataUtils.ConvertColorToHex(pManager.enemyBox.normal.textColor);
		crewHexColor = DataUtils.ConvertColorToHex(pManager.crewMateBox.normal.textColor);
		myPanel = GetComponent(typeof(UIPanel)) as UIPanel;
	}
	
	public virtual void PlayerJoined(string playerName){
		// Join, rename and disconnect notices go to everyone through ReceiveRawChat, which skips
		// the mute list and name coloring.
		string newLine = "[FFC000]* " + playerName + " has joined *[-]";
		networkView.RPC("ReceiveRawChat", RPCMode.All, newLine);
	}
	
	public virtual void NameChange(string playerName, string oldName){
		string newLine = "[FFC000]* " + oldName + " has changed name to " + playerName + " *[-]";
		networkView.RPC("ReceiveRawChat", RPCMode.All, newLine);
	}
	
	public virtual void PlayerDisconnected(string playerName){
		string newLine = "[FFC000]* " + playerName + " has disconnected *[-]";
		networkView.RPC("ReceiveRawChat", RPCMode.All, newLine);
	}
	
	[RPC]
	public virtual void SendChat(string line, int playerId, int mType, bool isServer, NetworkMessageInfo info){
		// a sender speaks only as its own player, and only the server as the server
		if(pManager.LookupPlayerWithoutTeam(playerId).player != info.sender || (isServer && info.sender != Network.player))
			return;
		// The empty default means a non-ALL type that matches no branch is sent to no one.
		List<PlayerData> playerList = new List<PlayerData>();
		if(mType == (int)ChatMessageType.CREW){
			// null when the sender is not aboard a ship: nobody gets it
			playerList = pManager.GetPlayersInCrew(playerId) ?? playerList;
		}
		else if(mType == (int)ChatMessageType.TEAM){
			PlayerData tempPlayer = pManager.LookupPlayerWithoutTeam(playerId);
			if(tempPlayer.team == 1)
				playerList = pManager.teamOnePlayerInfo;
			else if(tempPlayer.team == 2)
				playerList = pManager.teamTwoPlayerInfo;
			else
				playerList = pManager.specPlayerInfo;
		}
		// ALL messages reach every machine, the server included, with one RPC.
		if(mType == (int)ChatMessageType.ALL){
			networkView.RPC("ReceiveChat", RPCMode.All, line, playerId, mType, isServer);
		}
		else{
			foreach(PlayerData player in playerList){
				// Other machines get an RPC. An entry on the server's own connection gets a direct
				// call instead, unless it is a bot, so bots sharing that connection add no copies.
				if(Network.player != player.player){
					networkView.RPC("ReceiveChat", player.player, line, playerId, mType, isServer);
				}
				else if(!player.bot){
					ReceiveChat(line, playerId, mType, isServer);
				}
			}
		}
	}
	
	[RPC]
	public virtual void ReceiveRawChat(string line){
		chatDisplay.UpdateChatDisplay(line);
		if(currentDisplayType == ChatMode.AUTOHIDE){
			myPanel.enabled = true;
			lastMessage = Time.time;
		}
	}
		
	[RPC]
	public virtual void ReceiveChat(string line, int playerId, int mType, bool isServer){
		// Muting is checked on the receiving side, so each player's mute list affects only their
		// own display.
		if(!muteList.Contains(playerId)){
			PlayerData pData = pManager.LookupPlayerWithoutTeam(playerId);
			line = AttachNameAndColor(line, pData, (ChatMessageType)mType, isServer);
			chatDisplay.UpdateChatDisplay(line);
			if(currentDisplayType == ChatMode.AUTOHIDE){
				myPanel.enabled = true;
				lastMessage = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Builds color-tagged text. Example: a team-1 player outside the viewer's crew sending team
	/// chat gives "[t1]name[-]: [t1](Team) text[-]", where t1 is team1HexColor.
	/// </summary>
	public virtual string AttachNameAndColor(string line, PlayerData pData, ChatMessageType messageType, bool isServer){
		string messageSender = pData.name;
		string senderColor = "FFFFFF";
		//Coloring time
		if(isServer && messageType == ChatMessageType.ALL)
			senderColor = "FFC000";
		else if((pData.playerId == pManager.GetLocalId() || pManager.IsPlayerInCrew(pData )))
			senderColor = crewHexColor;
		else if(pData.team == 1)
			senderColor = team1HexColor;
		else if(pData.team == 2)
			senderColor = team2HexColor;
		
		string messageType_string = "(All)";
		string messageColor = "FFFFFF";
		if(isServer && messageType == ChatMessageType.ALL)
			messageColor = "FFC000";
		else if(messageType == ChatMessageType.CREW){
			messageColor = crewHexColor;
			messageType_string = "(Crew)";
		}
		else if(messageType == ChatMessageType.TEAM && pData.team == 1){
			messageColor = team1HexColor;
			messageType_string = "(Team)";
		}
		else if(messageType == ChatMessageType.TEAM && pData.team == 2){
			messageColor = team2HexColor;
			messageType_string = "(Team)";
		}
		else if(messageType == ChatMessageType.TEAM){
			messageType_string = "(Team)";
		}
		
		return "[" + senderColor + "]" + messageSender + "[-]: " + "[" + messageColor + "]" + messageType_string + " " + line + "[-]";
	}
}
