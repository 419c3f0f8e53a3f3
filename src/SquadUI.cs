/*
 * Runs the squad and ship-selection menus and keeps every peer's squad and pending-ship lists in
 * step over Unity networking. Most player actions follow one path: a Try method or NewSquad sends
 * a Request RPC to the server, the server checks its own copy of the lists, and on success it
 * sends an apply RPC with AllBuffered so that current and later-joining peers replay the same
 * change. Squads hold at most six players, and each squad holds at most six pending ships.
 * Launching a pending ship spawns its prefab on the server, seats its crew on every peer through
 * InitShip, and then drops the ship from the pending list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SquadUI : MonoBehaviour
{
	/// <summary>
	/// Resolves player ids from RPCs into PlayerData for names and network connections.
	/// </summary>
	public PlayerManager pManager;
	/// <summary>
	/// Turned off in InitShip once the local player boards a ship.
	/// </summary>
	public Camera mainCam;
	
	/// <summary>
	/// Ship prefabs; CreatePendingShip picks one by type number, 0 for interceptor through 9 for
	/// carrier, in the order listed here.
	/// </summary>
	public Transform interceptor;
	public Transform bomber;
	public Transform lightCorv;
	public Transform heavyCorv;
	public Transform missileFrig;
	public Transform flakFrig;
	public Transform beamFrig;
	public Transform destroyer;
	public Transform cruiser;
	public Transform carrier;
	
	
	//methods to get squad information to network classes
	public virtual SquadInfo GetMySquad()
	{
		// Null until JoinSquad runs for the local player; OnGUI draws the member panel only once
		// it is set.
		return mySquad;
	}
	
			
	/// <summary>
	/// Per-team squad lists, chosen by team number 1 or 2; the Request RPCs refuse team 0.
	/// </summary>
	private List<SquadInfo> teamOneSquads = new List<SquadInfo>();
	private List<SquadInfo> teamTwoSquads = new List<SquadInfo>();
	/// <summary>
	/// Ships created but not yet launched, for all squads; ShowShipMenu filters them by the local
	/// squad.
	/// </summary>
	private List<PendingShip> pendingShips = new List<PendingShip>();
	
	private SquadInfo mySquad;
	/// <summary>
	/// Counter the server raises to pick the id of each new squad.
	/// </summary>
	private int squadNum;
	
	/// <summary>
	/// When both flags are set, OnGUI draws the squad menu and not the ship menu.
	/// </summary>
	private bool showSquads;
	private bool showShips;
	
	/// <summary>
	/// 1 or 2 picks the team's squad list, and 0 makes the server refuse squad requests.
	/// </summary>
	private int localTeam;
	private NetworkPlayer localPlayer;
	/// <summary>
	/// Compared with player ids arriving in RPCs to tell which changes concern this peer.
	/// </summary>
	private int localId;
	private bool alive;
	
	//so we have unique ids to each pending ship
	private int pendingIdCounter;
	
	//methods used by PlayerManager class to change SquadUI variables
	public virtual void SetTeam(int team) { localTeam = team; }
	public virtual void SetLocalPlayer(NetworkPlayer player) { localPlayer = player; }
	public virtual void SetLocalId(int id) { localId = id; }
	public virtual void DisplaySquads() { showSquads = true; }
	public virtual void DisplayShips() { showShips = true; }
	public virtual void CloseWindow()
	{
		showSquads = false;
		showShips = false;	
	}


	/// <summary>
	/// The counters matter only on the server, which hands out squad ids and pending ship ids.
	/// </summary>
	public virtual void Start()
	{
		showSquads = false;
		showShips = false;
		squadNum = 0;
		pendingIdCounter = 0;
	}
	
	public virtual void NewSquad()
	{	
		// Only the team is sent; the server chooses the squad id.
		networkView.RPC("RequestNewSquad", RPCMode.Server, localTeam);
	}
	
	public virtual void TryJoinSquad(int id)
	{
		// localId goes along so the server can broadcast which player moved.
		networkView.RPC("RequestJoinSquad", RPCMode.Server, localTeam, id, localId);
	}
	
	/// <summary>
	/// Runs on the server: team 0 or a full or unknown squad is refused with a log message;
	/// otherwise JoinSquad is buffered to all peers, the server included.
	/// </summary>
	[RPC]
	public virtual void RequestJoinSquad(int team, int id, int player)
	{
		bool failed = false;
		if(team != 0)
		{
			if(SquadFull(team,id))
				failed = true;
			else
				networkView.RPC("JoinSquad", RPCMode.AllBuffered, team, id, player);
		}
		else
			failed = true;
			
		if(failed)
			Debug.Log("Join an existing squad!");
	}
	
	/// <summary>
	/// Runs on the server: a new squad is allowed only when every squad of the team already has six
	/// players, so players fill existing squads first. With no squads yet the check passes, which
	/// lets the first squad be made.
	/// </summary>
	[RPC]
	public virtual void RequestNewSquad(int team)
	{
		bool failed = false;
		if(team != 0)
		{
			if(AllSquadsFull(team))
			{
				squadNum++;
				networkView.RPC("AddSquad", RPCMode.AllBuffered, team, squadNum);
			}
			else
				failed = true;
		}
		else
			failed = true;
			
		if(failed)
			Debug.Log("Join an existing squad!");
	}
	
	/// <summary>
	/// Returns false only when the team has a squad with this id and fewer than six players, so an
	/// unknown id counts as full; for example, a squad with 5 players gives false and one with 6
	/// gives true.
	/// </summary>
	public virtual bool SquadFull(int team, int id)
	{
		List<SquadInfo> squads = null;
		switch(team)
		{
			case 1:
				squads = teamOneSquads;
				break;
			case 2:
				squads = teamTwoSquads;
				break;
		}
		
		foreach(SquadInfo squad in squads)
		{
			if(squad.id == id)
			{
				if(squad.players.Count < 6)
				{
					return false;
				}
				break;
			}
		}
		return true;
	}
	
	/// <summary>
	/// True when no squad of the team has a free slot, and also when the team has no squads at all;
	/// team is boxed, so Equals compares it with the int values 1 and 2.
	/// </summary>
	public virtual bool AllSquadsFull(object team)
	{
		List<SquadInfo> squads = null;
		if(Equals(team, 1))
			squads = teamOneSquads;
		else if(Equals(team, 2))
			squads = teamTwoSquads;
		
		foreach(SquadInfo squad in squads)
		{
			if(squad.players.Count < 6)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Applied on every peer: the player is taken out of every squad of the team and added only to
	/// the squad with the target id.
	/// </summary>
	[RPC]
	public virtual void JoinSquad(int team, int id, int player)
	{
		List<SquadInfo> squads = null;
		switch(team)
		{
			case 1:
				squads = teamOneSquads;
				break;
			case 2:
				squads = teamTwoSquads;
				break;
		}
		
		PlayerData p = pManager.LookupPlayerId(player, team);
		
		foreach(SquadInfo squad in squads)
		{
			//a player is in one squad at a time, and once in it
			squad.players.Remove(p);
			if(squad.id == id)
			{
				squad.players.Add(p);
				// Only the joining peer records the squad and switches from the squad menu to the
				// ship menu.
				if(player == localId)
				{
					mySquad = squad;
					showSquads = false;
					showShips = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Applied on every peer: appends a squad with the server-chosen id and level 3, which
	/// LevelDesc names Capital, so a new squad can build every ship type in ShowShipMenu.
	/// </summary>
	[RPC]
	public virtual void AddSquad(int team, int id)
	{
		List<SquadInfo> squads = null;
		switch(team)
		{
			case 1:
				squads = teamOneSquads;
				break;
			case 2:
				squads = teamTwoSquads;
				break;
		}
		
		SquadInfo squad = new SquadInfo();
		squadNum++;
		squad.id = id;
		squad.level = 3;
	
		squads.Add(squad);
	}
	
	/// <summary>
	/// Draws the bottom-left roster and pads it with dash rows to six lines; with 4 members, 6 - 4
	/// = 2 dashes follow the names.
	/// </summary>
	public virtual void ShowSquadMembers()
	{
		GUILayout.BeginArea( new Rect(5, Screen.height-160, 150, 155) );
		GUILayout.BeginVertical("box");
		
		foreach(PlayerData player in mySquad.players)
		{
			GUILayout.Label( "- " + player.name );
		}
		
		for(int i=0; i<(6 - mySquad.players.Count); i++)
		{
			GUILayout.Label( "-" );
		}
		
		
		GUILayout.EndVertical();
		GUILayout.EndArea();	
	}

	
	/// <summary>
	/// The member panel shows whenever the player has a squad; at most one of the two menus is
	/// drawn per frame.
	/// </summary>
	public virtual void OnGUI()
	{	
		if(mySquad != null)
			ShowSquadMembers();
	
		if(showSquads)
			ShowSquadMenu();
		else if(showShips)
			ShowShipMenu();
	}
	
	public virtual Transform ChooseSpawnPoint(string shipType, int team)
	{
		GameObject[] list = GameObject.FindGameObjectsWithTag("Spawn");
		return null;
	}
	
	/// <summary>
	/// Applied on every peer: finds the spawned ship by its NetworkViewID among objects tagged
	/// Ship, sets its team, and adds each seat whose player id is not -1. If the local id is in the
	/// array, this peer locks the cursor, turns off the menu camera, hides the ship menu and marks
	/// the ship as its own.
	/// </summary>
	[RPC]
	public virtual void InitShip(NetworkViewID transformViewID, int team, int[] players)
	{
		Debug.Log("InitShip");
		
		GameObject[] list = GameObject.FindGameObjectsWithTag("Ship");
		ShipInfo shipInfo = null;
		foreach (GameObject g in list)
		{
			NetworkView nview = (NetworkView)g.GetComponent(typeof(NetworkView));
			if(nview.viewID == transformViewID)
			{
		    	shipInfo = (ShipInfo)g.GetComponent(typeof(ShipInfo));
		    	shipInfo.team = team;
		    	for(int seat = 0; seat < players.Length; seat++)
		    	{
		    		shipInfo = (ShipInfo)g.GetComponent(typeof(ShipInfo));
		    		if(players[seat] != -1)
		    			shipInfo.AddPlayer(players[seat], seat);
		    	}
		    	break;
	    	}
		}
    	
    	Debug.Log("Checking who is on this ship");
		foreach(int id in players)
		{
			if(id == localId)
			{
				Debug.Log("I am on this ship");
				Screen.lockCursor = true;
				alive = true;
				mainCam.enabled = false;
				showShips = false;
				shipInfo.myShip = true;
			}
		}
	}
	
	/// <summary>
	/// Runs on the server: spawns the pending ship's prefab over the network at this object's
	/// position, tells all peers who sits where, and then drops the pending entry.
	/// </summary>
	[RPC]
	public virtual void LaunchShip(int shipId, int team)
	{
		foreach(PendingShip ship in pendingShips)
		{
			if(ship.id == shipId)
			{
				Transform gameObj = (Transform)Network.Instantiate(ship.shipPrefab, transform.position, transform.rotation, 0);
				NetworkView nView = (NetworkView)gameObj.GetComponent(typeof(NetworkView));
				
				Debug.Log("InitShip RPC");
				
				//create telemetry string for RPC
				int[] players = DataUtils.GetIntArrayFromDictionary(ship.players, ((ShipInfo)gameObj.GetComponent(typeof(ShipInfo))).seats);
				
				//init each players on server and clients
				networkView.RPC("InitShip", RPCMode.AllBuffered, nView.viewID, team, players);
				
				ShipInfo info = (ShipInfo)gameObj.GetComponent(typeof(ShipInfo));
				// Each crew member gets InitSeat on their own connection, and the server applies
				// the same seat locally, since that RPC goes only to the one player.
				foreach(int seat in ship.players.Keys)
				{
					Debug.Log("Trying to InitSeat for seat("+seat+") and player("+ship.players[seat]+")");					
					PlayerData player = pManager.LookupPlayerId(ship.players[seat], 0);
					
					nView.RPC("InitSeat", player.player, seat, 0, ship.players[seat]);
					info.InitSeat(seat, 0, ship.players[seat]);
				}
				
				//a launched ship is no longer pending, on the server and clients
				networkView.RPC("RemovePendingShip", RPCMode.AllBuffered, shipId);
				break;
			}
		}
	
	}
	
	/// <summary>
	/// Every entry with the id is dropped; an unknown id changes nothing.
	/// </summary>
	[RPC]
	public virtual void RemovePendingShip(int shipId)
	{
		pendingShips.RemoveAll(ship => ship.id == shipId);
	}
	
	/// <summary>
	/// Draws three sections: the local squad's active ships, its pending ships, and buttons for the
	/// ship types its level allows. mySquad must be set, because the create section reads its
	/// level.
	/// </summary>
	public virtual void ShowShipMenu()
	{
		GUILayout.BeginArea( new Rect(Screen.width/2 - (700/2), Screen.height/2 - (500/2), 700, 500) );
		GUILayout.BeginVertical("box");
		
		//active ships first
		GUILayout.BeginHorizontal("box");
		GUILayout.Label("Active Ships:");
		GUILayout.EndHorizontal();
		
		ShipInfo info = null;
		int seat;
		foreach(GameObject gameObj in GameObject.FindGameObjectsWithTag("Ship"))
		{
			info = (ShipInfo)gameObj.GetComponent(typeof(ShipInfo));
			// A reference comparison, so only ships whose squad object is this peer's squad are
			// listed.
			if(mySquad == info.GetSquad())
			{
				GUILayout.BeginHorizontal("box");
				GUILayout.Label(info.shipName);
				
				for(seat=0; seat<info.seats; seat++)
				{
					GUILayout.BeginVertical("box");
					Debug.Log("Active Ship type: " + info.shipType);
					GUILayout.Label(info.seatDescriptions[seat]);
					if(info.IsSeatEmpty(seat))
					{
						if(GUILayout.Button("Take Position"))
						{
						}
					}
					GUILayout.EndVertical();
				}			
		
				GUILayout.EndHorizontal();
			}
		}
		

		//pending ships in middle
		GUILayout.BeginHorizontal("box");
		GUILayout.Label("Pending Ships:");
		GUILayout.EndHorizontal();
		
		foreach(PendingShip ship in pendingShips)
		{
			info = (ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo));
			if(mySquad == ship.squad)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				GUILayout.BeginHorizontal("box");
				GUILayout.BeginVertical();
				GUILayout.Label(info.shipName);
				// Only the player in seat 0 sees the launch button; the server receives the ship
				// id and the team.
				if(ship.players.ContainsKey(0) && ship.players[0] == localId)
				{
					if(GUILayout.Button("Launch Ship"))
					{
						networkView.RPC("LaunchShip", RPCMode.Server, ship.id, localTeam);
					}
				}
				GUILayout.EndVertical();
				for(seat=0; seat<info.seats; seat++)
				{
					GUILayout.BeginVertical("box");
					GUILayout.Label(info.seatDescriptions[seat]);
					// A free seat offers Take Position, and a taken seat shows its player's name.
					if(!ship.players.ContainsKey(seat))
					{
						if(GUILayout.Button("Take Position"))
						{
							TryTakePendingSeat(ship.id, seat);
						}
					}
					else
					{
						PlayerData player = pManager.LookupPlayerId(ship.players[seat], localTeam);
						GUILayout.Label(player.name, "box");
					}
					GUILayout.EndVertical();
				}			
		
				GUILayout.EndHorizontal();
				GUILayout.EndHorizontal();
			}
		}
		
		
		//option to create 6 possible pending ships in middle (depending on squad level)
		GUILayout.BeginVertical("box");
		GUILayout.BeginHorizontal();
		GUILayout.Label("Create Ship:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// Each case falls through with goto, so a squad sees its own tier and every lower one; for
		// example, level 1 shows corvettes and then fighters. Any level outside 1 to 3 shows
		// fighters only.
		switch(mySquad.level)
		{
			case 3:
				GUILayout.BeginVertical("box");
				if(GUILayout.Button("Destroyer"))
					TryPendingShip(ShipType.DESTROYER);
				if(GUILayout.Button("Cruiser"))
					TryPendingShip(ShipType.CRUISER);
				if(GUILayout.Button("Carrier"))
					TryPendingShip(ShipType.CARRIER);
				GUILayout.EndVertical();
				// higher levels can build all lower ship types as well
				goto case 2;
			case 2:
				GUILayout.BeginVertical("box");
				if(GUILayout.Button("Missile Frigate"))
					TryPendingShip(ShipType.MISSILE_FRIG);
				if(GUILayout.Button("Flak Frigate"))
					TryPendingShip(ShipType.FLAK_FRIG);
				if(GUILayout.Button("Beam Frigate"))
					TryPendingShip(ShipType.BEAM_FRIG);	
				GUILayout.EndVertical();
				// higher levels can build all lower ship types as well
				goto case 1;
			case 1:
				GUILayout.BeginVertical("box");
				if(GUILayout.Button("Light Corvette"))
					TryPendingShip(ShipType.LIGHT_CORV);
				if(GUILayout.Button("Heavy Corvette"))
					TryPendingShip(ShipType.HEAVY_CORV);
				GUILayout.EndVertical();
				// higher levels can build all lower ship types as well
				goto default;
			default:
				GUILayout.BeginVertical("box");
				if(GUILayout.Button("Interceptor"))
					TryPendingShip(ShipType.INTERCEPTOR);
				if(GUILayout.Button("Bomber"))
					TryPendingShip(ShipType.BOMBER);
				GUILayout.EndVertical();
				break;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Lists the local team's squads with id, tier name and fill count, plus a button that asks the
	/// server for a new squad.
	/// </summary>
	public virtual void ShowSquadMenu()
	{
	
		List<SquadInfo> squads = null;
		switch(localTeam)
		{
			case 1:
				squads = teamOneSquads;
				break;
			case 2:
				squads = teamTwoSquads;
				break;
		}
		
	
		GUILayout.BeginArea( new Rect(Screen.width/2 - (700/2), Screen.height/2 - (500/2), 700, 500) );
		GUILayout.BeginVertical("box");
		

		//existing squads
		
		GUILayout.BeginHorizontal("box");
		GUILayout.Label("CHOOSE SQUAD");
		GUILayout.EndHorizontal();
		
		GUILayout.BeginVertical("box");
		
		//show all available squads and players in each one
		foreach(SquadInfo squad in squads)
		{
			GUILayout.BeginHorizontal("box");
			GUILayout.Label("" + squad.id + "");
			GUILayout.Label(LevelDesc(squad.level));
			GUILayout.Label("" + squad.players.Count + "/6");
			
			if(GUILayout.Button("Join Squad"))
			{
				TryJoinSquad(squad.id);
			}
			GUILayout.EndHorizontal();
		}
		
		//create new squad
		GUILayout.BeginHorizontal("box");
		if(GUILayout.Button("Create New Squad"))
		{
			NewSquad();
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.EndVertical();

		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Maps levels 0 to 3 to the tier names used for ShowShipMenu's groups; any other level gives
	/// null.
	/// </summary>
	public virtual string LevelDesc(int level)
	{
		switch(level)
		{
			case 0: return "Fighter";
			case 1: return "Corvette";
			case 2: return "Frigate";
			case 3: return "Capital"; 
			default: return null;
		}
	}
	
	/// <summary>
	/// The enum value is sent as an int, which CreatePendingShip maps to a prefab.
	/// </summary>
	public virtual void TryPendingShip(ShipType type)
	{
		networkView.RPC("RequestPendingShip", RPCMode.Server, mySquad.id, (int)type);
	}
	
	/// <summary>
	/// Runs on the server: counts the pending ships the squad already has and allows a new one only
	/// while there are fewer than six. The server's counter supplies the ship id to all peers and
	/// then advances, so each later ship gets a new id.
	/// </summary>
	[RPC]
	public virtual void RequestPendingShip(int id, int type)
	{
	
		int num = 0;
		foreach(PendingShip ship in pendingShips)
		{
			if(ship.squad.id == id)
				num++;
		}
		
		if( num < 6)
		{		
			networkView.RPC("CreatePendingShip", RPCMode.AllBuffered, id, type, pendingIdCounter);
			pendingIdCounter++;
		}
		else
			Debug.Log("Too many pending ships already!");
	}
	
	/// <summary>
	/// Applied on every peer: builds the pending ship with the server's id. Type numbers 0 to 9
	/// pick prefabs in field order, and any other number leaves the prefab null.
	/// </summary>
	[RPC]
	public virtual void CreatePendingShip(int squadId, int type, int shipid)
	{
	
		Debug.Log("CreatePendingShip with id: " + squadId + " and type: " + type);
	
		Transform prefab = null;
		switch(type)
		{
			case 0:
				prefab = interceptor;
				break;
			case 1:
				prefab = bomber;
				break;
			case 2:
				prefab = lightCorv;
				break;
			case 3:
				prefab = heavyCorv;
				break;
			case 4:
				prefab = missileFrig;
				break;
			case 5:
				prefab = flakFrig;
				break;
			case 6:	
				prefab = beamFrig;
				break;
			case 7:
				prefab = destroyer;
				break;
			case 8:	
				prefab = cruiser;
				break;
			case 9:	
				prefab = carrier;
				break;
		}
		
		PendingShip newShip = new PendingShip();
		newShip.id = shipid;
		newShip.squad = FindSquadById(squadId);
		newShip.shipPrefab = prefab;
		
		pendingShips.Add(newShip);
	}
	
	/// <summary>
	/// Searches team one and then team two, returning the first squad with the id, or null.
	/// </summary>
	public virtual SquadInfo FindSquadById(int id)
	{
		SquadInfo find = null;
		foreach(SquadInfo squad in teamOneSquads)
		{
			find = squad;
			if(squad.id == id)
			{
				return find;
			}
		}
		foreach(SquadInfo squad in teamTwoSquads)
		{		
			find = squad;
			if(squad.id == id)
			{
				return find;
			}
		}
		return null;
	}
	
	/// <summary>
	/// The claim goes through the server so that it can check the seat is still free.
	/// </summary>
	public virtual void TryTakePendingSeat(int shipId, int seat)
	{
		networkView.RPC("RequestTakePendingSeat", RPCMode.Server, shipId, seat, localId);
	}
	
	/// <summary>
	/// Runs on the server: the seat is granted only if the ship exists and the seat key is absent;
	/// otherwise it logs that the seat is taken.
	/// </summary>
	[RPC]
	public virtual void RequestTakePendingSeat(int shipId, int seat, int player)
	{
		bool failed = true;
		foreach(PendingShip ship in pendingShips)
		{
			if(ship.id == shipId)
			{
				if(!ship.players.ContainsKey(seat))
				{
					networkView.RPC("TakePendingSeat", RPCMode.AllBuffered, shipId, seat, player);
					failed = false;
					break;
				}
			}
		}
		
		if(failed)
			Debug.Log("This seat is taken!");
	}
	
	/// <summary>
	/// Applied on every peer: the player is cleared from every pending ship before being seated, so
	/// they hold at most one pending seat, and moving within the same ship frees the old seat
	/// first.
	/// </summary>
	[RPC]
	public virtual void TakePendingSeat(int shipId, int seat, int player)
	{
		foreach(PendingShip ship in pendingShips)
		{
			//remove player from temp list...
			RemovePlayerFromPendingShip(player, ship);
		
			if(ship.id == shipId)
			{
				ship.players.Add(seat, player);
			}
		}
	}
	
	/// <summary>
	/// Removes the first seat found for the player.
	/// </summary>
	public virtual void RemovePlayerFromPendingShip(int player, PendingShip ship)
	{
		foreach(int seat in ship.players.Keys)
		{
			if(ship.players[seat] == player)
			{
				ship.players.Remove(seat);
				// Breaking right after Remove ends the loop, because a Dictionary enumerator
				// throws if it is used after the dictionary changes.
				break;
			}
		}
	}

}
