using UnityEngine;

public class BotBomberPilot : MonoBehaviour {
	public PlayerControls targetControls;
	
	private float weaponRange = 500;
	
	// Target is relative to targetControls gameObject
	private Transform target;
	private int myTeam;
	
	// Check for local targets, so bombers can defend themselves
	private float lastLocalCheck;
	private int localCheckInterval = 3; // in seconds
	
	// Check for changes in target
	private float lastTargetCheck;
	private int targetCheckInterval = 3; // in seconds
	
	private float collisionCheckDistance = 300;
	private float captureDistance = 2000;
	private int layerMask;
	
	private int shootingAngle = 1;
	private int minAttackDistance = 200;
	
	// For flybys
	private float lastTurnAway;
	private int turnAwayLength = 4;
	
	// For hyperdrive
	public PilotControls pilotControls;
	
	// Waypoint system
	public Waypoint waypoint;
	public float waypointAdjust = 500;
	public int maxTries = 10; // how many waypoint adjustments to try before giving up
	
	// Waypoint update interval to save on CPU
	public float waypointInterval = 1; // in seconds	
	public float lastWaypoint;

	public virtual void  Start () {
		if(Network.isServer){
			myTeam = transform.root.GetComponent<ShipInfo>().team;
			pilotControls = transform.GetComponent<PilotControls>();
			
			PickTarget();
			
			// Should match the Bots layer in the fleet prefabs so we won't collide with it
			layerMask = 1 << 8;
			// Inverting the Bots bit makes every other layer hittable; layers 10, 12 and 13 are
			// set again only to be explicit, since ~(1 << 8) already contains them.
			layerMask = ~layerMask | (1 << 10) | (1 << 12) | (1 << 13); // check against remote terrain and asteroids
			
			// Backdating by turnAwayLength means the turn-away window has already expired at
			// spawn, so the bomber does not start by flying away from its target.
			lastTurnAway = Time.time - turnAwayLength;
		}
	}
	
	public virtual void  FixedUpdate () {
		// only the server needs to do this
		if(Network.isServer && targetControls && !pilotControls.hypering) {
			if (!target && Time.time - lastTargetCheck > targetCheckInterval) {
				// No target, find new one
				PickTarget();
				lastTargetCheck = Time.time;
			}
			
			if (target) {
				// has target
				if(target.GetComponent<SectorControl>() && 
					target.GetComponent<SectorControl>().GetOwner() == myTeam)
				{
					// my team took the sector, pick new target
					PickTarget();
				} else 
				if (target.GetComponent<PilotControls>() &&
					(target.GetComponent<PilotControls>().currentSector != pilotControls.currentSector ||
					target.GetComponent<PilotControls>().hypering))
				{
					// we have been following a ship targeted by the player and it entered another sector
					PickTarget();
				} else
				if (target.GetComponent<Cloaking>() &&
					target.GetComponent<Cloaking>().GetCloaking()){

					PickTarget();
				}

				// A new pick leaves target null when there is nothing left to go for.
				if (target) SetControls();
			}

			// check if there is an enemy bothering me locally,
			// unless the target is already a frigate or capital ship
			if(Time.time - lastLocalCheck > localCheckInterval){
			
				// This block runs even when target is null; a missing target counts as no ship.
				ShipInfo ts = target ? target.GetComponent<ShipInfo>() : null;
				// && binds tighter than ||, so the local scan runs when the target is not a ship,
				// or is a ship that is neither frigate nor capital.
				if(!ts || ts.shipClass != ShipClass.FRIGATE &&
					ts.shipClass != ShipClass.CAPITAL){
					CheckLocalSpace();
				}
				lastLocalCheck = Time.time;
			}
		}
	}
	
	public virtual void  CheckLocalSpace (){
		GameObject[] gos; 
        gos = GameObject.FindGameObjectsWithTag("Ship");
		
		// The ship list is shuffled so that bombers scanning at the same moment do not all lock
		// onto the first ship found.
		DataUtils.RandomizeBuiltinArray(gos);
		
		bool foundTarget = false;
		
		ShipInfo tinfo;
		bool sameSector;
		
		// Check for enemy frigates or capital
		foreach (var go in gos) {
			tinfo = go.GetComponent<ShipInfo>();
			if(pilotControls && pilotControls.currentSector && go && 
				go.GetComponent<PilotControls>() &&
				go.GetComponent<PilotControls>().currentSector){				
				
				sameSector = pilotControls.currentSector == 
					go.GetComponent<PilotControls>().currentSector;
				
				if(tinfo.team != myTeam && (tinfo.shipClass == ShipClass.FRIGATE || 
					tinfo.shipClass == ShipClass.CAPITAL) &&
					sameSector && 
					(!go.GetComponent<Cloaking>() || 
					!go.GetComponent<Cloaking>().GetCloaking())) 
				{
					target = go.transform;
					ChooseWeapon(tinfo.shipClass);
					foundTarget = true;
					break;						
				}
			}
		}
	
		// Other enemies are only considered while the target is a sector or none; a bomber already
		// chasing a ship keeps it unless a frigate or capital turns up.
		if (!foundTarget && (!target || !target.GetComponent<ShipInfo>()) ){
			// Check for any other enemy
			foreach (var go in gos) {								
				tinfo = go.GetComponent<ShipInfo>();
				
				if(pilotControls && pilotControls.currentSector && go && 
					go.GetComponent<PilotControls>() &&
					go.GetComponent<PilotControls>().currentSector){				
					
					sameSector = pilotControls.currentSector == 
								go.GetComponent<PilotControls>().currentSector;
					
					if(tinfo.team != myTeam){
						if(sameSector &&
							(!go.GetComponent<Cloaking>() || 
							!go.GetComponent<Cloaking>().GetCloaking())) {
							target = go.transform;
							ChooseWeapon(tinfo.shipClass);
							break;						
						}
					}
				}
			}
		}
	}
	
	// Use the primary weapon against anything but fighters and corvettes
	public virtual void  ChooseWeapon (ShipClass targetClass){
		// Weapon 1 is armed for fighters and corvettes and Weapon 2 for all other classes, and
		// exactly one of them is armed after each call.
		switch (targetClass) {
			case ShipClass.FIGHTER:
			case ShipClass.CORVETTE:
				transform.Find("Weapon 2").GetComponent<ProjectileLauncher>().armed = false;
				transform.Find("Weapon 1").GetComponent<ProjectileLauncher>().armed = true;
				break;
			default:
				transform.Find("Weapon 2").GetComponent<ProjectileLauncher>().armed = true;
				transform.Find("Weapon 1").GetComponent<ProjectileLauncher>().armed = false;
				break;
		}	
	}
	
	// Sets the target to a sector or an enemy
	public virtual void  PickTarget (){		
		if(!PickSector ()){
			PickEnemy ();
		}
		// Clearing the waypoint makes SetControls plan a fresh route to the new target at the next
		// interval instead of following the old path.
		waypoint = null;
	}
	
	// Target the nearest enemy, preferring the biggest one
	public virtual void  PickEnemy (){
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Ship");
		// -1 means no candidate has been found yet; each pass below runs only if every earlier
		// class pass found nothing. With no candidate at all, target stays null.
		target = null;
		float minDistance = -1;
		ShipInfo tinfo = null;
		float distance;
		
		// Check for enemy frigates or capital
		foreach (var go in gos) {
			tinfo = go.GetComponent<ShipInfo>();
			
			// Distance to the target
			distance = Vector3.Distance(transform.position, go.transform.position);
			
			if((tinfo.team != myTeam) && 
				(tinfo.shipClass == ShipClass.FRIGATE || 
				tinfo.shipClass == ShipClass.CAPITAL) &&
				(minDistance == -1 || !(distance >= minDistance)) &&
				(!go.GetComponent<Cloaking>() || 
				!go.GetComponent<Cloaking>().GetCloaking()))
			{
				target = go.transform;
				minDistance = distance;
			}
		}
		
		if (minDistance == -1) {
			// Check for enemy corvettes
			foreach (var go in gos) {
				tinfo = go.GetComponent<ShipInfo>();
				
				// Distance to the target
				distance = Vector3.Distance(transform.position, go.transform.position);
				
				if ((tinfo.team != myTeam) && tinfo.shipClass == ShipClass.CORVETTE && 
					(minDistance == -1 || !(distance >= minDistance)) &&
					(!go.GetComponent<Cloaking>() || 
					!go.GetComponent<Cloaking>().GetCloaking()))
				{
					target = go.transform;
					minDistance = distance;
				}
			}
		}
		
		if (minDistance == -1) {
			// Check for enemy fighters
			foreach (var go in gos) {
				tinfo = go.GetComponent<ShipInfo>();
				
				// Distance to the target
				distance = Vector3.Distance(transform.position, go.transform.position);
				
				if (tinfo.team != myTeam && tinfo.shipClass == ShipClass.FIGHTER && 
					(minDistance == -1 || !(distance >= minDistance)) &&
					(!go.GetComponent<Cloaking>() || 
					!go.GetComponent<Cloaking>().GetCloaking()))
				{
					target = go.transform;
					minDistance = distance;
				}
			}
		}

		if (minDistance == -1) {
			// Target is now a Mothership of the other team probably
			// Check for it
			foreach (var go in gos) {
				tinfo = go.GetComponent<ShipInfo>();
				
				// Distance to the target
				distance = Vector3.Distance(transform.position, go.transform.position);
				
				if (tinfo.team != myTeam && tinfo.shipClass == ShipClass.MOTHER &&
					(minDistance == -1 || !(distance >= minDistance)) &&
					(!go.GetComponent<Cloaking>() || 
					!go.GetComponent<Cloaking>().GetCloaking())) 
				{
					target = go.transform;
					minDistance = distance;
				}
			}
		}
		
		// choose weapon used
		tinfo = target ? target.GetComponent<ShipInfo>() : null;
		if (tinfo) ChooseWeapon(tinfo.shipClass);
	}
	
	// Target one of the sectors around
	public virtual bool  PickSector (){
		bool found = false;
		
		// An unowned current sector is taken first, so a bomber finishes a nearby capture before
		// it roams; otherwise a random non-owned sector is picked.
		if(pilotControls && pilotControls.currentSector && 
			pilotControls.currentSector.GetOwner() != myTeam)
		{
			// the current sector is not owned by us, hence a valid target!
			target = pilotControls.currentSector.transform;
			found = true;
		} else {
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			
			// The list is used to keep a list of possible targets, 
			// since only sectors that aren't ours are valid targets, but there can be none
			System.Collections.Generic.List<SectorControl> targets = 
				new System.Collections.Generic.List<SectorControl>();
			
			SectorControl sector;
			foreach (GameObject sectorGO in sectors) {
				sector = sectorGO.GetComponent<SectorControl>();
				if (sector.GetOwner() != myTeam) {
					targets.Add(sector);
				}
			}
			
			// find a valid target
			if (targets.Count > 0) {
				// Random.Range with int arguments excludes the maximum, so the index stays between
				// 0 and Count - 1.
				int index = Random.Range(0, targets.Count);
				target = targets[index].transform;
				found = true;
			}
		}
		
		return found;
	}
	
	// Uses a raycast in front of the ship
	// It returns the Transform of the root of what it hit or null if it didn't find anything
	public virtual Transform  CollisionCheck (){
		Transform collisionTarget = null;
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		RaycastHit hit;
		if (Physics.Raycast(transform.position,forward, out hit, collisionCheckDistance, layerMask)) {
			collisionTarget = hit.transform.root;
		}
		return collisionTarget;
	}
	
	// Determines a waypoint to follow to get to the target and sets the controls
	public virtual void  SetControls (){
		// Updating the waypoint, every waypointInterval
		if(Time.time - lastWaypoint > waypointInterval){
			if(target && !pilotControls.hypering){
				// The route is recomputed at most once per waypointInterval, so changes to the
				// target between updates are followed with up to one interval of delay.
				waypoint = DataUtils.SetWaypoint(waypoint, transform.root, target, 
					waypointAdjust, layerMask, maxTries);
			} else {
				waypoint = null;
			}
			lastWaypoint = Time.time;
		}
		
		// get sector and stuff
		float distance = Vector3.Distance(transform.position, target.position);
		Vector3 right = transform.TransformDirection(Vector3.right);
		var forward = transform.TransformDirection(Vector3.forward);
		var up = transform.TransformDirection(Vector3.up);
		
		Vector3 desiredHeading = target.position - transform.position;
		if(waypoint != null){
			desiredHeading = waypoint.location - transform.position;
		} else if (target && target.GetComponent<ShipInfo>() &&
			transform.GetComponentInChildren<ProjectileLauncher>().armed) 
		{
			// Compensate for projectile travel time!!
				float projectileSpeed = 
				transform.GetComponentInChildren<ProjectileLauncher>().projectileSpeed;
			
			desiredHeading = target.position - transform.position;
			// This leads the target by the projectile flight time: at 400 units distance and a
			// projectile speed of 200, the aim point moves 2 s of target velocity ahead.
			desiredHeading += desiredHeading.magnitude * 
				target.rigidbody.velocity/projectileSpeed;
			// The shooter's own velocity is carried into the projectile, so it is subtracted over
			// the same flight time.
			desiredHeading -= desiredHeading.magnitude * 
				transform.root.rigidbody.velocity/projectileSpeed;
		}
			desiredHeading.Normalize();
		
		// Collision avoidance
		Transform collisionTarget = CollisionCheck();
		
		// Dot with a unit heading gives the cosine of the angle between them; a positive value
		// means the target lies in front.
		float frontalAim = Vector3.Dot(forward, desiredHeading);
		

		if(collisionTarget) {
			targetControls.thrustInput = -1;
		} else 
		if(!(distance >= captureDistance) && 
			target.GetComponent<SectorControl>() && 
			target.GetComponent<SectorControl>().capturable) 
		{
			targetControls.thrustInput = 0;
		} else {
			targetControls.thrustInput = 1;
		}
		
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
				target.position) > sectorRadius) 
			{
				// This overrides the outsideSector branch above, so hyper is on whenever the
				// target lies outside the current sector's sphere.
				targetControls.hyper = true; // that's all we need!
			}
		}
		
		// If we are near a ship target, turn away
		if(distance<minAttackDistance || (collisionTarget && collisionTarget == target)) {
			// Only ship targets cause a turn-away; close to a sector the bomber keeps its heading.
			if(target.GetComponent<ShipInfo>()) {
				lastTurnAway = Time.time;
			}
		} 
		
		// If we are turning from our target then the desiredHeading is the opposite
		// vector of our target
		if(Time.time - lastTurnAway < turnAwayLength){
			// For turnAwayLength seconds after the last trigger, the bomber flies directly away
			// from the target, and this replaces both the waypoint and the lead aim.
			desiredHeading = transform.position - target.position;
			desiredHeading.Normalize();
		}
		
		float inputX = Vector3.Dot(right, desiredHeading);
		
		if (inputX > 0){
			targetControls.yawInput = 1;
		} else if (inputX < 0){
			targetControls.yawInput = -1;
		} else {
			targetControls.yawInput = 0;
		}
		
		// The roll should follow the yaw input
		if (inputX > 0){
			// The roll is the opposite of the yaw so the ship banks into the turn.
			targetControls.rollInput = -1;
		} else if (inputX < 0){
			targetControls.rollInput = 1;
		} else {
			targetControls.rollInput = 0;
		}
		
		float inputY = Vector3.Dot(up, desiredHeading);
		
		// This change makes it so the enemies will try to avoid obstacles and the target
		// by moving up or down first
		if(inputY>0 || collisionTarget) {
			targetControls.pitchInput = -1;
		} else if (inputY < 0){
			targetControls.pitchInput = 1;
		} else { 
			targetControls.pitchInput = 0;
		}
		
		// Weapon control

		float angle = Vector3.Angle(forward, desiredHeading);

		if(distance <= weaponRange &&
			angle <= shootingAngle && 
			frontalAim > 0 && 
			target.GetComponent<ShipInfo>()) {	
			targetControls.fire1 = true;
		} else {
			targetControls.fire1 = false;
		}
	}
}
