/*
 * Runs the lobby and start-up of a networked castle game on Unity's legacy Network API. Before
 * setup, OnGUI shows windows for name, color and player count. When the level loads, the host
 * registers itself as player 0, and each client sends RequestPlayer to the server. The server
 * gives the client a number and a free color and answers with InitializeClient. When playerCount
 * reaches maxPlayers, the server sends each client the other players' data through ReceivePlayer
 * and calls OnGameReady everywhere. Each peer then spawns its own castle through a buffered
 * SpawnCastle.
 */
using UnityEngine;

[System.Serializable]
public class CastlesNetworkInit : MonoBehaviour
{
	public  Transform castlePrefab;
	public  Transform playerPrefab;
	private Transform invisiblePlayer;
	public int maxPlayers = 1;

	private int playerCount;
	/// <summary>
	/// Shared roster of CastlePlayer entries. Entry 0 is read everywhere as the local player, so
	/// each peer's first Add must be its own entry.
	/// </summary>
	public UnityScript.Lang.Array playerList = new UnityScript.Lang.Array ();	

	public string playerName = "Testing";
	public Color playerColor = Color.yellow;
	
	private bool isInitialized = false;
	private bool gameStarted = false;
	
	private Rect playerWindow = new Rect (10, 60, 110, 50);
	private Rect serverWindow = new Rect (130, 60, 110, 50);
	
	/// <summary>
	/// The order here must match the switch in MakePlayerWindow, and the same four colors are tried
	/// in this order in RequestPlayer.
	/// </summary>
	private string[] colorSelection = {"Green", "Yellow", "Black", "Grey"};
	private int selectedColor = 0;

	private string[] playerNumbers = {"2", "3", "4"};
	
	public void OnGUI ()
	{		
		// Once initialized, this shows the local player's info. Before that, it shows the setup
		// windows.
		if (isInitialized)
			// Display network player info on the top-right corner
			GUI.Label (new Rect (Screen.width - 150, 20, 140, 50), "Player name: " + ((CastlePlayer)playerList[0]).name + "\nPlayer number: " + ((CastlePlayer)playerList[0]).number);
		else {
			// GUILayout.Window returns the rect after any dragging, so assigning it back keeps the
			// window where the user left it.
			playerWindow = GUILayout.Window (1, playerWindow, MakePlayerWindow, "Player Info");
			serverWindow = GUILayout.Window (2, serverWindow, MakeServerWindow, "Server Info");
		}
		
		if (isInitialized && !gameStarted) {
			GUI.contentColor = Color.blue;
			GUI.Label (new Rect (20, Screen.height - 60, 250, 20), "Ghost mode, waiting for more players");
		}			
	}
	
	public void MakePlayerWindow (int id) {
		GUILayout.Label ("Name:");	
		playerName = GUILayout.TextField (playerName);
		GUILayout.Label ("Color:");
		
		// Grid index 0 to 3 picks a color in the order of colorSelection.
		selectedColor = GUILayout.SelectionGrid (selectedColor, colorSelection, 1);
		
		switch (selectedColor) {
			case 0: playerColor = Color.green; break;
			case 1: playerColor = Color.yellow; break;
			case 2: playerColor = Color.black; break;
			case 3: playerColor = Color.grey; break;
			default: playerColor = Color.blue; break;
		}
	}
	
	public void MakeServerWindow (int id) {
		GUILayout.Label ("Max Players:");
		
		// The grid index is offset by 2, so button "3" is index 1 and sets maxPlayers to 3. The
		// initial maxPlayers of 1 gives index -1, which matches no button.
		int selectedNumber = GUILayout.SelectionGrid (maxPlayers - 2, playerNumbers, 3);
		
		maxPlayers = selectedNumber + 2;
	}
	
	public void OnNetworkLoadedLevel ()
	{
		// Placeholder player that the camera follows until OnGameReady destroys it.
		invisiblePlayer = (Transform)Instantiate (playerPrefab, new Vector3 (0, 2, 0), Quaternion.identity);
		Camera.main.SendMessage("SetTarget", invisiblePlayer);
		
		// Only the host registers itself here. A client's own entry arrives later through
		// InitializeClient.
		if (Network.isServer && !isInitialized) {
			// Subtract 1, so that the host isn't included for the number of connections		
			Network.maxConnections = maxPlayers - 1;
			
			CastlePlayer player = new CastlePlayer();
			// Post-increment gives the host number 0 and leaves playerCount at 1.
			player.number = playerCount++;
			player.name = playerName;
			player.color = playerColor;
			
			playerList.Add(player);
			isInitialized = true;
		}
		
		if (Network.isClient)
			if (Network.connections.Length > 0) // If the host already had connection to the server, handle it. Otherwise, so as to not complicate host initialization, that is handled in OnConnectedToServer()
				OnConnectedToServer();
	}
		
	[RPC]
	public void ReceivePlayer (int number, float r, float g, float b, string name, NetworkPlayer player) {
		CastlePlayer newServerPlayer = new CastlePlayer();
		newServerPlayer.number = number;
		newServerPlayer.color = new Color (r, g, b);
		newServerPlayer.name = name;
		newServerPlayer.player = player;
		
		playerList.Add (newServerPlayer);
		Debug.Log("Received info on player: " + newServerPlayer);
	}

	[RPC]
	public void InitializeClient (NetworkPlayer player, int number, float r, float g, float b) {
		Debug.Log("Client initialized with number " + number);
		CastlePlayer newClientPlayer = new CastlePlayer();
		newClientPlayer.player = player;
		newClientPlayer.name = playerName;
		newClientPlayer.number = number;
		newClientPlayer.color = new Color(r, g, b);
		
		playerList.Add(newClientPlayer);
		isInitialized = true;
	}

	[RPC]
	public void RequestPlayer (string name, float r, float g, float b, NetworkMessageInfo info) {
		Color newPlayerColor = new Color(r, g, b);
		
		bool colorNotUsed = true;
		
		// A colour that is already taken is replaced by the first free one of the colour choices.
		foreach (CastlePlayer p in playerList) {
			// Exact Color equality, so only a color identical to one already in use counts as
			// taken.
			if (newPlayerColor == p.color)
				colorNotUsed = false;
		}
		

		CastlePlayer newPlayer = new CastlePlayer();
		newPlayer.player = info.sender;
		// Numbers follow join order: the first client gets 1 and the second gets 2.
		newPlayer.number = playerCount++;
		
		if (colorNotUsed)
			newPlayer.color = newPlayerColor;
		else {
			Debug.Log ("Requested color already in use, giving player a free color");
			// Fallback if all four colors are taken. With green and yellow in use, for example,
			// the loop below picks black.
			newPlayer.color = Color.green;
			foreach (Color free in new Color[] {Color.green, Color.yellow, Color.black, Color.grey}) {
				colorNotUsed = true;
				foreach (CastlePlayer p in playerList)
					if (free == p.color)
						colorNotUsed = false;
				if (colorNotUsed) {
					newPlayer.color = free;
					break;
				}
			}
		}
		newPlayer.name = name;
		
		playerList.Add (newPlayer);
		
		// Sent to the requester only, which also receives its own NetworkPlayer as the first
		// argument.
		networkView.RPC ("InitializeClient", info.sender, info.sender, newPlayer.number, newPlayer.color.r,
														  newPlayer.color.g, newPlayer.color.b);
		
		// Game start!
		if (Network.isServer && playerCount == maxPlayers) {
			foreach (CastlePlayer p1 in playerList) {
				foreach (CastlePlayer p2 in playerList) {
					// No need to send player data for self
					if (p1.player != p2.player && p1.player.ToString() != "0") {
						Debug.Log ("Sending info on player " + p2.player + " to player " + p1.player);
						networkView.RPC ("ReceivePlayer", p1.player, p2.number,
														  p2.color.r, p2.color.g, p2.color.b,
														  p2.name, p2.player);
					}
				}
			}
			
			Debug.Log("All " + playerCount + " player(s) connected, starting game.");
			// RPCMode.All runs OnGameReady on the server as well as on every client.
			networkView.RPC ("OnGameReady", RPCMode.All);
		}
	}
	
	[RPC]
	public void OnGameReady () {
		Debug.Log ("Starting game with player number " + ((CastlePlayer)playerList[0]).number);
		
		// The view ID is allocated on this peer, which makes the spawned castle this peer's own,
		// so isMine is true for it in SpawnCastle.
		NetworkViewID viewID = Network.AllocateViewID();
		// The corner depends on the player number: 0 is (-40,-40), 1 is (-40,40), 2 is (40,-40)
		// and 3 is (40,40). The camera goes 5 units further out along each axis and 5 units up.
		if (((CastlePlayer)playerList[0]).number == 0) {
			// AllBuffered stores the call on the server, so it is also run for peers that receive
			// it later.
			networkView.RPC ("SpawnCastle", RPCMode.AllBuffered, viewID, new Vector3 (-40, 1, -40), ((CastlePlayer)playerList[0]).number);
			Camera.main.transform.position = new Vector3 (-45, 5, -45);
		}
		else if (((CastlePlayer)playerList[0]).number == 1) {
			networkView.RPC ("SpawnCastle", RPCMode.AllBuffered, viewID, new Vector3 (-40, 1, 40), ((CastlePlayer)playerList[0]).number);
			Camera.main.transform.position = new Vector3 (-45, 5, 45);
		}
		else if (((CastlePlayer)playerList[0]).number == 2) {
			networkView.RPC ("SpawnCastle", RPCMode.AllBuffered, viewID, new Vector3 (40, 1, -40), ((CastlePlayer)playerList[0]).number);
			Camera.main.transform.position = new Vector3 (45, 5, -45);
		}
		else if (((CastlePlayer)playerList[0]).number == 3) {
			networkView.RPC ("SpawnCastle", RPCMode.AllBuffered, viewID, new Vector3 (40, 1, 40), ((CastlePlayer)playerList[0]).number);
			Camera.main.transform.position = new Vector3 (45, 5, 45);
		}
		else Debug.Log ("Invalid player number given during game start: " + ((CastlePlayer)playerList[0]).number);
		
		gameStarted = true;
		
		// The placeholder is removed once the real castle exists.
		Destroy (invisiblePlayer.gameObject);
	}
	
	/// <summary>
	/// Searches the roster by number and returns red when no entry matches.
	/// </summary>
	public Color GetColor (int playerNumber) {
		foreach (CastlePlayer player in playerList) {
			if (player.number == playerNumber)
				return player.color;
		}
		Debug.Log ("Couldn't find color for player " + playerNumber);
		return Color.red;
	}
	
	[RPC]
	public void SpawnCastle (NetworkViewID viewID, Vector3 position, int number) {
		// Every peer runs this for every castle. Assigning the viewID links the instance to the
		// peer that allocated it.
		Transform newCastle = (Transform)Instantiate (castlePrefab, position, transform.rotation);
		newCastle.GetComponent<NetworkView>().viewID = viewID;
		
		// Another player's castle takes its color from the roster. Your own castle uses entry 0's
		// color.
		if (!newCastle.GetComponent<NetworkView>().isMine) {
			newCastle.name = newCastle.name + "Remote";
			
			Debug.Log("Looking up color for player " + number);
			Color playerColor = GetColor(number);
			
			newCastle.renderer.material.color = playerColor;
		}
		else {
			newCastle.renderer.material.color = ((CastlePlayer)playerList[0]).color;
			Debug.Log ("Instantiated own castle");
		}
		
	}
			
	public void OnConnectedToServer () {
		// Sends the name and color currently chosen in the UI to the server.
		networkView.RPC ("RequestPlayer", RPCMode.Server, playerName, playerColor.r,  playerColor.g,  playerColor.b);
	}

	public void OnPlayerConnected (NetworkPlayer player) {
		Debug.Log("Server: player " + player.ToString() + " connected");
		
		// Players who join after the start are disconnected, and passing true notifies them.
		if (gameStarted) {
			Debug.Log("Rejecting new player as the game is already started");
			Network.CloseConnection(player, true);
		}
	}

	public void OnPlayerDisconnected (NetworkPlayer player) {
		// Removes the leaving player's buffered RPCs and network objects so they are not replayed
		// to others.
		Network.RemoveRPCs(player, 0);
		Network.DestroyPlayerObjects(player);
	}
}
