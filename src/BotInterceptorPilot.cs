/*
 * Server-side AI for a bot ship that chooses between enemy sectors and enemy ships as targets and
 * turns that choice into control inputs each physics step. Start caches the team and components,
 * and FixedUpdate re-picks the target when it is lost, owned by this team, gone from the sector,
 * hypering or cloaked. Every few seconds CheckLocalSpace may swap in a nearby fighter or corvette.
 * SetControls steers toward a waypoint or lead point, backs off obstacles, turns away from ships
 * that get too close, requests hyper when needed and fires when aligned. ChooseWeapon and the ammo
 * checks toggle which of the two weapons is armed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class BotInterceptorPilot : MonoBehaviour
{
	public PlayerControls targetControls;

	/// <summary>
	/// Gun engagement range; SetControls only fires within twice this, so 1000 units.
	/// </summary>
	private float weaponRange = 500;

	private Transform target;
	
	private int myTeam;

	/// <summary>
	/// Time of the last CheckLocalSpace pass; a new pass runs once more than localCheckInterval
	/// seconds have gone by.
	/// </summary>
	private float lastLocalCheck;

	private int localCheckInterval = 3;

	private float lastTargetCheck;

	private int targetCheckInterval = 3;
	
	private float collisionCheckDistance = 300;
	
	private float captureDistance = 2000;
	
	private int layerMask;

	/// <summary>
	/// Largest angle, in degrees, between the nose and the aim point at which fire1 is set.
	/// </summary>
	private int shootingAngle = 1;
	
	/// <summary>
	/// Ship targets closer than this restart the turn-away window.
	/// </summary>
	private int minAttackDistance = 200;

	/// <summary>
	/// While fewer than turnAwayLength seconds have passed since this time, SetControls steers
	/// directly away from the target.
	/// </summary>
	private float lastTurnAway;

	private int turnAwayLength = 4;

	public PilotControls pilotControls;

	public Waypoint waypoint;

	public float waypointAdjust = 500;

	public int maxTries = 10;

	public float waypointInterval = 1;

	public float lastWaypoint;

	public ProjectileLauncher projLauncher;

	public GuidedMissiles missiles;

	
	public virtual void Start () 
	{
		if (Network.isServer)
		{	
			myTeam = (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).team;
			pilotControls = transform.GetComponent(typeof(PilotControls)) as PilotControls;
			PickTarget();
			// Every layer except layer 8; used by the forward raycast and passed to waypoint
			// planning.
			layerMask = (1 << 8);
			layerMask = ~layerMask;
			// Backdating by turnAwayLength means the turn-away window has already expired on the
			// first step.
			lastTurnAway = Time.time - turnAwayLength;
			projLauncher = transform.GetComponentInChildren(typeof(ProjectileLauncher)) as ProjectileLauncher;
			missiles = transform.GetComponentInChildren(typeof(GuidedMissiles)) as GuidedMissiles;
		}
	}
	
	public virtual void FixedUpdate () 
	{
		if (Network.isServer && targetControls && !pilotControls.hypering)
		{
			// A lost target is only re-picked every targetCheckInterval seconds, so the scene
			// search doesn't run each step.
			if (!target && (Time.time - lastTargetCheck > targetCheckInterval))
			{
				PickTarget();
				lastTargetCheck = Time.time;
			}
			if (target)
			{
				// A sector target is dropped once this team owns it; a ship target is dropped when
				// it is in another sector, hypering or cloaked.
				if (target.GetComponent(typeof(SectorControl)) as SectorControl && (target.GetComponent(typeof(SectorControl)) as SectorControl).GetOwner() == myTeam)
					PickTarget();
				else
				{
					if (target.GetComponent(typeof(PilotControls)) as PilotControls &&
					    ((target.GetComponent(typeof(PilotControls)) as PilotControls).currentSector != pilotControls.currentSector || (target.GetComponent(typeof(PilotControls)) as PilotControls).hypering))
						PickTarget();
					else if (target.GetComponent(typeof(Cloaking)) as Cloaking && (target.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking())
						PickTarget();
				}
				
				// A new pick leaves target null when there is nothing left to go for.
				if (target)
					SetControls();
			}
			// Fighter and corvette targets are kept; any other target, or none, lets the local
			// scan switch to a nearby small ship.
			if (Time.time - lastLocalCheck > localCheckInterval)
			{
				ShipInfo info = target ? target.GetComponent(typeof(ShipInfo)) as ShipInfo : null;
				if (!info || (info.shipClass != ShipClass.FIGHTER && info.shipClass != ShipClass.CORVETTE))
					CheckLocalSpace();
				lastLocalCheck = Time.time;
			}
		}
	}
	
	public virtual void CheckLocalSpace() 
	{
		GameObject[] shipObjects = GameObject.FindGameObjectsWithTag("Ship");
		// Shuffled so that when several ships qualify, the first match varies between passes.
		DataUtils.RandomizeBuiltinArray(shipObjects);
		ShipInfo info = null;
		foreach (GameObject obj in shipObjects)
		{
			info = obj.GetComponent(typeof(ShipInfo)) as ShipInfo;
			PilotControls pcScript;
			// Ships without PilotControls or a current sector are skipped, as is the whole scan
			// while this bot has no sector.
			if (pilotControls && pilotControls.currentSector && obj &&
			    (pcScript = obj.GetComponent(typeof(PilotControls)) as PilotControls) && pcScript.currentSector)
			{
				bool inSector = pilotControls.currentSector == pcScript.currentSector;
				if (info.team != myTeam &&
				    (info.shipClass == ShipClass.FIGHTER || info.shipClass == ShipClass.CORVETTE) &&
				    inSector &&
				    (!(obj.GetComponent(typeof(Cloaking)) as Cloaking) || !(obj.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking()))
				{
					target = obj.transform;
					
					ChooseWeapon(info.shipClass);
					
					break;
				}
			}
		}
	}
	
	public virtual void ChooseWeapon(ShipClass targetClass) 
	{
		// Missiles against fighters, the projectile launcher against every other class. The
		// weapons are found by child name, not through the cached projLauncher and missiles
		// fields.
		switch (targetClass)
		{
			case ShipClass.FIGHTER:
				(transform.Find("Weapon 2").GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
				(transform.Find("Weapon 1").GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
				break;
			default:
				(transform.Find("Weapon 2").GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
				(transform.Find("Weapon 1").GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
				break;
		}
	}
	
	public virtual void PickTarget() 
	{
		// Enemy sectors take precedence over enemy ships. The cached waypoint was planned for the
		// old target, so it is cleared.
		if (!PickSector())
			PickEnemy();
		waypoint = null;
	}
	
	/// <summary>
	/// Search classes in priority order: fighters and corvettes, then frigates, capitals, and
	/// motherships, taking the nearest visible enemy in the first class found. The distance value
	/// -1 marks that none has been found yet, and target stays null when none is.
	/// </summary>
	public virtual void PickEnemy() 
	{
		GameObject[] shipObjects = GameObject.FindGameObjectsWithTag("Ship");
		target = null;
		float distance = -1;
		ShipInfo info = null;
		float testDistance = 0.0f;
		
		foreach(GameObject obj in shipObjects)
		{
			info = obj.GetComponent(typeof(ShipInfo)) as ShipInfo;
			testDistance = Vector3.Distance(transform.position, obj.transform.position);
			// Only a strictly nearer ship replaces the current pick, so of equal distances the
			// first in the array wins. Example: distances 800 then 500 end with the 500 ship.
			if (info.team != myTeam &&
			    (info.shipClass == ShipClass.FIGHTER || info.shipClass == ShipClass.CORVETTE) &&
			    (distance == -1 || !(testDistance >= distance)) &&
			    (!(obj.GetComponent(typeof(Cloaking)) as Cloaking) || !(obj.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking()))
			{
				target = obj.transform;
				distance = testDistance;
			}
		}
		
		// Each later class is searched only when no earlier class gave a match.
		if (distance == -1)
		{
			foreach (GameObject obj in shipObjects)
			{
				info = obj.GetComponent(typeof(ShipInfo)) as ShipInfo;
				testDistance = Vector3.Distance(transform.position, obj.transform.position);
				if (info.team != myTeam &&
				    info.shipClass == ShipClass.FRIGATE &&
				    (distance == -1 || !(testDistance >= distance)) &&
				    (!(obj.GetComponent(typeof(Cloaking)) as Cloaking) || !(obj.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking()))
				{
					target = obj.transform;
					distance = testDistance;
				}
			}
		}
		
		if (distance == -1)
		{
			foreach (GameObject obj in shipObjects)
			{
				info = obj.GetComponent(typeof(ShipInfo)) as ShipInfo;
				testDistance = Vector3.Distance(transform.position, obj.transform.position);
				if (info.team != myTeam &&
				    info.shipClass == ShipClass.CAPITAL &&
				    (distance == -1 || !(testDistance >= distance)) &&
				    (!(obj.GetComponent(typeof(Cloaking)) as Cloaking) || !(obj.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking()))
				{
					target = obj.transform;
					distance = testDistance;
				}
			}
		}
		
		if (distance == -1)
		{
			foreach (GameObject obj in shipObjects)
			{
				info = obj.GetComponent(typeof(ShipInfo)) as ShipInfo;
				testDistance = Vector3.Distance(transform.position, obj.transform.position);
				if (info.team != myTeam &&
				    info.shipClass == ShipClass.MOTHER &&
				    (distance == -1 || !(testDistance >= distance)) &&
				    (!(obj.GetComponent(typeof(Cloaking)) as Cloaking) || !(obj.GetComponent(typeof(Cloaking)) as Cloaking).GetCloaking()))
				{
					target = obj.transform;
					distance = testDistance;
				}
			}
		}	
		// A weapon is chosen only when a ship was found; with no target the armed flags stay as
		// they were.
		info = target ? target.GetComponent(typeof(ShipInfo)) as ShipInfo : null;
		if (info)
			ChooseWeapon(info.shipClass);
	}
	
	public virtual bool PickSector() 
	{
		bool isSectorTarget = false;
		// The sector the bot is in is preferred while this team doesn't own it; otherwise a random
		// sector anywhere that this team doesn't own is taken.
		if (pilotControls && pilotControls.currentSector && pilotControls.currentSector.GetOwner() != myTeam)
		{
			target = pilotControls.currentSector.transform;
			isSectorTarget = true;
		}
		else
		{
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			List<SectorControl> enemySectors = new List<SectorControl>();
			SectorControl sectorControl;
			foreach (GameObject sector in sectors)
			{
				sectorControl = sector.GetComponent(typeof(SectorControl)) as SectorControl;
				if (sectorControl.GetOwner() != myTeam )
					enemySectors.Add(sectorControl);
			}
			if (enemySectors.Count > 0)
			{
				// The integer Range excludes its upper bound, so index runs from 0 to Count-1.
				int index = UnityEngine.Random.Range (0, enemySectors.Count);
				target = enemySectors[index].transform;
				isSectorTarget = true;
			}
		}
		return isSectorTarget;
	}
	
	public virtual Transform CollisionCheck() 
	{
		Transform obstacle = null;
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		RaycastHit[] hits = null; 
		// The root of the last listed hit outside this ship's own hierarchy is returned, or null
		// when there is none.
		hits = Physics.RaycastAll(transform.position, fwd, collisionCheckDistance, layerMask);
		foreach(RaycastHit hit in hits)
			if (hit.transform.root != transform.root)
				obstacle = hit.transform.root;
		
		return obstacle;
	}
	
	public virtual void OnDrawGizmos() 
	{
		if (!target) return;
		if (waypoint != null) Gizmos.color = Color.red;
			else Gizmos.color = Color.white;
		Gizmos.DrawLine(transform.position, target.position);
		if (waypoint != null)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(transform.position, waypoint.location);
			Gizmos.color = Color.gray;
			Gizmos.DrawLine(waypoint.location, target.position);
		}
	}
	
	public virtual void SetControls() 
	{
		// Waypoints are recalculated at most once per waypointInterval seconds; between updates
		// the previous one is reused.
		if (Time.time - lastWaypoint > waypointInterval)
		{
			if (target && !pilotControls.hypering)
				waypoint = DataUtils.SetWaypoint(waypoint, transform.root, target, waypointAdjust, layerMask, maxTries);
			else
				waypoint = null;
			lastWaypoint = Time.time;
		}
		
		float distance = Vector3.Distance(transform.position, target.position);
		
		
		Vector3 right = transform.TransformDirection(Vector3.right);
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		Vector3 up = transform.TransformDirection(Vector3.up);
		
		Vector3 point = target.position - transform.position;
		
		if (waypoint != null)
			point = waypoint.location - transform.position;
		else if (target && target.GetComponent(typeof(ShipInfo)) as ShipInfo && projLauncher.armed)
		{
			float speed = projLauncher.projectileSpeed;
			point += point.magnitude*target.rigidbody.velocity/speed;
			point -= point.magnitude*transform.root.rigidbody.velocity/speed;
		}
		
		point.Normalize();
		
		Transform obstacle = CollisionCheck();
		
		// Alignment uses the aim point before any turn-away reversal below.
		float alignment = Vector3.Dot(fwd, point);
		
		// An obstacle ahead means reverse thrust; within captureDistance of a capturable sector
		// the ship holds still, otherwise full thrust.
		if (obstacle)
			targetControls.thrustInput = -1;
		else if (!(distance >= captureDistance) && target.GetComponent(typeof(SectorControl)) as SectorControl && (target.GetComponent(typeof(SectorControl)) as SectorControl).capturable)
			targetControls.thrustInput = 0;
		else
			targetControls.thrustInput = 1;
		
		if (!(distance >= minAttackDistance) && target.GetComponent(typeof(ShipInfo)) as ShipInfo)
			lastTurnAway = Time.time;
		if (!(Time.time - lastTurnAway >= turnAwayLength))
			point = transform.position - target.position;
		
		// Outside any sector the ship stops and hypers. Inside one, it also hypers when the target
		// lies beyond the sector's sphere collider radius.
		if (pilotControls.outsideSector)
		{
			targetControls.thrustInput = 0;
			targetControls.hyper = true;
		}
		else
			targetControls.hyper = false;
		
		if (pilotControls.currentSector)
		{
			float radius = pilotControls.currentSector.transform.GetComponentInChildren<SphereCollider>().radius;
			if (!(Vector3.Distance(pilotControls.currentSector.transform.position, target.position) <= radius))
				targetControls.hyper = true;
		}
		
		// The sign of the sideways component sets yaw toward the point and roll the opposite way;
		// a zero dot leaves both at 0.
		float dotLR = Vector3.Dot(right, point);
		if (!(dotLR <= 0))
			targetControls.yawInput = 1;
		else if (!(dotLR >= 0))
			targetControls.yawInput = -1;
		else 
			targetControls.yawInput = 0;
		
		if (!(dotLR <= 0))
			targetControls.rollInput = -1;
		else if (!(dotLR >= 0))
			targetControls.rollInput = 1;
		else 
			targetControls.rollInput = 0;
		
		float dotUD = Vector3.Dot(up, point);
		// An obstacle forces pitch -1 whatever the aim point's vertical side.
		if (dotUD > 0 || obstacle)
			targetControls.pitchInput = -1;
		else if (!(dotUD >= 0))
			targetControls.pitchInput = 1;
		else 
			targetControls.pitchInput = 0;
		
		float angle = Vector3.Angle(fwd, point);
		
		// Fire needs all four: within 1000 units, within shootingAngle degrees, the aim point
		// ahead and a ship target. Sectors are never fired on.
		if (!(distance > weaponRange*2) && !(angle > shootingAngle) && !(alignment <= 0) && target.GetComponent(typeof(ShipInfo)) as ShipInfo)
			targetControls.fire1 = true;
		else
			targetControls.fire1 = false;
		
		// Empty missiles switch to the gun, then an empty gun switches to missiles. If both are
		// empty, the second check runs last, so missiles end up armed.
		if (missiles.armed && missiles.GetMissiles() <= 0)
		{
			projLauncher.armed = true;
			missiles.armed = false;
		}
		if (projLauncher.armed && projLauncher.GetProjectiles() <= 0)
		{
			projLauncher.armed = false;
			missiles.armed = true;
		}
	}	
}
