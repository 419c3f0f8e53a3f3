/*
 * Opens the chat field when one of three keys is released, choosing the all, team or crew channel
 * and tinting the text to match. On submit, the message goes through ChatPanel, which routes it to
 * its recipients, and the field is cleared.
 */
using UnityEngine;

public class ChatInput : MonoBehaviour {
	
	public ChatPanel chatPanel;
	public UIInput myInput;
	public PlayerManager pManager;
	private ChatMessageType currentType;
	
	public virtual void Start () {
		myInput = GetComponent(typeof(UIInput)) as UIInput;
	}
	
	public virtual void OnSubmit () {
		string message = myInput.text;
		
		// Send message and clear the text input
		if(message.Length > 0){
			int messageTypeCast = (int)currentType;
	        // The server calls SendChat directly. A client sends it to the server by RPC, which
	        // supplies the real sender info.
	        if (Network.isServer)
	            chatPanel.SendChat(message, pManager.GetLocalId(), messageTypeCast, Network.isServer, new NetworkMessageInfo());
	    	else
	            chatPanel.networkView.RPC("SendChat", RPCMode.Server, message, pManager.GetLocalId(), messageTypeCast, Network.isServer);
	        myInput.text = string.Empty;
	    }
	    // EndInput runs even for an empty message, so the panel's display mode is restored either
	    // way.
	    chatPanel.EndInput();
	}

	public virtual void Update () {	
		if(!myInput.selected){
			// Keys are only read while the field is unfocused, so typing in it can't switch the
			// channel.
			if(cInput.GetKeyUp("TextChatAll")){
				myInput.selected = true;
				currentType = ChatMessageType.ALL;
				myInput.label.color = Color.white;
				chatPanel.StartInput();
			}
			if(cInput.GetKeyUp("TextChatTeam")){
				myInput.selected = true;
				currentType = ChatMessageType.TEAM;
				// Team 0 gets white, while teams 1 and 2 reuse PlayerManager's local-player and
				// enemy box colors.
				if(pManager.GetLocalTeam() == 0)
					myInput.label.color = Color.white;
                else if(pManager.GetLocalTeam() == 1)
					myInput.label.color = pManager.localPlayerBox.normal.textColor;
                else if(pManager.GetLocalTeam() == 2)
					myInput.label.color = pManager.enemyBox.normal.textColor;
				chatPanel.StartInput();
			}
			if(cInput.GetKeyUp("TextChatCrew")){
				myInput.selected = true;
				currentType = ChatMessageType.CREW;
				myInput.label.color = pManager.crewMateBox.normal.textColor;
				chatPanel.StartInput();
			}
		}
	}
}
