using UnityEngine;
using System.Collections;

public class BotCollectorPilot : MonoBehaviour {
	public PlayerControls targetControls;
	
	private float weaponRange = 250;
	
	// Sector owned by the player and the base in our sector
	public Transform sector;
	public Transform @base;
	public Waypoint target;
	private int myTeam;
	private int otherTeam;
	
	private float lastLocalCheck;
	private int localCheckInterval = 3; // in seconds

	private float collisionCheckDistance = 100;
	private float waypointSuccessDistance = 50;
	private int layerMask;
	
	private int shootingAngle = 1;
	
	// for use with the waypoint list system
	public System.Collections.ArrayList waypoints;
	public int waypointIndex;
	private bool toResource;
	private float resources;
	public float maxResources = 1;
	public float resourceCollectingTime = 10; // seconds
	private float collectionRate;
	
	public float maxDegreesDelta = 1; // in degrees
	
	public GameRules rules;
	public PlayerManager pManager;
	public PilotControls pilotControls;
	
	public virtual void  Start () {
		if(Network.isServer){
			myTeam = transform.root.GetComponent<ShipInfo>().team;
			// otherTeam is 2 for team 1 and 1 otherwise, so this assumes exactly two teams
			// numbered 1 and 2.
			otherTeam = 1;
			if(myTeam == 1)
				otherTeam = 2; 
			
			if(sector) {
				SetWaypoints();
			}
			
			// Should match the Bots layer in the fleet prefabs so we won't collide with it
			layerMask = 1 << 8;
			layerMask = ~layerMask;
			
			rules = GameObject.Find("GameRules").GetComponent<GameRules>();
			pManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
			
			@base = rules.GetBase(myTeam);
			// This is the amount added per physics step: with maxResources 1, a 0.02 s step and 10
			// s, each step adds 0.002, so a full load takes 500 in-range steps.
			collectionRate = maxResources * Time.fixedDeltaTime / resourceCollectingTime;
		}
	}
	
	public virtual void  FixedUpdate () {
		
		// only the server needs to do this
		if(Network.isServer && targetControls) {
			// There's no target, so we need to choose a new sector to collect in
			if(target == null) {
				ChooseSector();
			} else {
				if(sector) {
					// Once an enemy captures the collector's sector on the way to a resource, a
					// loaded ship heads home, and an empty one moves to another owned sector if
					// there is one.
					if (sector.GetComponent<SectorControl>().GetOwner() == otherTeam &&
						toResource) {
						if (resources > 0){
							JumpToClosestWaypoint(false);
						} else
						if(ChooseSector()) {
							JumpToClosestWaypoint(true);
						} else {
							JumpToClosestWaypoint(false);
						}
					}
				}
			}
		
			if(target != null) {
				SetControls();
			} else {
				ZeroControls();
			}
		}
	}
	
	public virtual void  JumpToClosestWaypoint (bool goToResource){
		float minDistance = -1;
		// Waypoints alternate between outbound and return legs, and every RESOURCE point switches
		// the leg; only non-resource points on the requested leg can win.
		bool next = goToResource;
		int winnerIndex = -1;
		
		for (int i = 0; i < waypoints.Count; i++) {
			Waypoint point = waypoints[i] as Waypoint;
			float distance = 
				Vector3.Distance(transform.position, point.location);
			
			if(next && point.type != WaypointType.RESOURCE){
				if(minDistance == -1 || !(distance >= minDistance)){
					minDistance = distance;
					winnerIndex = i;
				}
			}
			
			if(point.type == WaypointType.RESOURCE){
				next = !next;
			}
		}
		waypointIndex = winnerIndex;
		// If no point matches, winnerIndex stays -1 and this index falls outside the list.
		target = waypoints[waypointIndex] as Waypoint;
		toResource = goToResource;
	}
	
	public virtual bool  ChooseSector (){
		bool found = false;
		GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			
		// The list is used to keep a list of possible targets, 
		// since only capturable sectors that are ours are valid targets, but there can be none
		System.Collections.Generic.List<SectorControl> targets = 
			new System.Collections.Generic.List<SectorControl>();
		
		SectorControl sector;
		foreach (GameObject sectorGO in sectors) {
			sector = sectorGO.GetComponent<SectorControl>();
			if (sector.GetOwner() == myTeam && sector.capturable) {
				targets.Add(sector);
			}
		}
			
		// find a valid target
		if (targets.Count > 0) {
			int index = Random.Range(0, targets.Count);
			this.sector = targets[index].transform;
			SetWaypoints();
			found = true;
		}
		
		return found;
	}
	
	public virtual void  SetWaypoints (){
		if(sector && 
			sector.root.GetComponent<SectorWayPoints>()){
		
			waypoints = 
				sector.root.GetComponent<SectorWayPoints>().GetWaypoints(myTeam);
			
			waypointIndex = 0;
			target = waypoints[waypointIndex] as Waypoint;
			toResource = true;
		}
	}
	
	// uses a raycast in front of the ship, returns the root of what it hit or null
	public virtual Transform  CollisionCheck (){
		Transform collisionTarget = null;
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		RaycastHit hit;
		if (Physics.Raycast(transform.position,forward, out hit, collisionCheckDistance, layerMask) 
			&& hit.transform.root != transform.root) 
		{
			collisionTarget = hit.transform.root;
		}
		return collisionTarget;
	}
	
	public virtual void  ZeroControls (){
		targetControls.thrustInput = 0;
		targetControls.yawInput = 0;
		targetControls.rollInput = 0;
		targetControls.pitchInput = 0;
		targetControls.fire1 = false;
	}
	
	public virtual void  SetControls (){
		// get sector and stuff
		float distance = Vector3.Distance(transform.position, target.location);
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		
		Vector3 desiredHeading = target.location - transform.position;
		desiredHeading.Normalize();

		Transform collisionTarget = CollisionCheck();
		
		float frontalAim = Vector3.Dot(forward, desiredHeading);
		
		// The else branch never runs, because the first two cases cover every value.
		if(!collisionTarget) {
			targetControls.thrustInput = 1;
		} else if(collisionTarget) {
			targetControls.thrustInput = -1;
		} else {
			targetControls.thrustInput = 0;
		}
		
		Quaternion targetRotation = Quaternion.LookRotation(desiredHeading);
		// The collector rotates its transform directly and turns at most maxDegreesDelta per
		// physics step, instead of steering through yaw and pitch inputs.
		transform.rotation = 
			Quaternion.RotateTowards(transform.rotation, targetRotation, maxDegreesDelta); 
		
		if(pilotControls.outsideSector){
			targetControls.thrustInput = 0;
			targetControls.hyper = true;
		} else {
			targetControls.hyper = false;
		}
		
		// If the target is outside the current sector, hyperspace to the
		// next sector
		if(pilotControls.currentSector){
			float sectorRadius = 
				pilotControls.currentSector.transform.GetComponentInChildren<SphereCollider>().radius;
		
			if(Vector3.Distance(pilotControls.currentSector.transform.position, 
				target.location) > sectorRadius) 
			{
				targetControls.hyper = true; // that's all we need!
			}
		}
		
		// if its close to the base in the home sector the ship is destroyed by herself
		// and gives us the ressources
		
		// This counts as colliding with the base!
		if(collisionTarget == @base && pilotControls.currentSector) {
			transform.GetComponent<ShipInfo>().networkView.RPC("DecacheShip", RPCMode.AllBuffered);
			pilotControls.currentSector.networkView.RPC("RemoveShip", RPCMode.All,
				transform.networkView.viewID);
			pManager.GiveTeamRes(resources, myTeam);
			// Buffered RPCs are cleared before the destroy so that clients joining later do not
			// replay calls for a ship that no longer exists.
			Network.RemoveRPCs(networkView.viewID);
			Network.Destroy(networkView.viewID);
			// The ship goes only at the end of the frame, so no later physics step of this
			// frame may deliver the load again.
			enabled = false;
		}
		
		bool waypointSuccess = false;
		float angle = Vector3.Angle(forward, desiredHeading);
		
		// Lasers only fire on RESOURCE waypoints
		if(target.type == WaypointType.RESOURCE && 
			distance <= weaponRange &&
			angle <= shootingAngle &&
			frontalAim >= 0) {	
			targetControls.fire1 = true;
			
			// Thrust is cut while mining so the ship stays in laser range until the load is full.
			if(resources < maxResources) {
				resources += collectionRate;
			}
			if(resources >= maxResources){
				resources = maxResources;
				AdvanceToNextWaypoint();
				waypointSuccess = true;
				toResource = false;// advance to next resource target
			} else {
				targetControls.thrustInput = 0;
			}
		} else {
			targetControls.fire1 = false;
		}
		
		if(!waypointSuccess && target.type == WaypointType.NORMAL 
			&& distance <= waypointSuccessDistance) {
			
			AdvanceToNextWaypoint();
		}
	}
	
	public virtual void  AdvanceToNextWaypoint (){
		waypointIndex++;
		// When the index passes the end, the error is logged and target stays on the last
		// waypoint.
		if(waypoints != null && waypointIndex < waypoints.Count){
			target = waypoints[waypointIndex] as Waypoint;
		} else{
			Debug.LogError("Trying to access waypoint after the last!");
		}
	}
}
