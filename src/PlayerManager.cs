/*
 * Keeps the roster of every connected player in three lists (spectators, team one, team two) and
 * keeps it in step across machines with Unity's legacy networking RPCs. The server hands out ids
 * in ServerInitPlayer, broadcasts each record with buffered AddPlayer, and then tells the owner
 * its id through InitPlayer, which sends the name back through UpdatePart. Team moves, ship
 * abandonment and disconnects follow the same pattern: a request checked on the server against its
 * sender, then a buffered broadcast that every machine applies. Scores, resources and pings live
 * on the server, and clients pull them as a packed Base64 payload. It also drives the local death
 * cam, HUD, hit marker and kill feed, and refreshes the voice sender's teammate list after each
 * roster change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

[System.Serializable]
public class PlayerManager : MonoBehaviour{
	
	public Camera mainCam;
	public TeamUI teamUI;
	
	public int killDisplayTimer=3;
	public Notifications notes;
	
	/// <summary>
	/// Identity of this machine's player, filled in by InitPlayer and MovePlayer; localTeam uses
	/// the roster codes 0 spectators, 1 team one, 2 team two and starts at 0.
	/// </summary>
	private NetworkPlayer localPlayer;
	private int localId;
	private NetworkViewID localTransformViewID;
	private bool alive=false;
	private int localTeam;
	private int localRole;
	private String localName;
	
	/// <summary>
	/// Next id the server hands out, shared by GetNewPlayerId and ServerInitPlayer; it starts at 1
	/// and only grows, so a real id never equals the -1 that failed lookups return.
	/// </summary>
	private int playerIdCounter = 1;
	
	/// <summary>
	/// True until MovePlayer or AbandonShip places the local player; while it is set,
	/// OnApplicationFocus leaves the cursor unlocked.
	/// </summary>
	private bool showTeamMenu=true;
	
	//data stuff
	public List<PlayerData> teamOnePlayerInfo = new List<PlayerData>();
	/// <summary>
	/// The switch lookups in this class map team 0, 1 and 2 to the spectator, team one and team two
	/// lists, so a record is found only in the list that matches its team field.
	/// </summary>
	public List<PlayerData> teamTwoPlayerInfo = new List<PlayerData>();
	public List<PlayerData> specPlayerInfo = new List<PlayerData>();
	public int team1Score;
	public int team2Score;
	/// <summary>
	/// Recent kill-feed entries; PlayerDead appends them and UpdateKills drops those older than
	/// killDisplayTimer seconds.
	/// </summary>
	public List<KillData> kills = new List<KillData>();
	
	/// <summary>
	/// Time of the last hit reported to this machine; ShowHit fades the marker over hitMarkerTime
	/// seconds from it.
	/// </summary>
	private float lastHit;
	private float hitMarkerTime = 1;
	
	public Texture hitMarkerTexture;
	private int hitMarkerWidth = 60;
	
	public GUIStyle localPlayerBox;
	public GUIStyle crewMateBox;
	public GUIStyle regBox;
	public GUIStyle enemyBox;
	
	public Transform myShip;
	
	private String myName="n00b";
	
	/// <summary>
	/// Cap applied by GiveTeamRes. startingRes is replaced in Start by the saved server setting (15
	/// if none) and is given to each new player and on each score reset.
	/// </summary>
	public int maxRes=100;
	public int startingRes=5;
	
	/// <summary>
	/// Sub-unit resource income carried between GiveTeamRes calls, one value per team.
	/// </summary>
	private float team1ResFraction;
	private float team2ResFraction;
	
	/// <summary>
	/// Server-side timer for UpdatePings, which FixedUpdate runs at most once every pingInterval
	/// seconds.
	/// </summary>
	private float lastPing;
	private float pingInterval=2;
	
	public GameObject scoreboard;
	public TargetInfo targetInfo;
	public SectorCapturebar capturebar;
	public AudioSource weakpointHit;
	public CurrentData currentData;
	
	/// <summary>
	/// Set in Start and whenever fresh score data arrives; nothing in this class clears it.
	/// </summary>
	public bool scoreUpdates;
	
	public ScorePopUpper scorePopper;
	
	public BotMaster botMaster;
	
	public ChatPanel chatPanel;
	public GameObject teamPanel;
	
	public ConnectingWindow connectingWindow;
	
	public ShipLister shipLister;
	
	public BOTCNetworkUSpeakSender myUSpeakSender;
	public Transform uSpeakSenderPrefab;
	
	/// <summary>
	/// Saved name, starting resources and sound volume are read here, before any roster code can
	/// use them.
	/// </summary>
	public void Start(){
		myName = PlayerPrefs.GetString("PlayerName","New Player");
		targetInfo=(TargetInfo)GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo));
		startingRes = PlayerPrefs.GetInt("ServerStartingRes",15);
		weakpointHit.volume = PlayerPrefs.GetFloat("Sound",1.0f);
		currentData=(CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData));
		scoreUpdates=true;
		
		//if we're the server and we're not just a dedicated server
		//i.e. when loading up the first time into the game and there's no level callback
		if(Network.isServer && !MasterServer.dedicatedServer){
			OnPlayerConnected(Network.player);
		}
		
		//Find my uSpeakSender
		FindMyUSpeakSender();
	}
	
	/// <summary>
	/// Picks the first uSpeakSender-tagged object whose NetworkView belongs to this machine. If
	/// none exists yet, as before InitPlayer has spawned one, myUSpeakSender is left unchanged.
	/// </summary>
	public void FindMyUSpeakSender(){
		//it would be far nicer if we could get this from our transforms, but due to newtworked objects needing to be instantiated,
		//they ultimately end up at the root of the scene hierarchy via the magic of Destroyed on Disconnect Network RPC calls, 
		//so we can't get usefully create a parent child relationship with them
		GameObject[] senders = GameObject.FindGameObjectsWithTag("uSpeakSender");
		foreach(GameObject g in senders){
			if(g.networkView.isMine){
				myUSpeakSender = (BOTCNetworkUSpeakSender)g.GetComponent(typeof(BOTCNetworkUSpeakSender));
				break;
			}
		}
	}
	
	/// <summary>
	/// Gives the local voice sender the NetworkPlayers of every human in the local player's list,
	/// the local player included. Every roster change calls this, so voice follows team moves.
	/// localTeam must be 0, 1 or 2; any other value leaves myTeam null and the loop throws.
	/// </summary>
	public void PushTeamDataToLocalUSpeak(){
		//if we haven't got a USpeak Sender for ourselves, try to find it
		if(!myUSpeakSender){
			FindMyUSpeakSender();
			
			//if STILL nothing, return
			if(!myUSpeakSender){
				return;
			}
		}
		//get the player's team
		List<PlayerData> myTeam = null;
		switch(localTeam){
			case 0:
				myTeam = specPlayerInfo;
				break;
			case 1:
				myTeam = teamOnePlayerInfo;
				break;
			case 2:
				myTeam = teamTwoPlayerInfo;
				break;
		}
		
		//make a list of NetworkPlayer objects
		List<NetworkPlayer> players = new List<NetworkPlayer>();
		
		foreach(PlayerData p in myTeam){
			//ignore the bot, no need to stream them audio
			if(!p.bot){
				players.Add(p.player);
			}
		}
		
		//now push the list to our uSpeak sender
		myUSpeakSender.teamPlayers = players.ToArray();
	}
	
	public void ShowTeamMenu(){
		showTeamMenu = true;
	}
	
	public bool IsShowingTeamMenu(){
		return showTeamMenu;
	}
	
	//for when alt+tabbed from game
	public void OnApplicationFocus (){
		// Relocks the cursor on regaining focus only while neither the team menu nor the ship list
		// needs the pointer.
		if(!showTeamMenu && !teamUI.GetShowShips()){
			Screen.lockCursor = true;
		}
	}
	
	/// <summary>
	/// Uses the same counter as ServerInitPlayer, so ids stay unique across both paths.
	/// </summary>
	public int GetNewPlayerId(){
		int id = playerIdCounter;
		playerIdCounter++;
		return id;
	}
	
	/// <summary>
	/// An unknown team code gives a count of 0.
	/// </summary>
	public int GetTeamCount(int team){
		int count=0;
		switch(team){
			case 0:
				count = specPlayerInfo.Count;
				break;
			case 1:
				count = teamOnePlayerInfo.Count;
				break;
			case 2:
				count = teamTwoPlayerInfo.Count;
				break;
		}
		return count;
	}
	
	public List<PlayerData> GetLocalTeamPlayers(){
		return GetTeam(localTeam);
	}
	
	/// <summary>
	/// Unlike the switch lookups, any code other than 1 or 2 falls back to the spectator list,
	/// including the negative team of a failed lookup.
	/// </summary>
	public List<PlayerData> GetTeam(int team){
		List<PlayerData> teamPlayerInfo = null;
		if(team==1){
			teamPlayerInfo = teamOnePlayerInfo;
		}
		else if(team==2){
			teamPlayerInfo = teamTwoPlayerInfo;
		}
		else {
			teamPlayerInfo = specPlayerInfo;
		}
		return teamPlayerInfo;
	}
	
	/// <summary>
	/// Team one then team two, with spectators left out; this is why ResetPlayerScores and
	/// UpdatePings skip spectators.
	/// </summary>
	public List<PlayerData> GetAllPlayers(){
		List<PlayerData> allPlayers = new List<PlayerData>();
		foreach(PlayerData info in teamOnePlayerInfo){
			allPlayers.Add(info);
		}
		foreach(PlayerData info in teamTwoPlayerInfo){
			allPlayers.Add(info);
		}
		return allPlayers;
	}
	
	public List<PlayerData> GetAllPlayersPlusSpec(){
		List<PlayerData> allPlayers = new List<PlayerData>();
		foreach(PlayerData info in teamOnePlayerInfo){
			allPlayers.Add(info);
		}
		foreach(PlayerData info in teamTwoPlayerInfo){
			allPlayers.Add(info);
		}
		foreach(PlayerData info in specPlayerInfo){
			allPlayers.Add(info);
		}
		
		return allPlayers;
	}
	
	public NetworkPlayer GetLocalPlayer(){
		return localPlayer;
	}
	
	public int GetLocalTeam(){
		return localTeam;
	}
	
	public int GetLocalId(){
		return localId;
	}
	
	/// <summary>
	/// Searches only the given team's list, so a record that has moved teams is not found under its
	/// old code. A miss returns a new placeholder with id -1 that is not stored, and writes to it
	/// are lost. team must be 0, 1 or 2; otherwise the list stays null and the foreach throws.
	/// </summary>
	public PlayerData LookupPlayerId(int id, int team){
		List<PlayerData> teamPlayerInfo = null;
		switch(team){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData info in teamPlayerInfo){
			if(info.playerId==id){
				return info;
			}
		}
		return new PlayerData{name="Unknown", team=0, playerId=-1};
	}
	
	/// <summary>
	/// Same search as LookupPlayerId, but it matches on the network connection and returns the
	/// first record that has it.
	/// </summary>
	public PlayerData LookupPlayer(NetworkPlayer player, int team){
		List<PlayerData> teamPlayerInfo = null;
		switch(team){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData info in teamPlayerInfo){
			if(info.player==player){
				return info;
			}
		}
		return new PlayerData{name="Unknown", team=0, playerId=-1};
	}
	
	/// <summary>
	/// Checks team one, then team two, then spectators, and returns the first match. A miss never
	/// returns null. It returns a fresh, unsaved record with playerId -1 and team set to minus the
	/// id: for example, id 7 gives team -7.
	/// </summary>
	public PlayerData LookupPlayerWithoutTeam(int id){
		foreach(PlayerData info in teamOnePlayerInfo){
			if(info.playerId==id){
				return info;
			}
		}
		foreach(PlayerData info in teamTwoPlayerInfo){
			if(info.playerId==id){
				return info;
			}
		}
		foreach(PlayerData info in specPlayerInfo){
			if(info.playerId==id){
				return info;
			}
		}
		
		return new PlayerData{name="Unknown", team=-1 * id, playerId=-1};
	}
	
	public void SetAlive(bool val){
		alive=val;
	}
	
	public bool GetAlive(){
		return alive;
	}	
	
	/// <summary>
	/// Applies the deltas to the result of LookupPlayerWithoutTeam, so an unknown id changes only a
	/// throwaway placeholder. A positive score shows a popup on the owner's machine: by RPC for a
	/// remote human, or by direct call when the owner is this machine. Bots, spectators and
	/// placeholders get no popup.
	/// </summary>
	public void UpdatePlayerScore(int id, int addScore, int addKills, int addDeaths, String scoreDesc){
		PlayerData info = LookupPlayerWithoutTeam(id);
		info.score += addScore;
		info.kills += addKills;
		info.deaths += addDeaths;
		
		if(addScore>0 && !info.bot && Network.player!=info.player && info.team!=0 && info.playerId != -1){
			networkView.RPC("PopUpScore",info.player,addScore,scoreDesc);
		}
		else if(addScore>0 && !info.bot && Network.player==info.player && info.team!=0 && info.playerId != -1){
			PopUpScore(addScore,scoreDesc);
		}
	}
	
	[RPC]
	public void PopUpScore(int amount, String desc){
		scorePopper.AddScorePopup(amount, desc);
	}
	
	[RPC]
	public void ResetPlayerScores(){
		// Only team players are reset; spectators keep their numbers. Each team player is also
		// given startingRes again.
		List<PlayerData> allPlayers = GetAllPlayers();
		foreach(PlayerData info in allPlayers){
			info.kills = 0;
			info.deaths = 0;
			info.score = 0;
			info.res = startingRes;
		}
	}
	
	/// <summary>
	/// Adds a kill-feed entry on every machine, with team code 3 for a killer or victim who is in
	/// this machine's ship crew. On the victim's own machine it switches to the death camera named
	/// by camID and mutes the ship's listeners. After deathCamLength seconds it returns to the main
	/// camera in spectator mode: HUD hidden, sectors reset and ship list shown.
	/// </summary>
	[RPC]
	public IEnumerator PlayerDead(NetworkViewID camID, float deathCamLength, int player, String playerName, int playerTeam, int killer, String weapon){
		//get info on killer
		PlayerData killerData = LookupPlayerWithoutTeam(killer);
		//update scoreboard
		KillData kill = new KillData();
		kill.killed = playerName;
		kill.killedTeam = playerTeam;
		kill.killer = killerData.name;
		kill.killerTeam = killerData.team;
		kill.killedBy = weapon;
		kill.timestamp = Time.time;
			
		PlayerData pData = LookupPlayerWithoutTeam(player);
		if(pData != null && IsPlayerInCrew(pData)){
			kill.killedTeam = 3;
		}
		
		PlayerData kData = LookupPlayerWithoutTeam(killer);
		if(kData != null && IsPlayerInCrew(kData)){
			kill.killerTeam = 3;
		}
		
		kills.Add(kill);
		//if this was my id, show the death cam
		if(player==localId){
			GameObject[] cams = GameObject.FindGameObjectsWithTag("DeathCam");
			foreach(GameObject cam in cams){
				// Death cams are found by tag and matched on NetworkViewID against camID.
				if(((NetworkView)cam.GetComponent(typeof(NetworkView))).viewID==camID){
					cam.camera.enabled=true;
					((AudioListener)cam.GetComponent(typeof(AudioListener))).enabled = true;
				
					CurrentData currentData=(CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData));
					
					currentData.DisableCurrentCam();
					currentData.SetCurrentCam(cam.camera);
					break;
				}
			}
			// Turns off every listener on the ship, leaving the death cam's listener as the one
			// that hears audio.
			if(myShip){
				foreach(AudioListener listener in myShip.GetComponentsInChildren<AudioListener>()){
					listener.enabled = false;
				}
			}
			
			//wait until the death cam is done playing to switch to the listen cam
			yield return new WaitForSeconds(deathCamLength);
			
			//desable lock sprits
			teamUI.lockSprite.gameObject.SetActive(false);
			this.alive=false;
			teamUI.SetAlive(false);
			//reenable main cam once it is destroyed
			mainCam.enabled=true;
				
			Debug.Log("Enable main cam audio - PlayerDead");
			((AudioListener)mainCam.GetComponent(typeof(AudioListener))).enabled = true;
			Screen.lockCursor = false;
			
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			foreach(GameObject sector in sectors){
				((SectorControl)sector.GetComponent(typeof(SectorControl))).ResetSector();
			}
			teamUI.hudHP.gameObject.SetActive(false);
			teamUI.hudCrew.gameObject.SetActive(false);
			teamUI.hudWeapon.Deactivate();
			//as you will be dead, spectating, thus show ships
			teamUI.DisplayShips();
			targetInfo.ResetAll();
			teamUI.targetPanel.gameObject.SetActive(false);
			
			shipLister.SetToTop();
		}
	}
	
	[RPC]
	public void ResetPlayer(){
		// Drops the local player back to spectating without the death cam: main camera and its
		// listener on, cursor free, respawn queue cleared and HUD hidden. A spectator (localTeam
		// 0) is not shown the ship list.
		Debug.Log("ResetPlayer");
		alive = false;
		
		//reenable main cam once it is destroyed
		mainCam.enabled=true;
			
		Debug.Log("Enable main cam audio - ResetPlayer");
		((AudioListener)mainCam.GetComponent(typeof(AudioListener))).enabled = true;
		Screen.lockCursor = false;
		
		//no longer waiting to respawn (or announce it)
		teamUI.SetInQueue(false);
		
		//if we aren't spec
		if(localTeam!=0 ){
			//as you will be dead, spectating, thus show ships
			teamUI.DisplayShips();
		}
		
		targetInfo.ResetAll();
		teamUI.targetPanel.gameObject.SetActive(false);
		teamUI.hudHP.gameObject.SetActive(false);
		teamUI.hudCrew.gameObject.SetActive(false);
		teamUI.hudWeapon.Deactivate();
	}
	
	/// <summary>
	/// Goes through UpdatePart on the server, which may append (1) to make the name unique. Nothing
	/// is sent when the name already matches.
	/// </summary>
	public void RenameMe(String newName){
		PlayerData info = LookupPlayerWithoutTeam(localId);
		if(newName != info.name){
			if(Network.isServer){
				UpdatePart(localId, newName, localTeam, true, new NetworkMessageInfo());
			}
			else {
				networkView.RPC("UpdatePart", RPCMode.Server, localId, newName, localTeam, true);
			}
		}
	}
	
	[RPC]
	public void InitPlayer(NetworkPlayer player, int id){
		Debug.Log("Received player init " + player + ". ViewIDs ");
		localPlayer = player;
		localId = id;
		//our voice, now that it can tell whose it is
		Network.Instantiate(uSpeakSenderPrefab, Vector3.zero, Quaternion.identity, 0);
		
		if(Network.isServer){
			UpdatePart(localId, myName, localTeam, false, new NetworkMessageInfo());
		}
		else {
			networkView.RPC("UpdatePart", RPCMode.Server, localId, myName, localTeam, false);
		}
		
		connectingWindow.SuccessClose();
		
		Debug.Log("Network.isServer: " + Network.isServer);
		Debug.Log("MasterServer.dedicatedServer: " + MasterServer.dedicatedServer);
		
		//only show this ui if we aren't a dedicated
		if(!Network.isServer || !MasterServer.dedicatedServer){
			((AudioListener)mainCam.GetComponent(typeof(AudioListener))).enabled = true;
		}
		
		teamPanel.SetActive(true);
	}
	
	[RPC]
	public void UpdatePart(int id, string playerName, int teamNum, bool nameChange, NetworkMessageInfo senderInfo){
		//only the player's own connection may change it
		if(LookupPlayerWithoutTeam(id).player != senderInfo.sender) return;
		// CheckName skips this id, so a player keeping their own name gets it back unchanged.
		playerName = CheckName(playerName, id);
		List<PlayerData> teamPlayerInfo = null;
		int kills = 0, score = 0, deaths = 0;
		string oldName = null;
		switch(teamNum){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData info in teamPlayerInfo){
			if(info.playerId==id){
				kills = info.kills;
				score = info.score;
				deaths = info.deaths;
				oldName = info.name;
				break;
			}
		}
		
		if(nameChange && playerName!=oldName){ //they bought a new name and it is unique
			chatPanel.NameChange(playerName, oldName);
		}
		else if(!nameChange){
			chatPanel.PlayerJoined(playerName);
		}
		
		// AllBuffered, so clients joining later replay the final name after the earlier AddPlayer.
		networkView.RPC("UpdatePlayer", RPCMode.AllBuffered, id, playerName, teamNum, kills, score, deaths);
	}
	
	/// <summary>
	/// Recursive: each clash with another id appends (1) and restarts the scan over all three
	/// lists. Example: if others hold Ace and Ace(1), Ace becomes Ace(1) and then Ace(1)(1).
	/// </summary>
	public string CheckName(string newName, int id){
		foreach(PlayerData info in teamOnePlayerInfo){
			if(info.name==newName && info.playerId!=id){
				return CheckName(newName + "(1)", id);
			}
		}
		foreach(PlayerData info in teamTwoPlayerInfo){
			if(info.name==newName && info.playerId!=id){
				return CheckName(newName + "(1)", id);
			}
		}
		foreach(PlayerData info in specPlayerInfo){
			if(info.name==newName && info.playerId!=id){
				return CheckName(newName + "(1)", id);
			}
		}
		return newName;
	}
	
	[RPC]
	public void UpdatePlayer(int id, string name, int teamNum, int kills, int score, int deaths){
		List<PlayerData> teamPlayerInfo = null;
		switch(teamNum){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData info in teamPlayerInfo){
			if(info.playerId==id){
				info.name=name;
				info.team=teamNum;
				info.kills=kills;
				info.score=score;
				info.deaths=deaths;
				break;
			}
		}
	}
	
	public void OnNetworkLoadedLevel(){
		//for each player that is already connected, create stuff here (it will error if we report to network.connections.length
		if(Network.isServer && Network.connections.Length>0){
			foreach(NetworkPlayer player in Network.connections){
				OnPlayerConnected(player);
			}
		}
	}
	
	public void OnPlayerConnected(NetworkPlayer player){
		ServerInitPlayer(player);
	}
	
	[RPC]
	public void ServerInitPlayer(NetworkPlayer player){
		Debug.Log("ServerInitPlayer");
		if(Network.isServer){
			PlayerData info = new PlayerData();
			info.player = player;
			info.name = "Unknown Player";
			info.team = 0;
			info.kills = 0;
			info.score = 0;
			info.deaths = 0;
			info.bot = false;
			info.res = startingRes;
			info.playerId=playerIdCounter;
			playerIdCounter++;
			
			//tell everyone of this player's existance
			networkView.RPC("AddPlayer", RPCMode.AllBuffered,info.player, info.name, info.team, info.kills, info.score, info.deaths, info.playerId, info.bot, info.res);
			
			//tell this player, if it's us, don't use RPC for yourself, you local check
			if(Network.player==player){
				InitPlayer(player, info.playerId);
			}
			//else, send an rpc
			else {
				networkView.RPC("InitPlayer", player, player, info.playerId);
			}
		}
	}
	
	/// <summary>
	/// Client-side way to ask the server to run ServerInitPlayer for this connection.
	/// </summary>
	public void TellServerToInit(){
		Debug.Log("TellServerToInit - Player Manager");
		networkView.RPC("ServerInitPlayer", RPCMode.Server, Network.player);
	}
	
	[RPC]
	public void RemoveNetworkPlayer(NetworkPlayer player){
		PlayerData playerInfo=null;
		bool found = false;
		String name=null;
		foreach(PlayerData info in teamOnePlayerInfo){
			if(player==info.player){
				playerInfo=info;
				found=true;
				name = playerInfo.name;
				break;
			}
		}
		if(found) teamOnePlayerInfo.Remove(playerInfo);
		
		if(!found){
			foreach(PlayerData info in teamTwoPlayerInfo){
				if(player==info.player){
					playerInfo=info;
					found=true;
					name = playerInfo.name;
					break;
				}
			}
			if(found) teamTwoPlayerInfo.Remove(playerInfo);
		}
		if(!found){
			foreach(PlayerData info in specPlayerInfo){
				if(player==info.player){
					playerInfo=info;
					found=true;
					name = playerInfo.name;
					break;
				}
			}
			if(found) specPlayerInfo.Remove(playerInfo);
		}
		
		if(Network.isServer){
			if(found){
				botMaster.ReplacePlayer();
			}
			
			chatPanel.PlayerDisconnected(name);
			
			// The record has already left its list, so this mainly clears the ship's crew slot;
			// the second list removal finds nothing to remove.
			RemovePlayer(playerInfo);
			
			Network.RemoveRPCs(player, 0);
			Debug.Log ("Cleaning up player after RemoveRPCs");
			Network.DestroyPlayerObjects(player);
			Debug.Log ("Cleaning up player after DestroyPlayerObjects");
		}
		
		PushTeamDataToLocalUSpeak();
	}
	
	/// <summary>
	/// Unity raises this on the server; the buffered broadcast makes every machine, later joiners
	/// included, drop the record.
	/// </summary>
	public void OnPlayerDisconnected(NetworkPlayer player){
		networkView.RPC("RemoveNetworkPlayer", RPCMode.AllBuffered, player);
	}
	
	//destoy player data
	public void destroyPlayer(PlayerData playerInstance){
		Debug.Log("Destroying objects belonging to view ID " + playerInstance.transformViewID);
		// Network.Destroy removes the object with this view id on every machine.
		Network.Destroy(playerInstance.transformViewID);
		Debug.Log("DONE Destroying object");
	}
	
	/// <summary>
	/// Sorts by descending score when passed to List.Sort. Comparing a 10-score player with a
	/// 25-score player returns 25 - 10 = 15, so the 25 sorts first.
	/// </summary>
	public int sortScore(PlayerData player1, PlayerData player2){
		return player2.score - player1.score;
	}
	
	//try to move to a new team
	public void JoinTeam(int team){
		// The host calls RequestTeamMove directly with an empty message info; a client sends it to
		// the server as an RPC.
		Debug.Log("JoinTeam " + team);
		if(Network.isServer){
			RequestTeamMove(localId, localTeam, team, new NetworkMessageInfo());
		}
		else{
			networkView.RPC("RequestTeamMove", RPCMode.Server, localId, localTeam, team);
		}
	}
	
	[RPC]
	public void RequestTeamMove(int player, int fromTeam, int toTeam, NetworkMessageInfo info){
		PlayerData requester=LookupPlayerWithoutTeam(player);
		if(requester.player != info.sender) return;
		bool move = false;
		
		if(toTeam==0){
			move=true;
		}
		else if(toTeam==1){
			if(requester.team==1){
				move=true;
			}
			else if(requester.team==2 && teamOnePlayerInfo.Count<teamTwoPlayerInfo.Count){
				move=true;
			}
			else if(requester.team==0 && teamOnePlayerInfo.Count<=teamTwoPlayerInfo.Count){
				move=true;
			}
		}
		else if(toTeam==2){
			if(requester.team==2){
				move=true;
			}
			else if(requester.team==1 && teamTwoPlayerInfo.Count<teamOnePlayerInfo.Count){
				move=true;
			}
			else if(requester.team==0 && teamTwoPlayerInfo.Count<=teamOnePlayerInfo.Count){
				move=true;
			}
		}
		
		if(move){
			//the server's record of the team, as the requester's may not have had the last move yet
			networkView.RPC("MovePlayer", RPCMode.AllBuffered, player, requester.team, toTeam);
		}
		else {
			// A refusal goes by RPC, on the notification object's own NetworkView, to a remote
			// requester, or straight to the local notes when the requester is the host.
			if(Network.player!=requester.player){
				((NetworkView)notes.GetComponent(typeof(NetworkView))).RPC("AddNotification", requester.player, "This team has too many players already!");
			}
			else {
				notes.AddNotification("This team has too many players already!");
			}
		}
	}
	
	public void logPlayerData(PlayerData data){
		//log the pop of the player
		Debug.Log("Player:" + data.player);
		Debug.Log("id:" + data.playerId);
		Debug.Log("team:" + data.team);
		Debug.Log("name:" + data.name);
		Debug.Log("kills:" + data.kills);
		Debug.Log("score:" + data.score);
		Debug.Log("deaths:" + data.deaths);
	}
	
	[RPC]
	public void MovePlayer(int player, int fromTeam, int toTeam){
		Debug.Log("MovePlayer from " + fromTeam + " to " + toTeam);
		List<PlayerData> start = null;
		List<PlayerData> end = null;
		PlayerData info = null;
		switch(fromTeam){
			case 0:
				start = specPlayerInfo;
				break;
			case 1:
				start = teamOnePlayerInfo;
				break;
			case 2:
				start = teamTwoPlayerInfo;
				break;
		}
		switch(toTeam){
			case 0:
				end = specPlayerInfo;
				break;
			case 1:
				end = teamOnePlayerInfo;
				break;
			case 2:
				end = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData data in start){
			if(data.playerId==player){
				info = data;
				info.team=toTeam;
				break;
			}
		}
		
		
		end.Add(info);
		start.Remove(info);

		if(Network.isServer){
			GameObject ship = FindPlayerShip(info);
			if(ship){
				((ShipInfo)ship.GetComponent(typeof(ShipInfo))).RemovePlayer(info.playerId);
			}
			if(toTeam!=0 && fromTeam==0){
				botMaster.PlayerAdded(toTeam);
			}
			if(toTeam==0 && fromTeam!=0){
				botMaster.ReplacePlayer();
			}
		}
		
		// For the local player: update the team UI, close the team menu, mark the player not
		// alive, send the spectator camera to the team's mothership and rebuild the ship list.
		if(player==localId){
			localTeam=toTeam;
			if(toTeam!=0){
				teamUI.DisplayShips();
			}
			teamUI.SetTeam(localTeam);
			teamUI.SetLocalPlayer(localPlayer);
			teamUI.SetLocalId(localId);
			showTeamMenu=false;
			this.alive=false;
			teamUI.SetAlive(false);
			((SpectatorCamera)mainCam.GetComponent(typeof(SpectatorCamera))).MoveToMothership(toTeam);
			
			teamUI.RebuildShipList(localTeam);
		}
		
		PushTeamDataToLocalUSpeak();
	}
	
	/// <summary>
	/// Uses the same host-or-RPC routing as JoinTeam.
	/// </summary>
	public void TryAbandonShip(){
		if(Network.isServer){
			RequestAbandonShip(this.localId, this.localTeam, new NetworkMessageInfo());
		}
		else {
			networkView.RPC("RequestAbandonShip", RPCMode.Server, this.localId, this.localTeam);
		}
	}
	
	[RPC]
	public void RequestAbandonShip(int player, int team, NetworkMessageInfo info){
		PlayerData requester=LookupPlayerWithoutTeam(player);
		if(requester.player != info.sender) return;
		networkView.RPC("AbandonShip", RPCMode.AllBuffered, player, requester.team);
	}
	
	[RPC]
	public void AbandonShip(int player, int team){
		Debug.Log("Buffered RPC: AbandonShip");
		PlayerData playerInfo=null;
		List<PlayerData> data = null;
		switch(team){
			case 0:
				data = specPlayerInfo;
				break;
			case 1:
				data = teamOnePlayerInfo;
				break;
			case 2:
				data = teamTwoPlayerInfo;
				break;
		}
		foreach(PlayerData pd in data){
			if(pd.playerId==player){
				playerInfo = pd;
				break;
			}
		}
		GameObject ship = FindPlayerShip(playerInfo);
		if(ship){
			bool placed = ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).RemovePlayer(playerInfo.playerId);
			
			teamUI.shipLister.RemovePlayerActive(player, ((ShipInfo)ship.GetComponent(typeof(ShipInfo))).shipId);
			
			//if this is me and there was no crew
			if(player==localId && !placed){ //if nothing else was aboard and you were the pilot, abandon ship
				if(team!=0){
					teamUI.DisplayShips();
				}
				showTeamMenu=false;
				this.alive=false;
				teamUI.SetAlive(false);
				targetInfo.ResetAll();
				teamUI.targetPanel.gameObject.SetActive(false);
				teamUI.hudHP.gameObject.SetActive(false);
				teamUI.hudCrew.gameObject.SetActive(false);
				teamUI.hudWeapon.Deactivate();
				currentData.SetCurrentCam(mainCam);
				((MateCam)ship.GetComponent(typeof(MateCam))).ResetCurrentCamProperties();
				((MusicEngine)GameObject.Find("MusicEngine").GetComponent(typeof(MusicEngine))).StopMusic();
			}
		}
	}
	
	/// <summary>
	/// Returns null when the player is on no ship. Otherwise it returns one record per id aboard,
	/// with placeholders for unknown ids.
	/// </summary>
	public List<PlayerData> GetPlayersInCrew(int playerId){
		PlayerData player = LookupPlayerWithoutTeam(playerId);
		GameObject ship = FindPlayerShip(player);
		if(ship){
			int[] playerIds = (((ShipInfo)ship.GetComponent(typeof(ShipInfo))).GetPlayersArray());
			List<PlayerData> result = new List<PlayerData>();
			foreach(int id in playerIds){
				result.Add(LookupPlayerWithoutTeam(id));
			}
			return result;
		}
		return null;
	}
	
	[RPC]
	public void RemovePlayerById(int player){
		RemovePlayer(LookupPlayerWithoutTeam(player));
	}
	
	/// <summary>
	/// Clears the player's ship slot, then removes the record from the list named by its team
	/// field. playerInfo.team must be 0, 1 or 2.
	/// </summary>
	public void RemovePlayer(PlayerData playerInfo){
		GameObject g = FindPlayerShip(playerInfo);
		if(g) ((ShipInfo)(g.GetComponent(typeof(ShipInfo)))).RemovePlayer(playerInfo.playerId);
		
		List<PlayerData> teamPlayerInfo = null;
		switch(playerInfo.team){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		teamPlayerInfo.Remove(playerInfo);
		
		PushTeamDataToLocalUSpeak();
	}
	
	/// <summary>
	/// Scans every Ship-tagged object and its crew ids on each call, and returns the first ship
	/// holding the id, or null.
	/// </summary>
	public GameObject FindPlayerShip(PlayerData playerInfo){
		GameObject [] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach(GameObject ship in ships){
			ShipInfo info = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
			foreach(int playerId in info.GetPlayersArray()){
				if(playerId==playerInfo.playerId){
					return ship;
				}
			}
		}
		return null;
	}
	
	[RPC]
	public void AddPlayer(NetworkPlayer player, String name, int team, int kills, int score, int deaths, int id, bool bot, int resources){
		List<PlayerData> teamPlayerInfo = null;
		switch(team){
			case 0:
				teamPlayerInfo = specPlayerInfo;
				break;
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				break;
		}
		
		PlayerData newPlayer = new PlayerData();
		
		newPlayer.player = player;
		newPlayer.name = name;
		newPlayer.team = team;
		newPlayer.kills = kills;
		newPlayer.score = score;
		newPlayer.deaths = deaths;
		newPlayer.playerId=id;
		newPlayer.bot=bot;
		newPlayer.res=resources;
		
		teamPlayerInfo.Add(newPlayer);
		
		Debug.Log("Player " + id + " added. There are now " + (teamOnePlayerInfo.Count+teamTwoPlayerInfo.Count+specPlayerInfo.Count) + " players active");
		
		PushTeamDataToLocalUSpeak();
	}
	
	/// <summary>
	/// False when this machine has no ship; otherwise true if the id is among the values of the
	/// ship's player map.
	/// </summary>
	public bool IsPlayerInCrew(PlayerData player){
		bool isMyCrew = myShip!=null;
		if(isMyCrew){	
			isMyCrew = ((ShipInfo)myShip.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsValue(player.playerId);
		}
		return isMyCrew;
	}
	
	//look-up the color style of a player, for the scoreboard
	public GUIStyle GetPlayerStyle(PlayerData player){
		if(player.playerId == localId){
	    	return crewMateBox;
		}
		else if(IsPlayerInCrew(player)){
			return crewMateBox;
		}
		else if(player.team==2){
			return enemyBox;
		}
		else if(player.team==1){
			return localPlayerBox;
		}
		return regBox;
	}
	
	public GUIStyle GetTeamStyle(int team){
		if(team==1){
			return localPlayerBox;
		}
		else if(team==2){
			return enemyBox;
		}
		return regBox;
	}
	
	/// <summary>
	/// Wraps the name in a [hex]...[-] colour tag taken from the text colour of the player's style;
	/// an unknown id shows the name Unknown.
	/// </summary>
	public String GetColoredPlayerName(int id){
		PlayerData data = LookupPlayerWithoutTeam(id);
		GUIStyle style = GetPlayerStyle(data);
		String hexColor = DataUtils.ConvertColorToHex(style.normal.textColor);
		return "[" + hexColor + "]" + data.name + "[-]";
	}
	
	[RPC]
	public void ShowHitMarker(bool weakpoint){
		lastHit = Time.time;
		if(weakpoint){
			Camera listener = currentData.GetCurrentCam();
			DataUtils.PlayClipAt(weakpointHit.clip, listener.transform.position, 0, 0.75f, 0.25f);
		}
	}
	
	public void UpdateKills(){
		// Expired entries are collected first and removed afterwards, because removing from kills
		// inside its own foreach would throw. With killDisplayTimer 3, an entry stamped at 10 s is
		// removed on the first call after 13 s.
		List<KillData> expired = new List<KillData>();
		foreach(KillData data in kills){
			if(Time.time-data.timestamp>killDisplayTimer){
				expired.Add(data);
			}
		}
		foreach(KillData data in expired){
			kills.Remove(data);
		}
	}
	
	/// <summary>
	/// Called from OnGUI. Alpha falls linearly from 1 to 0 over hitMarkerTime: with the default 1
	/// s, alpha is 0.75 at 0.25 s after a hit. The rect is centred by subtracting half the 60-pixel
	/// width from the screen middle.
	/// </summary>
	public void ShowHit(){
		if(Time.time-lastHit<hitMarkerTime){
			GUI.color = Color.white;
			float alpha = 1.0f - ((Time.time-lastHit)/hitMarkerTime);
			Color faded = GUI.color;
			faded.a = alpha;
			GUI.color = faded;
			GUI.DrawTexture(new Rect(Screen.width/2 - hitMarkerWidth/2, Screen.height/2 - hitMarkerWidth/2, hitMarkerWidth, hitMarkerWidth), hitMarkerTexture, ScaleMode.ScaleToFit, true, 0);
		}
	}
	
	[RPC]
	public void SetClientPlayerData(string data, int team1CurrentScore, int team2CurrentScore){
		var stream = new MemoryStream(System.Convert.FromBase64String(data));
		var reader = new BinaryReader(stream);
		List<ScoreUpdate> updates = new List<ScoreUpdate>();
		int count = reader.ReadInt32();
		for(int n=0; n<count; n++){
			ScoreUpdate entry = new ScoreUpdate();
			entry.playerId = reader.ReadInt32();
			entry.kills = reader.ReadInt32();
			entry.score = reader.ReadInt32();
			entry.deaths = reader.ReadInt32();
			entry.res = reader.ReadInt32();
			entry.ping = reader.ReadInt32();
			updates.Add(entry);
		}
		foreach(ScoreUpdate update in updates){
			PlayerData player = LookupPlayerWithoutTeam(update.playerId);
			player.kills = update.kills;
			player.score = update.score;
			player.deaths = update.deaths;
			player.res = update.res;
			player.ping = update.ping;
		}
		team1Score = team1CurrentScore;
		team2Score = team2CurrentScore;
		scoreUpdates=true;
	}
	
	[RPC]
	public void RequestClientPlayerData(NetworkPlayer player, int playerTeam){
		List<ScoreUpdate> updates = new List<ScoreUpdate>();
		ScoreUpdate update = null;
		foreach(PlayerData data in teamOnePlayerInfo){
			update = new ScoreUpdate();
			update.playerId=data.playerId;
			update.kills=data.kills;
			update.score=data.score;
			update.deaths=data.deaths;
			if(playerTeam==1) {
				update.res=data.res;
			}
			else {
				update.res=0;
			}
			update.ping = data.ping;
			updates.Add(update);
		}
		foreach(PlayerData data in teamTwoPlayerInfo){
			update = new ScoreUpdate();
			update.playerId=data.playerId;
			update.kills=data.kills;
			update.score=data.score;
			update.deaths=data.deaths;
			if(playerTeam==2) {
				update.res=data.res;
			}
			else {
				update.res=0;
			}
			update.ping = data.ping;
			updates.Add(update);
		}
		var stream = new MemoryStream();
		var writer = new BinaryWriter(stream);
		writer.Write(updates.Count);
		foreach(ScoreUpdate entry in updates){
			writer.Write(entry.playerId);
			writer.Write(entry.kills);
			writer.Write(entry.score);
			writer.Write(entry.deaths);
			writer.Write(entry.res);
			writer.Write(entry.ping);
		}
		writer.Flush();
        string base64 = System.Convert.ToBase64String(stream.ToArray());
		networkView.RPC("SetClientPlayerData", player, base64, team1Score, team2Score);
	}
	
	/// <summary>
	/// The client asks the server, and the answer arrives in SetClientPlayerData.
	/// </summary>
	public void UpdateClientPlayerData(){
		networkView.RPC("RequestClientPlayerData", RPCMode.Server, localPlayer, localTeam);
	}
	
	[RPC]
	public void GiveTeamRes(float amount, int team){
		float remainder=0;
		List<PlayerData> teamPlayerInfo=null;
		switch(team){
			case 1:
				teamPlayerInfo = teamOnePlayerInfo;
				remainder = team1ResFraction;
				break;
			case 2:
				teamPlayerInfo = teamTwoPlayerInfo;
				remainder = team2ResFraction;
				break;
		}
		
		remainder += amount;
		if(remainder>=1){
			foreach(PlayerData data in teamPlayerInfo){
				data.res = data.res + Mathf.FloorToInt(remainder);
				
				//cap res off at the max
				if(data.res>maxRes){
					data.res = maxRes;
				}
				
				if(!data.bot && Network.player != data.player){
					networkView.RPC("UpdatePlayerRes", data.player, data.playerId, data.res);
				}
			}
		}
		// Subtracting the floor keeps the carried fraction in [0, 1).
		remainder = remainder - Mathf.FloorToInt(remainder);
		switch(team){
			case 1:
				team1ResFraction = remainder;
				break;
			case 2:
				team2ResFraction = remainder;
				break;
		}
	}
	
	[RPC]
	public void UpdatePlayerRes(int player, int amount){
		PlayerData data = LookupPlayerWithoutTeam(player);
		data.res = amount;
	}
	
	[RPC]
	public void RemovePlayerRes(int id, int amount){
		PlayerData data = LookupPlayerWithoutTeam(id);
		data.res = data.res - amount;
		if(data.res<0){
			data.res=0;
		}
	}
	
	[RPC]
	public void SetPlayerRes(int id, int amount){
		PlayerData data = LookupPlayerWithoutTeam(id);
		data.res = amount;
	}
	
	/// <summary>
	/// The scoreboard stays active only while the Scoreboard input is held, and SetActive is called
	/// only when that state changes.
	/// </summary>
	public void OnGUI(){
		ShowHit();
		if(cInput.GetKey("Scoreboard")){
			if(!scoreboard.activeSelf){
				scoreboard.SetActive(true);
			}
		}
		else {
			if(scoreboard.activeSelf){
				scoreboard.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Every machine prunes its kill feed; only the server refreshes pings, once every pingInterval
	/// seconds.
	/// </summary>
	public void FixedUpdate(){
		UpdateKills();
		if(Network.isServer){
			if(Time.time-lastPing>pingInterval){
				UpdatePings();
				lastPing=Time.time;
			}
		}
	}
	
	/// <summary>
	/// Refreshes only team players who are not bots; spectators' pings are not updated.
	/// </summary>
	public void UpdatePings(){
		foreach(PlayerData p in GetAllPlayers()){
			if(!p.bot){
				p.ping = Network.GetLastPing(p.player);
			}
		}
	}
	
	[RPC]
	public void RequestServerInfo(NetworkPlayer player){
		string serverName = PlayerPrefs.GetString("ServerDesc") + "\n [ " + Network.player.ipAddress + " / " + Network.player.guid + " ]";
		int maxPlayers = Network.maxConnections;
		Debug.Log("serverName: " + serverName);
		networkView.RPC("SetServerInfo",player,serverName,maxPlayers);
	}
	
	[RPC]
	public void SetServerInfo(String serverName, int maxPlayers){
		((ScoreUpdater)scoreboard.GetComponent(typeof(ScoreUpdater))).serverLabel.text = "Server name: " + serverName + "\nMax Players: " + (maxPlayers+1);
	}
	
	[RPC]
	public void Kicked(){
		if(!Network.isServer){
			Network.Disconnect();
			Application.LoadLevel("MainMenu");
		}
	}
	
	public bool DoBothTeamsHavePlayers(){
		return teamOnePlayerInfo.Count>0 && teamTwoPlayerInfo.Count>0;
	}
	
	/// <summary>
	/// Unity callback for a failed connect; a client reopens the connecting window with the error.
	/// </summary>
	public void OnFailedToConnect (NetworkConnectionError error) {
		if(!Network.isServer){
			connectingWindow.Connecting();
			connectingWindow.OnFailedToConnect(error);
		}
    }
	
}
