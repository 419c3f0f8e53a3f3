/*
 * Tracks each team's pending ships (ships being crewed before launch), handles seat requests,
 * launch queueing and launching, and moves the local player from the menu to the ship HUD. A
 * client action goes through a Try* method, which calls the matching Request* handler directly on
 * the server or sends it to the server as an RPC. The server checks resources, then broadcasts
 * buffered RPCs such as CreatePendingTeamShip, TakePendingSeat, KickPlayerFromSeat and
 * AddPlayerToShip, so each peer applies the same changes to its own pendingShips list and ship
 * lister. LaunchShip network-instantiates a pending ship, sets up its seats and removes it from
 * the pending lists. OnGUI shows or hides the panels based on inQueue and showShips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TeamUI : MonoBehaviour {
	
	/// <summary>
	/// Ships that are created but not yet launched. Each peer fills its own copy from the buffered
	/// RPCs, and the server assigns the ids.
	/// </summary>
	public List<PendingTeamShip> pendingShips = new List<PendingTeamShip>(); 
	public PlayerManager pManager;

	public GameRules rules;
	public Notifications notes;
	public Camera mainCam;
	
	/// <summary>
	/// Ship prefabs, selected by the type numbers in LookupShipPrefab.
	/// </summary>
	public Transform interceptor;
	public Transform bomber;
	public Transform lightCorv;
	public Transform heavyCorv;
	public Transform mineCorv;
	public Transform missileFrig;
	public Transform flakFrig;
	public Transform beamFrig;
	public Transform destroyer;
	public Transform cruiser;
	public Transform carrier;
	public string[] abilities;
	public string[] abilitynames;
	
	public int shipSpawnLevel;
	public Transform team1Trail;
	public Transform team2Trail;
	public Transform myShip;
	
	/// <summary>
	/// Set in TakePendingSeat when the local player is seated and set to -1 when they are kicked.
	/// GetMyPendingShip resolves it against pendingShips.
	/// </summary>
	public int myPendingShipId; 
	
	private Queue<int> team1Queue = new Queue<int>();
	private Queue<int> team2Queue = new Queue<int>();
	
	private float spawnDelay = 1;
	private float lastTeam1Spawn;
	private float lastTeam2Spawn;
	
	/// <summary>
	/// Set through SetInQueue. While true, OnGUI shows the preparing-launch screen instead of the
	/// ships panel.
	/// </summary>
	private bool inQueue;
	/// <summary>
	/// Initial speed given along the spawn point's forward axis in LaunchShip.
	/// </summary>
	private float launchSpeed = 100;
	
	private bool showShips;
	
	private int localTeam;
	private NetworkPlayer localPlayer;
	private int localId;
	private bool alive;
	/// <summary>
	/// Advanced only on the server, in RequestPendingTeamShip, so pending ship ids are unique per
	/// server session.
	/// </summary>
	private int pendingIdCounter;
	
	private Vector2 scrollPosition;

	public GameObject shipsPanel;
	public GameObject preparingLaunchScreen;
	public ShipLister shipLister;
	
	public HUDHealth hudHP;
	public HUDCrew hudCrew;
	public HUDWeapon hudWeapon;
	public CrosshairController crosshairController;
	
	public UISlicedSprite lockSprite;
	public UIPanel targetPanel;
	public GameRules gameRules;
	public LaunchScreen launchScreen;
	
	public virtual void RebuildShipList(int team){
		shipLister.RebuildList(pendingShips, team);
	}
	
	public virtual void PlayerSwitchSeats(int to, int shipId, int playerId){
		shipLister.SwitchSeats(to, shipId, playerId);
	}
	
	/// <summary>
	/// Swaps in a new empty list instead of clearing the old one, and empties the lister to match.
	/// </summary>
	[RPC]
	public virtual void ResetPendingShips(){
		pendingShips = new List<PendingTeamShip>(); 
		shipLister.ResetList();
	}
	
	public virtual List<PendingTeamShip> GetPendingShips(){
		return pendingShips;
	}
	
	public virtual SquadInfo GetMySquad(){
		return null;
	}
	
	public virtual void SetTeam(int team){
		localTeam = team;
	}
	
	public virtual int GetLocalTeam(){
		return localTeam;
	}
	
	public virtual void SetLocalPlayer(NetworkPlayer player){
		localPlayer = player;	
	}
	
	public virtual void SetLocalId(int id){
		localId = id;	
	}
	
	public virtual int GetLocalId(){
		return localId;	
	}
	
	public virtual void DisplaySquads(){
		
	}
	
	public virtual bool PlayerAlive(){
		return alive;	
	}
	
	public virtual void SetAlive(bool living){
		alive = living;	
	}

	public virtual bool GetShowShips(){
		return showShips;	
	}
	
	public virtual void DisplayShips(){
		showShips = true;
	}
	
	public virtual void CloseWindow(){
		showShips = false;	
	}
	
	// Use this for initialization
	public virtual void Start () {
		showShips = false;
		pendingIdCounter = 0;
		
		lastTeam1Spawn = Time.time;
		lastTeam2Spawn = Time.time;
		
		hudHP = (HUDHealth)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel").GetComponent(typeof(HUDHealth));
		hudCrew = (HUDCrew)GameObject.Find("UI Root (2D) - Ship Corner").transform.Find("Camera/Anchor - Bottom Right/Panel/Grid").GetComponent(typeof(HUDCrew));
		hudWeapon = (HUDWeapon)GameObject.Find("UI Root (2D) - Ship Corner").transform.Find("Camera/Anchor - Bottom Right/Panel/Weapon").GetComponent(typeof(HUDWeapon));
		hudCrew.pManager = pManager;
	}
	
	[RPC]
	public virtual void DeliverQueue(int playerId, int team, NetworkPlayer player){
		ShipQueue queue = null;		
		
		if(team == 2)
			queue = (ShipQueue)gameRules.GetBase(2).GetComponent(typeof(ShipQueue));
		else
			queue = (ShipQueue)gameRules.GetBase(1).GetComponent(typeof(ShipQueue));
		
		Queue<QueuedShip> baseQueue = queue.GetShipQueue();
		PendingTeamShip ship = null;
		
		foreach(PendingTeamShip p in pendingShips){
			if(p.players.ContainsValue(playerId)){
				ship = p;	
			}
		}
		
		
		
		if(ship != null){
			int queueSize = baseQueue.Count;
			int queueNumber = 0;			
			
			QueuedShip[] tQueue = baseQueue.ToArray();
			
			for(int i = 0; i < tQueue.Length; i++){
				if(tQueue[i].shipId == ship.id){
					queueNumber = i + 1;
					break;
				}
			}			
			
				if(player == Network.player){
					launchScreen.SetQueueLabel(queueNumber, queueSize);
				}else{
					launchScreen.networkView.RPC("SetQueueLabel", player, queueNumber, queueSize);
				}			
		}
		
	}
	
	/// <summary>
	/// inQueue takes priority over showShips. Each SetActive is guarded by a check of the current
	/// state, so the panels are only toggled when they need to change.
	/// </summary>
	public virtual void OnGUI(){		
		if(inQueue){
			if(!preparingLaunchScreen.activeInHierarchy)
				preparingLaunchScreen.SetActive(true);
			
			if(shipsPanel.activeSelf)
				shipsPanel.SetActive(false);
		}else{
			if(preparingLaunchScreen.activeInHierarchy)
				preparingLaunchScreen.SetActive(false);
			
			if(showShips){
				if(!shipsPanel.activeSelf)
					shipsPanel.SetActive(true);
			
			}else{
				if(shipsPanel.activeSelf)
					shipsPanel.SetActive(false);
			}
		}
	}
	
	public virtual void ShowQueuedAlert(){
		// Centres a 500x400 box. On a 1280x720 screen the rect starts at (390, 160).
		GUILayout.BeginArea(new Rect((Screen.width / 2) - 250, (Screen.height / 2) - 200, 500, 400));
		GUILayout.BeginVertical("box");
		GUILayout.Label("Preparing to Launch....");
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	public virtual Transform ChooseSpawnPoint(int shipClass, int team){
		// Returns the first Spawn-tagged object whose SpawnData matches both team and ship class,
		// in the order FindGameObjectsWithTag gives, or null if none matches.
		GameObject[] sP = GameObject.FindGameObjectsWithTag("Spawn");
		
		Transform chosenSpawn = null;
		
		foreach(GameObject point in sP){
			SpawnData data = (SpawnData)point.GetComponent(typeof(SpawnData));
			
			if(data.team == team && data.GetShipClass() == shipClass){
				chosenSpawn = point.transform;
				break;
			}
		}
		
		return chosenSpawn;		
	}
	
	/// <summary>
	/// Team 1 gets team1Trail and every other team gets team2Trail. The trail isn't parented to
	/// loc; it is linked to loc through TrailControl.mockParent.
	/// </summary>
	public virtual void AddTrail(Transform loc, int team){
		Transform trailPrefab = null;		
		
		if(team == 1)
			trailPrefab = team1Trail;
		else
			trailPrefab = team2Trail;
			
		Transform trail = (Transform) Instantiate(trailPrefab, loc.position, loc.rotation);
			
		TrailControl trailcontrol = (TrailControl)trail.GetComponent(typeof(TrailControl));
		trailcontrol.mockParent = loc;
	}
	
	public virtual  bool IsShipQueued(int shipId){
		// Asks the ShipQueue on the ship's team base, passing the class read from the prefab's
		// ShipInfo. Returns false if no pending ship has this id or the base is missing.
		foreach(PendingTeamShip ship in pendingShips){
			Transform baseObject = rules.GetBase(ship.team);
			if(ship.id == shipId && baseObject != null)
				return ((ShipQueue)baseObject.GetComponent(typeof(ShipQueue))).IsShipQueued(shipId, (int)((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).shipClass);
		}
		return false;
	}
	
	[RPC]
	public virtual void QueueShip(int shipId, int team, int[] players, int shipClass){
		Transform baseObject = rules.GetBase(team);
		
		if(baseObject != null){
			ShipQueue queue = (ShipQueue)baseObject.GetComponent(typeof(ShipQueue));
		
			if(!queue.IsShipQueued(shipId, shipClass)){
				 queue.QueueShip(shipId, shipClass);
			
				foreach(int playerId in players){
					PlayerData data = pManager.LookupPlayerId(playerId, team);
					if(!data.bot && data.playerId != -1){
						if(Network.player == data.player){
							SetInQueue(true);
						}else{
							networkView.RPC("SetInQueue", data.player, true);
						}
					}
				}
			}			
		}
	}
	
	[RPC]
	public virtual void SetInQueue(bool queued){
		inQueue = queued;
	}
	
	public virtual void Update () {
		// The cInput "Menu" key closes the ships panel.
		if(showShips && cInput.GetKeyDown("Menu")){
			showShips = false;
		}
	}
	
	public virtual void LaunchShip(int shipId, int team, Transform spawn){
		// Launches the pending ship with this id at the spawn point. InitShip is buffered to all
		// peers so late joiners also set the ship up. For each seat, a remote human gets an
		// InitSeat RPC, a bot seat gets an AI component, and a human on this peer gets neither.
		// The ship is then removed from every peer's pending list and its lister entry becomes
		// active.
		foreach(PendingTeamShip ship in pendingShips){
			if(ship.id == shipId){
				Transform instShip = (Transform)Network.Instantiate(ship.shipPrefab, spawn.position, spawn.rotation, 0);
				instShip.rigidbody.velocity = spawn.forward * launchSpeed;
				
				NetworkView view = (NetworkView)instShip.GetComponent(typeof(NetworkView));
				ShipInfo info = (ShipInfo)instShip.GetComponent(typeof(ShipInfo));
				
				// A launched ship that carries its own ShipQueue is wired back to this TeamUI and
				// these rules.
				if(instShip.GetComponent(typeof(ShipQueue))){
					ShipQueue queue = (ShipQueue)instShip.GetComponent(typeof(ShipQueue));
					queue.teamUI = this;
					queue.rules = rules;
				}
				
				// The seat-to-player dictionary becomes an array sized by the ship's seat count,
				// then a string, because the InitShip RPC is sent with a string argument.
				int[] pList = DataUtils.GetIntArrayFromDictionary(ship.players, info.seats);
				
				string playerString = DataUtils.MakeStringFromIntArray(pList);
				
				view.RPC("InitShip", RPCMode.AllBuffered, team, playerString, ship.abilityIndex, shipId);
				
				foreach(int seat in ship.players.Keys){
					
					PlayerData player = pManager.LookupPlayerId(ship.players[seat], team);
					
					if(!player.bot && Network.player != player.player){
						view.RPC("InitSeat", player.player, seat, 0, ship.players[seat]);
					}else if(player.bot){
						GameObject seatObj = info.GetSeatObject(seat).gameObject;
						
						// Interceptors and bombers get a pilot bot on any seat. Corvettes,
						// frigates and capitals get a pilot only on seat 0. Every other bot seat
						// gets a BotGunner that is told its seat number.
						if(info.shipType == ShipType.INTERCEPTOR){
							seatObj.gameObject.AddComponent(typeof(BotInterceptorPilot));
							BotInterceptorPilot bp = (BotInterceptorPilot)seatObj.GetComponent(typeof(BotInterceptorPilot));
							bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
						}else if(info.shipType == ShipType.BOMBER){
							seatObj.gameObject.AddComponent(typeof(BotBomberPilot));
							BotBomberPilot bp = (BotBomberPilot)seatObj.GetComponent(typeof(BotBomberPilot));
							bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
						}else if((info.shipType == ShipType.LIGHT_CORV || info.shipType == ShipType.HEAVY_CORV) && seat == 0){
							seatObj.gameObject.AddComponent(typeof(BotLightCorvPilot));
							BotLightCorvPilot bp = (BotLightCorvPilot)seatObj.GetComponent(typeof(BotLightCorvPilot));
							bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
						}else if(info.shipType == ShipType.MINE_CORV && seat == 0){
							seatObj.gameObject.AddComponent(typeof(BotMinelayerPilot));
							BotMinelayerPilot bp = (BotMinelayerPilot)seatObj.GetComponent(typeof(BotMinelayerPilot));
							bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
						}else if((info.shipClass == ShipClass.FRIGATE || info.shipClass == ShipClass.CAPITAL) && seat == 0){
								seatObj.gameObject.AddComponent(typeof(BotFrigatePilot));
								BotFrigatePilot bp = (BotFrigatePilot)seatObj.GetComponent(typeof(BotFrigatePilot));
								bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
						}else{
								seatObj.gameObject.AddComponent(typeof(BotGunner));
								BotGunner bp = (BotGunner)seatObj.GetComponent(typeof(BotGunner));
								bp.targetControls = (PlayerControls)seatObj.GetComponent(typeof(PlayerControls));
								bp.mySeat = seat;
						}
						
					}
						
					
					// Runs for every seat, bots and local humans included, on the peer doing the
					// launch.
					info.InitSeat(seat, 0, ship.players[seat]);
				}
				networkView.RPC("RemovePendingShip", RPCMode.AllBuffered, ship.id);
				
				networkView.RPC("UpdateListedTeamShip", RPCMode.AllBuffered, view.viewID, ship.id);
				
				break;
			}
		}
	}
	
	[RPC]
	public virtual void UpdateListedTeamShip(NetworkViewID viewID, int shipId){
		shipLister.ConvertPendingShipToActive(viewID, shipId);
	}
	
	[RPC]
	public virtual void RemovePendingShip(int shipId){
		foreach(PendingTeamShip ship in pendingShips){
			if(ship.id == shipId){
				pendingShips.Remove(ship);
				break;
			}
		}
	}
	
	public virtual void TryTakeActiveSeat(NetworkViewID transformViewID, int seat){
		// The server handles its own request directly. A client asks the server, sending its
		// localId.
		if(Network.isServer)
			RequestTakeActiveSeat(transformViewID, seat, localId);
		else
			networkView.RPC("RequestTakeActiveSeat", RPCMode.Server, transformViewID, seat, localId);
	}
	
	[RPC] //Gunners only for now
	public virtual void RequestTakeActiveSeat(NetworkViewID transformViewID, int seat, int player){
		bool failed = true;
		
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		ShipInfo info = null;
		foreach(GameObject ship in ships){
			
			if(((NetworkView)ship.GetComponent(typeof(NetworkView))).viewID == transformViewID){
				info = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
				
				if(info.hitPoints <= 0){
					break;
				}
				
				PlayerData requPlayer = pManager.LookupPlayerId(player, info.team);
				
				if(info.GetPlayers() != null && info.GetPlayers().ContainsKey(seat)){
					if(requPlayer.res >= info.gunnerCost){
						
						PlayerData oldPlayer = pManager.LookupPlayerWithoutTeam(info.GetPlayers()[seat]);
						
						if(oldPlayer.bot){
							info.BootPlayerFromShip(oldPlayer.playerId);
							((PlayerController)info.GetComponent(typeof(PlayerController))).PlayerEnableAbility();
							pManager.networkView.RPC("SetPlayerRes", RPCMode.All, oldPlayer.playerId, oldPlayer.res + info.gunnerCost);
							pManager.botMaster.WaitAndSpawnBot(oldPlayer.playerId, oldPlayer.team);
						}
					}
				}
				
				if(info.GetPlayers() == null ||  !info.GetPlayers().ContainsKey(seat)){				
				
					if(requPlayer.res >= info.gunnerCost){
					
						networkView.RPC("AddPlayerToShip", RPCMode.AllBuffered, transformViewID, seat, player);
						
						if(Network.player != requPlayer.player){
							NetworkView view = (NetworkView)ship.GetComponent(typeof(NetworkView));
							view.RPC("InitSeat", requPlayer.player, seat, 0, player);
						}
					
						info.InitSeat(seat, 0, player);	
						failed = false;
						if(!requPlayer.bot && Network.player != requPlayer.player){
							// A remote human is told to deduct on their own peer, and the server
							// also deducts in its own records on the next line.
							pManager.networkView.RPC("RemovePlayerRes", requPlayer.player, requPlayer.playerId, info.gunnerCost);
						}
					
						pManager.RemovePlayerRes(requPlayer.playerId, info.gunnerCost);
					
							
									
						break;
					}					 
				
				}				
				// Stops at the matching ship whether or not the seat was taken.
				break;
			}
		}
		
		if(failed){
			Debug.Log("Unable to take seat!");	
		}
	}
	
	[RPC]
	public virtual void AddBotToShip(int shipId, int botId, int seat){
		shipLister.AddPlayer(shipId, seat, botId, true);
	}
	
	[RPC]
	public virtual void AddPlayerToShip(NetworkViewID transformViewID, int seat, int player){
					
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		ShipInfo info = null;
		
		GameObject inst = null;
		
		foreach(GameObject ship in ships){
			inst = ship;
			if(((NetworkView)ship.GetComponent(typeof(NetworkView))).viewID == transformViewID){
				info = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
				info.AddPlayer(player, seat);
				
				shipLister.AddPlayer(info.shipId, seat, player, true);
								
				break;
			}
		}
		
		if(player == localId){
			Screen.lockCursor = true;
			alive = true;
			pManager.SetAlive(true);
			mainCam.enabled = false;
			mainCam.GetComponent<AudioListener>().enabled = false;
			showShips = false;
			info.myShip = true;
			
			myShip = inst.transform;
			pManager.myShip = inst.transform;
			
			hudHP.gameObject.SetActive(true);
			
			info.hudHP = hudHP;
			info.SetHUDHealth();	
			if(info.shipShield){
				info.shipShield.hudHP = hudHP;
				info.shipShield.myShip = true;
			}
					
			targetPanel.gameObject.SetActive(true);
			
			// Only the first sector whose ship list contains this ship gets PushSector.
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			
			for(int i = 0; i < sectors.Length; i++){
				if(sectors[i].GetComponent<SectorControl>().ships.Contains(inst.transform)){
					sectors[i].GetComponent<SectorControl>().PushSector();
					break;
				}
			}
			
			
			
			
			// Only the first ability component found, in this order, is started. If none of the
			// earlier ones is present, Repairbots is assumed.
			if(inst.GetComponent<Flares>())
				inst.GetComponent<Flares>().Start();
			else if(inst.GetComponent<HyperCapacitor>())
				inst.GetComponent<HyperCapacitor>().Start();
			else if(inst.GetComponent<HyperDisruptor>())
				inst.GetComponent<HyperDisruptor>().Start();
			else if(inst.GetComponent<OverchargeSensors>())
				inst.GetComponent<OverchargeSensors>().Start();
			else if(inst.GetComponent<SensorJammer>())
				inst.GetComponent<SensorJammer>().Start();
			else if(inst.GetComponent<WeaponReloader>())
				inst.GetComponent<WeaponReloader>().Start();
			else if(inst.GetComponent<Cloaking>())
				inst.GetComponent<Cloaking>().Start();
			else
				inst.GetComponent<Repairbots>().Start();
		}
		
		
	}
	
	public virtual string LevelDesc(int level){
		// Maps 0 to 3 to a size name. Any other level returns null.
		string levelStr = null;
		if(level == 0){
			levelStr = "Fighter";
		}else if(level == 1){
			levelStr = "Corvette";
		}else if(level == 2){
			levelStr = "Frigate";
		}else if(level == 3){
			levelStr = "Capital";
		}
		
		return levelStr;
		
	}
	
	public virtual void TryPendingTeamShip(ShipType type, int player, int abilityIndex, string aDesc){
		int tType = (int)type;
		// Uses the locally stored team and never asks for an immediate launch.
		if(Network.isServer)
			RequestPendingTeamShip(tType, player, localTeam, false, abilityIndex, aDesc);
		else
			networkView.RPC("RequestPendingTeamShip", RPCMode.Server, tType, player, localTeam, false, abilityIndex, aDesc);
	}
	
	[RPC]
	public virtual void RequestPendingTeamShip(int type, int player, int team, bool launch, int abilityIndex, string aDesc){
			PlayerData requsPlayer = pManager.LookupPlayerWithoutTeam(player);
			int shipCost = LookupShipCost(type);	
			if(requsPlayer.res >= shipCost){
				networkView.RPC("CreatePendingTeamShip", RPCMode.AllBuffered, type, pendingIdCounter, player, team, launch, abilityIndex, aDesc);
				
				pendingIdCounter++;
				
				if(!requsPlayer.bot && Network.player != requsPlayer.player){
					pManager.networkView.RPC("RemovePlayerRes", requsPlayer.player, requsPlayer.playerId, shipCost);
				}
				
				pManager.RemovePlayerRes(requsPlayer.playerId, shipCost);
			}else if(requsPlayer.bot){
				GameObject master = GameObject.Find("BotMaster");
				BotMaster bm = (BotMaster)master.GetComponent(typeof(BotMaster));
				
				bm.WaitAndSpawnBot(player, team);
			}
	}
	
	public virtual int LookupShipCost(int type){
		int shipCost = 0;
		
		// LookupShipPrefab returns null for an unmapped type, and this method uses the result
		// without a check.
		Transform shipPrefab = LookupShipPrefab(type);
		ShipInfo info = (ShipInfo)shipPrefab.GetComponent(typeof(ShipInfo));
		
		shipCost = info.shipCost;
		
		return shipCost;
	}
	
	public virtual Transform LookupShipPrefab(int type){
		// Type is the int cast from a ShipType in TryPendingTeamShip. 0 to 9 and 11 are mapped; 10
		// and any other value give null.
		Transform shipPrefab = null;
					
		if(type == 0){
			shipPrefab = interceptor;			
		}else if(type == 1){
			shipPrefab = bomber;			
		}else if(type == 2){
			shipPrefab = lightCorv;			
		}else if(type == 3){
			shipPrefab = heavyCorv;			
		}else if(type == 4){
			shipPrefab = missileFrig;			
		}else if(type == 5){
			shipPrefab = flakFrig;			
		}else if(type == 6){
			shipPrefab = beamFrig;			
		}else if(type == 7){
			shipPrefab = destroyer;			
		}else if(type == 8){
			shipPrefab = cruiser;			
		}else if(type == 9){
			shipPrefab = carrier;			
		}else if(type == 11){
			shipPrefab = mineCorv;
		}
		
		return shipPrefab;
	}
	
	[RPC]
	public virtual void CreatePendingTeamShip(int type, int shipid, int player, int team, bool launch, int abilityIndex, string aDesc){
			
		Transform shipPrefab = LookupShipPrefab(type);
		
		PendingTeamShip s = new PendingTeamShip();
		s.id = shipid;   
		s.shipPrefab = shipPrefab;	
		s.team = team;
		s.abilityIndex = abilityIndex;
		s.owner = player;
		s.abilityDesc = aDesc;
		pendingShips.Add(s);
		
		// TakePendingSeat also clears the owner out of any other pending ship.
		TakePendingSeat(shipid, 0, player);
		
		if(team == GetLocalTeam()){
			bool isMine = (player == localId);
			shipLister.ListPendingShip(s, isMine);
		}
		
		if(Network.isServer){
			if(launch){
				int[] playerArray = new int[1];
				playerArray[0] = player;
				QueueShip(s.id, team, playerArray, (int)((ShipInfo)shipPrefab.GetComponent(typeof(ShipInfo))).shipClass);
			}
		}
	}
	
	public virtual void TryTakePendingSeat(int shipId, int seat){
		// Same routing as TryTakeActiveSeat, but for pending ships.
		if(Network.isServer)
			RequestTakePendingSeat(shipId, seat, localId);
		else
			networkView.RPC("RequestTakePendingSeat", RPCMode.Server, shipId, seat, localId);
	}
	
	[RPC]
	public virtual void RequestTakePendingSeat(int shipId, int seat, int player){
		
		
		bool failed = true;
		
		PlayerData requPlayer = pManager.LookupPlayerWithoutTeam(player);
		
		foreach(PendingTeamShip ship in pendingShips){		
			if(ship.id == shipId){
					
				if(ship.players.ContainsKey(seat)){
					if(player == ship.owner || requPlayer.res >= ((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).gunnerCost){
						
						PlayerData oldPlayer = pManager.LookupPlayerWithoutTeam(ship.players[seat]);
					
						if(oldPlayer.bot){
							networkView.RPC("KickPlayerFromSeat", RPCMode.AllBuffered, shipId, seat, oldPlayer.playerId);
							pManager.networkView.RPC("SetPlayerRes", RPCMode.All, oldPlayer.playerId,  oldPlayer.res + ((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).gunnerCost);
							pManager.botMaster.WaitAndSpawnBot(oldPlayer.playerId, oldPlayer.team);
						}
					}
				}
				
				if(!ship.players.ContainsKey(seat)){
					if(player == ship.owner || requPlayer.res >= ((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).gunnerCost){
						// Evaluated before the seat is taken, so a player moving from one pending
						// seat to another isn't charged again. For example, res 250 with
						// gunnerCost 100 is set to 150.
						bool charge = player != ship.owner && !IsPlayerInASeat(player);
						networkView.RPC("TakePendingSeat", RPCMode.AllBuffered, shipId, seat, player);
						failed = false;
						if(charge){
					
						
							pManager.networkView.RPC("SetPlayerRes", RPCMode.All, requPlayer.playerId, requPlayer.res - ((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).gunnerCost);
						}						
						
												
						break;
					}
				}
			}
		}
		
		if(failed){
			Debug.Log("You don't have enough res or this seat is taken!");
		}
		
	}
	
	[RPC]
	public virtual void TakePendingSeat(int shipId, int seat, int player){
		
		foreach(PendingTeamShip ship in pendingShips){		
			RemovePlayerFromPendingTeamShip(player, ship);
			
			if(ship.id == shipId){
				
				ship.players.Add(seat, player);            
				
				if(player == localId)
					myPendingShipId = shipId;
				
				shipLister.AddPlayer(shipId, seat, player, false);
				
				if(IsShipQueued(ship.id)){
					PlayerData data = pManager.LookupPlayerWithoutTeam(player);
					if(!data.bot && Network.player != data.player){
						networkView.RPC("SetInQueue", data.player, true);
					}else if(!data.bot){
						SetInQueue(true);
					}
				}				
			}
		}
	}
	
	public virtual void TryKickPlayerFromSeat(int shipId, int seat){
		// Routes a kick request to the server with the local id as the requester.
		if(Network.isServer)
			RequestKickPlayerFromSeat(shipId, seat, localId);
		else
			networkView.RPC("RequestKickPlayerFromSeat", RPCMode.Server, shipId, seat, localId);
	}
	
	[RPC]
	public virtual void RequestKickPlayerFromSeat(int shipId, int seat, int player){
		Debug.Log("RequestKickPlayerFromSeat - shipId: " + shipId + " seat: " + seat + " player: " + player);
		bool failed = true;
		
		PlayerData kickPlayer = pManager.LookupPlayerWithoutTeam(player);
		
		foreach(PendingTeamShip ship in pendingShips){	
			Debug.Log("ship.id: " + ship.id);
			if(ship.id == shipId){
				if(ship.players.ContainsKey(seat)){			
					Debug.Log("ship - ship.owner: " + ship.owner + " ship.players[seat]: " + ship.players[seat]);
					if(player == ship.owner || player == ship.players[seat]){	
						PlayerData kicked = pManager.LookupPlayerWithoutTeam(ship.players[seat]);
						if(kicked.bot){
							pManager.networkView.RPC("SetPlayerRes", RPCMode.All, kicked.playerId, kicked.res + ((ShipInfo)ship.shipPrefab.GetComponent(typeof(ShipInfo))).gunnerCost);
							pManager.botMaster.WaitAndSpawnBot(kicked.playerId, kicked.team);
						}
						networkView.RPC("KickPlayerFromSeat", RPCMode.AllBuffered, shipId, seat, ship.players[seat]);
						failed = false;
						break;
					}
				}
			}
		}
		
		if(failed){
			Debug.Log("Player not kicked!");
		}
	}
	
	[RPC]
	public virtual void KickPlayerFromSeat(int shipId, int seat, int player){
		foreach(PendingTeamShip ship in pendingShips){		
			if(ship.id == shipId){
				
				RemovePlayerFromPendingTeamShip(player, ship);
				
				if(player == localId)
					myPendingShipId = -1;
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns null when myPendingShipId matches no pending ship.
	/// </summary>
	public virtual PendingTeamShip GetMyPendingShip(){
		foreach(PendingTeamShip ship in pendingShips){
			if(ship.id == myPendingShipId){
				return ship;	
			}
		}
		
		return null;
	}
	
	public virtual void RemovePlayerFromPendingTeamShip(int player, PendingTeamShip ship){
		// Only seats 0 to 5 are checked, and the lister is updated for each seat removed.
		for(int i = 0; i < 6; i++){
			if(ship.players.ContainsKey(i) && ship.players[i] == player){
				ship.players.Remove(i);		
				shipLister.RemovePlayerPending(i, ship);
			}
		}
	}
	
	/// <summary>
	/// True if the player holds a seat on any pending ship. Launched ships aren't checked.
	/// </summary>
	public virtual bool IsPlayerInASeat(int player){
		foreach(PendingTeamShip ship in pendingShips){
			foreach(int seat in ship.players.Keys){
				if(ship.players[seat] == player){
					return true;	
				}
			}
		}
		
		return false;
	}
}
