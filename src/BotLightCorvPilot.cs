/*
 * Server-side autopilot that chooses targets for a bot ship and turns them, each physics step,
 * into thrust, turn, hyper and fire inputs on a PlayerControls. Targeting prefers a sector not
 * owned by its team, then the nearest uncloaked enemy ship by class. A fresh pick is made when the
 * target is a sector its team owns, or a ship that leaves the sector, hypers or cloaks. Start must
 * run on the server first, since it sets the team, pilotControls and the raycast mask that every
 * later step reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class BotLightCorvPilot : MonoBehaviour
{
	public PlayerControls targetControls;
	/// <summary>
	/// Firing is allowed up to twice this distance, 1200 units.
	/// </summary>
	private float weaponRange = 600;

	public Transform target;
	private int myTeam;

	private float lastLocalCheck = 0;
	/// <summary>
	/// Seconds between local scans, compared against Time.time.
	/// </summary>
	private int localCheckInterval = 3;

	private float lastTargetCheck = 0;
	/// <summary>
	/// Seconds to wait between re-pick attempts while target is null.
	/// </summary>
	private int targetCheckInterval = 3;

	private float collisionCheckDistance = 400;
	/// <summary>
	/// Within this distance of a capturable sector the bot stops thrusting.
	/// </summary>
	private float captureDistance = 2000;

	private int layerMask;
	/// <summary>
	/// Maximum angle in degrees between the nose and the aim direction for firing.
	/// </summary>
	private int shootingAngle = 7;

	public PilotControls pilotControls;
	
	public Waypoint waypoint;
	/// <summary>
	/// These four are passed to DataUtils.SetWaypoint or time its calls; lastWaypoint holds the
	/// Time.time of the last call.
	/// </summary>
	public float waypointAdjust = 500;
	public int maxTries = 10;
	public float waypointInterval = 1;
	public float lastWaypoint = 0;
	
	public void Start()
	{
		if (Network.isServer == true)
		{
			myTeam = transform.root.GetComponent<ShipInfo>().team;
			pilotControls = transform.GetComponent (typeof(PilotControls)) as PilotControls;
			PickTarget();
	
			// Every layer except layer 8, for the forward raycast and waypoint placement.
			layerMask = 1 << 8;
			layerMask = ~layerMask;
		}
	}

	public void SetTargetInfo ()
	{
		// Target info goes out only for a ship target in the same sector, when the bot's ship has
		// a player under key 0, the sector is not a dust cloud and its team is not sensor jammed
		// there.
		if (target && target.GetComponent(typeof(ShipInfo)) as ShipInfo && ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsKey (0) && ((PilotControls)target.GetComponent(typeof(PilotControls))).currentSector == pilotControls.currentSector && pilotControls.currentSector.type != SectorType.DUST_CLOUD && !(pilotControls.currentSector.sensorJamTeam1.Count > 0 && myTeam == 1)  && !(pilotControls.currentSector.sensorJamTeam2.Count > 0 && myTeam == 2))
		{
			int playerId = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[0];
			((TargetInfo)GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo))).SendOtherTargetInfo(target.GetComponent<NetworkView>().viewID, playerId, (ShipInfo)transform.root.GetComponent(typeof(ShipInfo)));
		}
	}

	public void FixedUpdate ()
	{
		// The whole loop is skipped while hypering, so targets and inputs stay frozen during the
		// jump.
		if (Network.isServer == true && targetControls && !pilotControls.hypering)
		{
			// Kept so the end of the step can tell whether the target changed.
			Transform prevTarget = target;
			if (!target)
			{
				// With no target, a new pick is tried at most once every 3 seconds.
				if ((Time.time - lastTargetCheck) > targetCheckInterval)
				{
					PickTarget();
					lastTargetCheck = Time.time;
				}
			}

			if (target)
			{
				// A sector already owned by this team is done, so a new target is chosen.
				if ((target.GetComponent(typeof(SectorControl)) as SectorControl) && ((SectorControl)target.GetComponent(typeof(SectorControl))).GetOwner() == myTeam)
		     	 	PickTarget();
				else 
				{
					if ((target.GetComponent(typeof(PilotControls)) as PilotControls) && (((PilotControls)target.GetComponent(typeof(PilotControls))).currentSector != pilotControls.currentSector || ((PilotControls)target.GetComponent(typeof(PilotControls))).hypering))
					{
						PickTarget();
					}
					else if ((target.GetComponent(typeof(Cloaking)) as Cloaking) && ((Cloaking)target.GetComponent(typeof(Cloaking))).GetCloaking())
					{
						PickTarget();
					}
				}
				// A new pick leaves target null when there is nothing left to go for.
				if (target)
					SetControls();
			}

			// Every 3 seconds, unless already chasing a fighter or corvette, nearby space is
			// scanned for a better ship to attack.
			if ((Time.time - lastLocalCheck) > localCheckInterval)
			{
				// This runs even when no target was found; a missing target counts as no ship.
				ShipInfo targetInfo = target ? target.GetComponent(typeof(ShipInfo)) as ShipInfo : null;
				if (!targetInfo || (targetInfo.shipClass != ShipClass.FIGHTER && targetInfo.shipClass != ShipClass.CORVETTE))
					CheckLocalSpace();
				lastLocalCheck = Time.time;
			}

			// Target info is sent once per change, and not for a ship that is hypering.
			if (prevTarget != target && target)
				if (!(target.GetComponent(typeof(PilotControls)) as PilotControls) || !((PilotControls)target.GetComponent(typeof(PilotControls))).hypering)
					SetTargetInfo();
		}
	}

	public void CheckLocalSpace ()
	{
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		// The list is shuffled so the pick is random among eligible ships, not the first in scene
		// order.
		DataUtils.RandomizeBuiltinArray(ships);
		bool foundTarget = false;
		ShipInfo shipInfo = null;
		bool sameSector;
		
		// The first pass takes the first enemy fighter or corvette in the same sector that is not
		// cloaked.
		foreach (GameObject ship in ships) {
			shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
			sameSector = (pilotControls.currentSector == ((PilotControls)ship.GetComponent(typeof(PilotControls))).currentSector);
			
			if (shipInfo.team == myTeam) 
			    continue;
			
			if (shipInfo.shipClass != ShipClass.FIGHTER && shipInfo.shipClass != ShipClass.CORVETTE)
				continue;
			
			if(!sameSector)
				continue;
			
			if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
				if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
					continue;
			
			target = ship.transform;
			foundTarget = true;
			ChooseWeapon (shipInfo.shipClass);
			break;
		}
		
		// The fallback to any visible enemy class runs only when the current target is not a ship,
		// such as a sector or none, so it never replaces a ship target with a larger ship.
		if (!foundTarget && (!target || ! (target.GetComponent(typeof(ShipInfo)) as ShipInfo))) 
		{
			// Same filters as the first pass but any ship class.
			foreach (GameObject ship in ships) {
				shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
				sameSector = (pilotControls.currentSector == ((PilotControls)ship.GetComponent(typeof(PilotControls))).currentSector);
			
				if (shipInfo.team == myTeam) 
				    continue;
				
				if(!sameSector)
					continue;
				
				if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
					if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
						continue;
				
				target = ship.transform;
				ChooseWeapon (shipInfo.shipClass);
				break;
			}		
		}
	}


	/// <summary>
	/// Sectors take priority; PickEnemy runs only when every sector is owned by this team. The
	/// waypoint is cleared so the path is rebuilt toward the new target.
	/// </summary>
	public void PickTarget ()
	{
		if (!PickSector())
	    	PickEnemy();
    
		waypoint = null;
	}
	
	/// <summary>
	/// Exactly one weapon is armed: guided missiles for fighters and corvettes, the projectile
	/// launcher for all larger classes.
	/// </summary>
	public void ChooseWeapon(ShipClass targetClass)
	{
		switch (targetClass) {
		case ShipClass.FIGHTER:
		case ShipClass.CORVETTE:
			((GuidedMissiles)transform.GetComponent(typeof(GuidedMissiles))).armed = true;
			((ProjectileLauncher)transform.GetComponent(typeof(ProjectileLauncher))).armed = false;
			break;
		default:
			((GuidedMissiles)transform.GetComponent(typeof(GuidedMissiles))).armed = false;
			((ProjectileLauncher)transform.GetComponent(typeof(ProjectileLauncher))).armed = true;
			break;
		}
	}

	/// <summary>
	/// Classes are tried in the order fighter or corvette, frigate, capital, mother, and the
	/// nearest uncloaked ship of the first class found wins. minDist of -1 means nothing has been
	/// found yet, and target stays null when nothing is.
	/// </summary>
	public void PickEnemy ()
	{
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		target = null;
		float minDist = -1;
		ShipInfo shipInfo = null;
		float dist;
		
		foreach (GameObject ship in ships) {
			shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
			dist = Vector3.Distance(transform.position, ship.transform.position);
			
			if (shipInfo.team == myTeam) 
				continue;
			
			if (shipInfo.shipClass != ShipClass.FIGHTER && shipInfo.shipClass != ShipClass.CORVETTE) 
				continue;
			
			// Strict less-than keeps the earlier ship when two are equally far.
			if (minDist != -1 && dist >= minDist) 
				continue;
			
			if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
				if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
				    continue;
			
			target = ship.transform;
			minDist = dist;
		}
		
		// Example: no enemy fighters or corvettes but frigates at 900 and 1500 gives the frigate
		// at 900 and minDist 900, so the capital and mother passes are skipped.
		if (minDist == -1) 
		{
			foreach (GameObject ship in ships) {
				shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
				dist = Vector3.Distance(transform.position, ship.transform.position);
				
				if (shipInfo.team == myTeam) 
					continue;
				
				if (shipInfo.shipClass != ShipClass.FRIGATE) 
					continue;
				
				if (minDist != -1 && dist >= minDist) 
					continue;
				
				if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
					if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
					    continue;
				
				target = ship.transform;
				minDist = dist;
			}
		}
		
		if (minDist == -1)
		{
			foreach (GameObject ship in ships) {
				shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
				dist = Vector3.Distance(transform.position, ship.transform.position);
				
				if (shipInfo.team == myTeam) 
					continue;
				
				if (shipInfo.shipClass != ShipClass.CAPITAL) 
					continue;
				
				if (minDist != -1 && dist >= minDist) 
					continue;
				
				if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
					if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
					    continue;
				
				target = ship.transform;
				minDist = dist;
			}
		}
		if (minDist == -1)
		{
			foreach (GameObject ship in ships) {
				shipInfo = ship.GetComponent(typeof(ShipInfo)) as ShipInfo;
				dist = Vector3.Distance(transform.position, ship.transform.position);
				
				if (shipInfo.team == myTeam) 
					continue;
				
				if (shipInfo.shipClass != ShipClass.MOTHER) 
					continue;
				
				if (minDist != -1 && dist >= minDist) 
					continue;
				
				if (ship.GetComponent(typeof(Cloaking)) as Cloaking)
					if (((Cloaking)ship.GetComponent(typeof(Cloaking))).GetCloaking())
					    continue;
				
				target = ship.transform;
				minDist = dist;
			}
		}
		// ChooseWeapon runs only when a ship was found.
		shipInfo = target ? target.GetComponent(typeof(ShipInfo)) as ShipInfo : null;
		if (shipInfo)
			ChooseWeapon (shipInfo.shipClass);
	}
	
	/// <summary>
	/// Returns false and leaves target untouched when every sector is owned by this team.
	/// </summary>
	public bool PickSector()
	{
		bool result = false;
		// The current sector is preferred when not owned by this team, avoiding a hyper jump.
		if (pilotControls && pilotControls.currentSector && pilotControls.currentSector.GetOwner() != myTeam)
		{
			target = pilotControls.currentSector.transform;
			result = true;
		}
		else 
		{
			GameObject[] sectors = GameObject.FindGameObjectsWithTag("Sector");
			List<SectorControl> enemySectors = new List<SectorControl>();
			
			SectorControl sectorControl;
			foreach (GameObject sector in sectors) {
				sectorControl = (SectorControl)sector.GetComponent(typeof(SectorControl));
				
				if (sectorControl.GetOwner() != myTeam)
					enemySectors.Add(sectorControl);
			}
			
			if (enemySectors.Count > 0)
			{
				// The int overload excludes the upper bound, giving an index from 0 to Count - 1.
				int choice = UnityEngine.Random.Range(0, enemySectors.Count);
				target = enemySectors[choice].transform;
				result = true;
			}
		}
		return result;
	}

	public Transform CollisionCheck ()
	{
		Transform result = null;
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		RaycastHit hit;
		
		// Returns the root of whatever lies within 400 units straight ahead, so the whole object
		// counts as the obstacle.
		if (Physics.Raycast(transform.position, forward, out hit, collisionCheckDistance, layerMask))
	    	result = hit.transform.root;

		return result;
	}

	public void SetControls ()
	{
		// The waypoint is refreshed at most once per waypointInterval seconds; between refreshes
		// the old one is kept.
		if ((Time.time - lastWaypoint) > waypointInterval)
		{
			if (target && !pilotControls.hypering)
				waypoint = DataUtils.SetWaypoint(waypoint, transform.root, target, waypointAdjust, layerMask, maxTries);
			else
				waypoint = null;
			
			lastWaypoint = Time.time;
		}
		float distance;
		// Distance is to the target itself, not the waypoint, for both the capture stop and the
		// fire range.
		distance = Vector3.Distance(transform.position, target.position);
		Vector3 rightLocal = transform.TransformDirection(Vector3.right);
		Vector3 forwardLocal = transform.TransformDirection(Vector3.forward);
		Vector3 upLocal = transform.TransformDirection(Vector3.up);
		Vector3 targetLocal  = target.position - transform.position;
		// Steering aims at the waypoint when there is one, so the bot can route around obstacles.
		if (waypoint != null)
			targetLocal = waypoint.location - transform.position;
		targetLocal.Normalize();
		
		Transform objToAvoid = CollisionCheck();

		// Positive when the aim point is in front of the nose.
		float forwardDot = Vector3.Dot(forwardLocal, targetLocal);
		// Thrust priority: an obstacle ahead means reverse, near a capturable sector means hold,
		// otherwise full ahead.
		if (objToAvoid)
			targetControls.thrustInput = -1;
		else if (distance < captureDistance && (target.GetComponent(typeof(SectorControl)) as SectorControl) && ((SectorControl)target.GetComponent(typeof(SectorControl))).capturable)
			targetControls.thrustInput = 0;
		else
			targetControls.thrustInput = 1;

		// Outside the sector the bot stops and asks to hyper, overriding the thrust chosen above.
		if (pilotControls.outsideSector)
		{
			targetControls.thrustInput = 0;
			targetControls.hyper = true;
		}
		else
			targetControls.hyper = false;

		// A target beyond the radius of the current sector's sphere also triggers hyper, even
		// after hyper was set false above.
		if (pilotControls.currentSector)
		{
			float currentSectorRange = pilotControls.currentSector.transform.GetComponentInChildren<SphereCollider>().radius;
			if (Vector3.Distance (pilotControls.currentSector.transform.position, target.position) > currentSectorRange)
				targetControls.hyper = true;
		}

		//set yaw (turn left or right)
		float dotYaw = Vector3.Dot(rightLocal,targetLocal);
		// Inputs are full deflection by sign only. Example: aim point to the right gives dotYaw >
		// 0, so yaw 1 and roll -1, banking into the turn.
		if(dotYaw>0)	
			targetControls.yawInput = 1;
		else if (dotYaw<0)
			targetControls.yawInput = -1;
		else
			targetControls.yawInput = 0;
		
		//set roll
		if(dotYaw>0)	
			targetControls.rollInput = -1;
		else if (dotYaw<0)
			targetControls.rollInput = 1;
		else
			targetControls.rollInput = 0;
		
		//set pitch (turn up or down)
		float dotPitch = Vector3.Dot(upLocal,targetLocal);
		// Pitch is inverted: an aim point above gives -1.
		if(dotPitch>0)	
			targetControls.pitchInput = -1;
		else if (dotPitch<0)
			targetControls.pitchInput = 1;
		else
			targetControls.pitchInput = 0;
		
		// Fire only at ships, never sectors: within 1200 units, at most 7 degrees off the nose and
		// in front.
		float angle = Vector3.Angle(forwardLocal, targetLocal);
		// check and update our controls
		if (distance <= weaponRange*2 && angle <= shootingAngle && forwardDot > 0 && target.GetComponent(typeof(ShipInfo)) as ShipInfo)
			targetControls.fire1 = true;
		else
			targetControls.fire1 = false;
	}
	
	public void Main()
	{
	}
}
