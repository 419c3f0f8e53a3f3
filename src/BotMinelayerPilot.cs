/*
 * Server-side autopilot for a minelayer ship that picks a goal, flies toward it and writes the
 * shared PlayerControls inputs each physics step. FixedUpdate drives it. It re-picks through
 * PickTarget, which tries a sector not owned by this team first and otherwise the nearest enemy
 * ship by class. It also scans the sector with CheckLocalSpace and then calls SetControls, which
 * steers by the signs of dot products and uses CollisionCheck and DataUtils waypoints. Start must
 * run on the server first, since it fills myTeam, pilotControls and layerMask, and ChooseWeapon
 * arms one of two Minelayer children for each new ship target.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BotMinelayerPilot : MonoBehaviour
{
	/// <summary>
	/// Input block this pilot writes; FixedUpdate does nothing while it is unassigned.
	/// </summary>
	public PlayerControls targetControls;
	
	private float weaponRange = 600;
    public Transform target;
    /// <summary>
    /// Read from the root ShipInfo in Start; every friend-or-foe test compares against it.
    /// </summary>
    private int myTeam;

    private float lastLocalCheck;
    /// <summary>
    /// Seconds between CheckLocalSpace scans, measured against lastLocalCheck; with lastLocalCheck
    /// starting at 0, the first scan waits until Time.time passes 3.
    /// </summary>
    private int localCheckInterval = 3;    
    private float lastTargetCheck;
    /// <summary>
    /// Seconds between PickTarget retries while there is no target.
    /// </summary>
    private int targetCheckInterval = 3;
    
    private float collisionCheckDistance = 250;
    /// <summary>
    /// Within this distance of a capturable sector target, SetControls sets thrust to 0.
    /// </summary>
    private float captureDistance = 2000;
    /// <summary>
    /// Built in Start as every layer except layer 8 and used for both the forward ray and waypoint
    /// placement.
    /// </summary>
    private int layerMask;
    
    private int minAttackDistance = 200;
    
    private float lastTurnAway;
    /// <summary>
    /// Seconds the heading stays reversed after lastTurnAway is stamped.
    /// </summary>
    private int turnAwayLength = 2;
    
    public PilotControls pilotControls;
    /// <summary>
    /// PickTarget clears this, so a new target gets a fresh route.
    /// </summary>
    public Waypoint waypoint;
    public float waypointAdjust = 500;
    public int maxTries = 10;
    public float waypointInterval = 1;
    public float lastWaypoint;
    
    public virtual void Start()
    {
    	// Fields are filled only on the server; on clients FixedUpdate also returns early.
    	if (Network.isServer)
    	{
    		myTeam = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).team;
        	pilotControls = (PilotControls)transform.GetComponent(typeof(PilotControls));
        	PickTarget();
        	
        	layerMask = 1 << 8;
    		layerMask = ~layerMask;
        }
    }
    
    /// <summary>
    /// Sends a ship target to the player in slot 0 of this ship's player table through the scene's
    /// TargetInfo object. It sends only when the target is in the same sector, that sector is not a
    /// dust cloud, and this team is not jammed there: team 1 is blocked by a non-empty
    /// sensorJamTeam1, team 2 by sensorJamTeam2.
    /// </summary>
    public virtual void SetTargetInfo()
    {
    	if (target && (ShipInfo)target.GetComponent(typeof(ShipInfo))
        	&& ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsKey(0)
        	&& ((PilotControls)target.GetComponent(typeof(PilotControls))).currentSector == pilotControls.currentSector
        	&& pilotControls.currentSector.type != SectorType.DUST_CLOUD)
        {
        	if (pilotControls.currentSector.sensorJamTeam1.Count <= 0 || myTeam != 1)
	    		if (pilotControls.currentSector.sensorJamTeam2.Count <= 0 || myTeam != 2)
	        	{
	        		int networkID = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[0];

	        		((TargetInfo)GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo))).SendOtherTargetInfo(target.networkView.viewID, networkID, (ShipInfo)transform.root.GetComponent(typeof(ShipInfo)));
	           	}
        }
    }
    
    public virtual void FixedUpdate()
    {
    	// Nothing is re-picked or steered while pilotControls.hypering is set.
    	if (Network.isServer && targetControls && !pilotControls.hypering)
    	{
    		// Captured before any re-pick, so a change made anywhere in this step, including by
    		// CheckLocalSpace, is noticed at the end and reported.
    		Transform oldTarget = target;
    		
    		if (!target)
    			if (Time.time - lastTargetCheck > targetCheckInterval)
    			{
    				PickTarget();
    				
    				lastTargetCheck = Time.time;
    			}
    		
	    	if (target)
	    	{
	    		// A held target is replaced when it is a sector already owned by myTeam, a ship
	    		// that left this sector or is hyperspacing, or anything cloaked.
	    		if ((SectorControl)target.GetComponent(typeof(SectorControl)) 
					&& ((SectorControl)target.GetComponent(typeof(SectorControl))).GetOwner() == myTeam)
					PickTarget();
	    		else if ((PilotControls)target.GetComponent(typeof(PilotControls))
	    			&& (((PilotControls)target.GetComponent(typeof(PilotControls))).currentSector
	    				!= pilotControls.currentSector || ((PilotControls)target.GetComponent(typeof(PilotControls))).hypering))
	    			PickTarget();
	    		else if ((Cloaking)target.GetComponent(typeof(Cloaking)) 
	    			&& ((Cloaking)target.GetComponent(typeof(Cloaking))).GetCloaking())
	    			PickTarget();
	    			
	         	// SetControls reads target.position, and a new pick leaves target null when
	         	// there is nothing left to go for.
	         	if (target)
	         		SetControls();
	        }
    		
    		if (Time.time - lastLocalCheck > localCheckInterval)
    		{
	        	// This runs even when no target is set; a missing target counts as no ship.
	        	ShipInfo targetInfo = target ? (ShipInfo)target.GetComponent(typeof(ShipInfo)) : null;
	        	// Skipping the scan while chasing a frigate or capital ship keeps that target; any
	        	// other target may be swapped for one CheckLocalSpace prefers.
	        	if (!targetInfo || (targetInfo.shipClass != ShipClass.FRIGATE && targetInfo.shipClass != ShipClass.CAPITAL))
		    		CheckLocalSpace();
		        lastLocalCheck = Time.time;
	        }

	        // Only a change to a non-null target is reported, and not while that new ship is
	        // hyperspacing.
	        if (oldTarget != target && target)
	        	if (!(PilotControls)target.GetComponent(typeof(PilotControls)) 
		        	|| !((PilotControls)target.GetComponent(typeof(PilotControls))).hypering)
		        	SetTargetInfo();
    	}
    }
    
    /// <summary>
    /// Leaves exactly one of the children "Weapon 1" and "Weapon 2" armed: fighters and corvettes
    /// get Weapon 2, every other class Weapon 1.
    /// </summary>
    public virtual void ChooseWeapon(ShipClass targetClass)
    {
    	switch(targetClass)
    	{
    		case ShipClass.FIGHTER:
			case ShipClass.CORVETTE:
        		((Minelayer)transform.Find("Weapon 2").GetComponent(typeof(Minelayer))).armed = true;
        		((Minelayer)transform.Find("Weapon 1").GetComponent(typeof(Minelayer))).armed = false;
    			break;
    		default:
        		((Minelayer)transform.Find("Weapon 2").GetComponent(typeof(Minelayer))).armed = false;
        		((Minelayer)transform.Find("Weapon 1").GetComponent(typeof(Minelayer))).armed = true;
    			break;
    	}
    }
    
    /// <summary>
    /// Prefers a visible enemy frigate or capital ship in the same sector. If none is found and the
    /// current target is not a ship, such as a sector or none, any visible enemy ship in the sector is
    /// taken instead.
    /// </summary>
    public virtual void CheckLocalSpace()
    {
    	GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
    	// Shuffled so that the first match in each loop below is a random qualifying ship, not the
    	// nearest.
    	DataUtils.RandomizeBuiltinArray(ships);
    	bool found = false;
    	
    	ShipInfo shipInfo;
    	bool inSector;
    	
    	foreach (GameObject ship in ships)
    	{
    		shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
    		inSector = pilotControls.currentSector == ((PilotControls)ship.GetComponent(typeof(PilotControls))).currentSector;
    		
        	if (shipInfo.team != myTeam)
        		if (shipInfo.shipClass == ShipClass.FRIGATE || shipInfo.shipClass == ShipClass.CAPITAL)
        			if (inSector)
        				if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
    						|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
    					{
    						target = ship.transform;
    						found = true;
    						
    						ChooseWeapon(shipInfo.shipClass);
    						
    						break;
    					}
    	}
    	
    	// The fallback runs only when no ship is being chased; an existing ship target is kept
    	// even if it is small.
    	if (!found)
    		if (!target || !(ShipInfo)target.GetComponent(typeof(ShipInfo)))
		    	foreach (GameObject ship in ships)
        		{
        			shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
		    		inSector = pilotControls.currentSector == ((PilotControls)ship.GetComponent(typeof(PilotControls))).currentSector;
		    		
		        	if (shipInfo.team != myTeam)
		        		if (inSector)
		        			if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
								|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
							{
								target = ship.transform;
								
								ChooseWeapon(shipInfo.shipClass);
									
								break;
							}
				}
    }
    
    /// <summary>
    /// Clearing the waypoint makes SetControls steer straight at the new target until its next
    /// waypoint refresh.
    /// </summary>
    public virtual void PickTarget()
    {
        if (!PickSector())
        	PickEnemy();
        
        waypoint = null;
    }
    
    /// <summary>
    /// Picks the nearest visible enemy, searching by class in this order: frigate or capital, then
    /// corvette, fighter, and mother. Each later pass runs only when the earlier ones found
    /// nothing, so distance stays at -1; when none finds anything, target stays null.
    /// </summary>
    public virtual void PickEnemy()
    {
        GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
        // Cleared first, so the old target is gone even when no enemy qualifies.
        target = null;
        // -1 means nothing found yet: the first qualifying ship is always taken, later ones only
        // if strictly closer.
        float distance = -1;
        
        ShipInfo shipInfo = null;
    	float dist;
        
        foreach (GameObject ship in ships)
        {
        	shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
        	dist = Vector3.Distance(transform.position, ship.transform.position);
        	
			if (shipInfo.team != myTeam)
				if (shipInfo.shipClass == ShipClass.FRIGATE || shipInfo.shipClass == ShipClass.CAPITAL)
					if (distance == -1 || dist < distance)
						if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
							|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
						{
							target = ship.transform;
							distance = dist;
						}
		}
		
		if (distance == -1)
		{
			foreach (GameObject ship in ships)
	        {
	        	shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
	        	dist = Vector3.Distance(transform.position, ship.transform.position);
	        	
				if (shipInfo.team != myTeam && shipInfo.shipClass == ShipClass.CORVETTE)
					if (distance == -1 || dist < distance)
						if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
							|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
						{
							target = ship.transform;
							distance = dist;
						}
			}
		}
		
		if (distance == -1)
		{
			foreach (GameObject ship in ships)
	        {
	        	shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
	        	dist = Vector3.Distance(transform.position, ship.transform.position);
	        	
				if (shipInfo.team != myTeam && shipInfo.shipClass == ShipClass.FIGHTER)
					if (distance == -1 || dist < distance)
						if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
							|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
						{
							target = ship.transform;
							distance = dist;
						}
			}
		}
		
		if (distance == -1)
		{
			foreach (GameObject ship in ships)
	        {
	        	shipInfo = (ShipInfo)ship.GetComponent(typeof(ShipInfo));
	        	dist = Vector3.Distance(transform.position, ship.transform.position);
	        	
				if (shipInfo.team != myTeam && shipInfo.shipClass == ShipClass.MOTHER)
					if (distance == -1 || dist < distance)
						if (!(Cloaking)ship.GetComponent(typeof(Cloaking)) 
							|| !((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
						{
							target = ship.transform;
							distance = dist;
						}
			}
		}
		
		// With no ship found, both Minelayer flags keep their last values.
		shipInfo = target ? (ShipInfo)target.GetComponent(typeof(ShipInfo)) : null;
		if (shipInfo)
			ChooseWeapon(shipInfo.shipClass);
    }

    /// <summary>
    /// Returns true after pointing target at a sector. The current sector wins when its owner
    /// differs from myTeam; otherwise a random Sector-tagged object with a different owner is used.
    /// With none it returns false and leaves target unchanged.
    /// </summary>
    public virtual bool PickSector()
    {
    	bool found = false;
    	
    	if (pilotControls && pilotControls.currentSector && pilotControls.currentSector.GetOwner() != myTeam)
		{
			target = pilotControls.currentSector.transform;
			found = true;
		}
		else
		{
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			ArrayList targetSectors = new ArrayList();
		
			SectorControl sectorControl;
			foreach (GameObject sector in sectors)
			{
				sectorControl = (SectorControl)sector.GetComponent(typeof(SectorControl));
			
				if (sectorControl.GetOwner() != myTeam)
					targetSectors.Add(sectorControl);
			}
		
			int i;
			if (targetSectors.Count > 0)
			{
				// Integer Random.Range excludes the upper bound: with 3 candidates it yields 0, 1
				// or 2.
				i = Random.Range(0, targetSectors.Count);
				target = ((SectorControl)targetSectors[i]).transform;
				found = true;
			}
		}
		
		return found;
    }
    
    /// <summary>
    /// Casts a ray straight ahead for collisionCheckDistance and returns the root of a hit not
    /// belonging to this ship, or null. With several hits, the one last in the RaycastAll array
    /// wins, and that array is not sorted by distance.
    /// </summary>
    public virtual Transform CollisionCheck()
    {
    	Transform collisionObject = null;
    	Vector3 fwd = transform.TransformDirection(Vector3.forward);
    
    	RaycastHit[] hits = null;
    	hits = Physics.RaycastAll(transform.position, fwd, collisionCheckDistance, layerMask);
    
    	foreach (RaycastHit hit in hits)
    		if (hit.transform.root != transform.root)
	    		collisionObject = hit.transform.root;
    	    	
    	return collisionObject;
    }
    
    /// <summary>
    /// Callers must ensure target is non-null, since target.position is read unconditionally below.
    /// </summary>
    public virtual void SetControls()
    {
    	if (Time.time - lastWaypoint > waypointInterval)
    	{
	    	if (target && !pilotControls.hypering)
				waypoint = DataUtils.SetWaypoint(waypoint, transform.root, target, waypointAdjust, layerMask, maxTries);
			else
				waypoint = null;
				
			lastWaypoint = Time.time;
		}
	
    	float distance = Vector3.Distance(transform.position, target.position);
    	Vector3 rgt = transform.TransformDirection(Vector3.right);
        Vector3 fwd = transform.TransformDirection(Vector3.forward);
        Vector3 up = transform.TransformDirection(Vector3.up);
        
        Vector3 heading = target.position - transform.position;
        // A waypoint replaces the direct line only for steering and dotFwd; distance still uses
        // the target itself.
        if (waypoint != null)
        	heading = waypoint.location - transform.position;
        
        heading.Normalize();
        Transform collisionObject = CollisionCheck();
        
        float dotFwd = Vector3.Dot(fwd, heading);
        
        // Any obstacle ahead means full reverse; within captureDistance of a capturable sector,
        // stop; otherwise full ahead.
        if (collisionObject)
        	targetControls.thrustInput = -1;
        else if (distance < captureDistance && (SectorControl)target.GetComponent(typeof(SectorControl)) 
        	&& ((SectorControl)target.GetComponent(typeof(SectorControl))).capturable)
        	targetControls.thrustInput = 0;
        else
        	targetControls.thrustInput = 1;
        
        // Outside the sector bounds the ship stops and asks for hyper, overriding the thrust just
        // chosen.
        if (pilotControls.outsideSector)
        {
    		targetControls.thrustInput = 0;
        	targetControls.hyper = true;
        }
        else
        	targetControls.hyper = false;
    	
    	// A target farther from the sector centre than its first child SphereCollider's radius
    	// also requests hyper: radius 5000 and target 6000 away sets hyper.
    	float sectorRadius = 0;
    	if (pilotControls.currentSector)
    	{
    		sectorRadius = ((SphereCollider)pilotControls.currentSector.transform.GetComponentInChildren(typeof(SphereCollider))).radius;
	    	if (Vector3.Distance(pilotControls.currentSector.transform.position, target.position) > sectorRadius)
	    		targetControls.hyper = true;
    	}
    	
    	// Coming within minAttackDistance of a ship target, or finding it in the collision ray,
    	// starts a turnAwayLength-second turn-away.
    	if (distance < minAttackDistance || (collisionObject && collisionObject == target))
		    if ((ShipInfo)target.GetComponent(typeof(ShipInfo)))
		    	lastTurnAway = Time.time;
		
		// Fires only at a ship target within minAttackDistance that is not in front (dotFwd <= 0):
		// at 150 units, dead astern, dotFwd is negative and fire1 is set.
		if (!(distance > minAttackDistance) && (ShipInfo)target.GetComponent(typeof(ShipInfo)) && !(dotFwd > 0))
       		targetControls.fire1 = true;
        else
        	targetControls.fire1 = false;

    	// The heading is flipped to point from the target to this ship, so the steering below
    	// turns away.
    	if (Time.time - lastTurnAway < turnAwayLength)      		
       		heading = transform.position - target.position;
        
	    // Only signs count: a heading to the right gives yaw 1 and roll -1, exactly zero gives 0.
	    float dotRight = Vector3.Dot(rgt, heading);
        if (dotRight > 0)
	        targetControls.yawInput = (1);
	    else if (dotRight < 0)
	        targetControls.yawInput = (-1);
	    else
	        targetControls.yawInput = (0);
	        
	    if (dotRight > 0)
	        targetControls.rollInput = (-1);
	    else if (dotRight < 0)
	        targetControls.rollInput = (1);
	    else
	        targetControls.rollInput = (0);
	        
        // Pitch is sign-only and inverted: a heading above the nose gives pitchInput -1.
        float dotUp = Vector3.Dot(up, heading);
        if (dotUp > 0)
	        targetControls.pitchInput = (-1);
	    else if (dotUp < 0)
	        targetControls.pitchInput = (1);
	    else
	        targetControls.pitchInput = (0);
    }
}
