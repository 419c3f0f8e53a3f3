/*
 * Runs a server-side autopilot for an AI warship. Each physics step it picks a target and writes
 * thrust, hyper, yaw, roll, pitch and fire inputs into a PlayerControls object. A target is either
 * a sector the bot's team does not own or an enemy ship. Start reads the team and sets a
 * per-ship-type weapon range and collision distance. FixedUpdate drops a target when it stops
 * being valid and rescans for nearby warships on a timer. SetControls then steers toward either a
 * DataUtils waypoint or the target itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class BotFrigatePilot : MonoBehaviour {
	/// <summary>
	/// The input sink the bot drives. FixedUpdate does nothing while this is unset.
	/// </summary>
	public PlayerControls targetControls;
	/// <summary>
	/// Default of 600, which Start overrides per ship type. Types that are not listed there keep
	/// 600.
	/// </summary>
	private float weaponRange = 600;
	public Transform target;
	private int myTeam;
	/// <summary>
	/// Time of the last CheckLocalSpace attempt, used with localCheckInterval (seconds) to throttle
	/// it.
	/// </summary>
	private float lastLocalCheck;
	private int localCheckInterval = 3;
	/// <summary>
	/// Time of the last retarget attempt made because the target was null.
	/// </summary>
	private float lastTargetCheck;
	private int targetCheckInterval = 3;
	/// <summary>
	/// Length of the forward ray cast in CollisionCheck.
	/// </summary>
	private float collisionCheckDistance = 200;
	/// <summary>
	/// Within this distance of a capturable sector target the bot stops thrusting instead of flying
	/// on.
	/// </summary>
	private float captureDistance = 2000;
	/// <summary>
	/// Maximum angle in degrees between the bow and the target for firing, compared against
	/// Vector3.Angle.
	/// </summary>
	private int shootingAngle = 1;
	private int layerMask;
	public PilotControls pilotControls;
	public Waypoint waypoint;
	public float waypointAdjust = 500;
	public int maxTries = 10;
	public float waypointInterval = 1;
	/// <summary>
	/// Time of the last waypoint refresh, checked against waypointInterval in SetControls.
	/// </summary>
	public float lastWaypoint;
	
	public virtual void Start () {
		// On clients none of this runs, so team, mask and ranges keep their defaults.
		if (Network.isServer) {
			// The team comes from the root ShipInfo, while the ship type below is read from the
			// ShipInfo on this same transform.
			myTeam = ((ShipInfo) transform.root.GetComponent(typeof(ShipInfo))).team;	
			pilotControls = (PilotControls) transform.GetComponent(typeof(PilotControls));
			PickTarget();
			layerMask = 1280;
			// Inverted so raycasts hit every layer except the bits set in the constant.
			layerMask = ~layerMask;
			ShipType shipType = ((ShipInfo) transform.GetComponent(typeof(ShipInfo))).shipType;
			if (shipType == (ShipType.BEAM_FRIG)) {
				weaponRange = 700;
				collisionCheckDistance = 300;
			}
			else if (shipType == (ShipType.MISSILE_FRIG)) {
				weaponRange = 2500;
			}
			else if (shipType == (ShipType.FLAK_FRIG)) {
				weaponRange = 800;
			}
			else if (shipType == (ShipType.DESTROYER)) {
				weaponRange = 1500;
				collisionCheckDistance = 450;
			}
			else if (shipType == (ShipType.CRUISER)) {
				weaponRange = 600;
				collisionCheckDistance = 450;
			}
			else if (shipType == (ShipType.CARRIER)) {
				weaponRange = 1000;
				collisionCheckDistance = 500;
			}
		}
	}
	
	public virtual void FixedUpdate () {
		if (Network.isServer) {
			// While hyperspacing nothing is rewritten, so targetControls keeps its last inputs.
			if (targetControls && (!pilotControls.hypering)) {
				// Kept so the change check further down can tell whether this step picked a new
				// target.
				Transform oldTarget = target;
				// A null target is retried only after more than targetCheckInterval seconds. For
				// example, Time.time 10.0 with a last check at 7.5 gives 2.5, which is not past 3,
				// so the bot waits.
				if ((!target) && (!(Time.time - lastTargetCheck <= targetCheckInterval))) {
					PickTarget();
					lastTargetCheck = Time.time;
				}
				if (target) {
					// A sector target that the bot's team already owns is dropped at once, with no
					// throttle.
					if (((SectorControl) target.GetComponent(typeof(SectorControl))) && (((SectorControl) target.GetComponent(typeof(SectorControl))).GetOwner() == myTeam)) {
						PickTarget();
					}
					else {
						// A ship target that has left the bot's sector or is hyperspacing is
						// dropped.
						if (((PilotControls) target.GetComponent(typeof(PilotControls))) && ((((PilotControls) target.GetComponent(typeof(PilotControls))).currentSector != pilotControls.currentSector) || (((PilotControls) target.GetComponent(typeof(PilotControls))).hypering))) {
							PickTarget();
						}
						else if ((((Cloaking) target.GetComponent(typeof(Cloaking))) && (((Cloaking) target.GetComponent(typeof(Cloaking))).GetCloaking()))) {
							PickTarget();
						}
					}
				}
				if (!(Time.time - lastLocalCheck <= localCheckInterval)) {
					// Runs even when no target was found; a missing target counts as no ship.
					ShipInfo targetInfo = target ? (ShipInfo) target.GetComponent(typeof(ShipInfo)) : null;
					// A frigate or capital target is kept. Any other target, or none, lets
					// CheckLocalSpace replace it with a nearby warship.
					if ((!targetInfo) || ((targetInfo.shipClass != ShipClass.FRIGATE) && (targetInfo.shipClass != ShipClass.CAPITAL))) {
						CheckLocalSpace();
					}
					lastLocalCheck = Time.time;
				}
				// Target info is sent only when the target changed this step and the new one is
				// not hyperspacing.
				if (oldTarget != target && target) {
					if ((!((PilotControls) target.GetComponent(typeof(PilotControls)))) || (!((PilotControls) target.GetComponent(typeof(PilotControls))).hypering)) {
						SetTargetInfo();
					}
				}
				if (target) {
					SetControls();
				}
			}
		}
	}
	
	public virtual void SetTargetInfo () {
		// Requires a ship target in the same sector outside a dust cloud, and a player stored
		// under key 0 on the root ShipInfo.
		if (target && (((ShipInfo) target.GetComponent(typeof(ShipInfo)))) && (((ShipInfo) transform.root.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsKey(0)) && (((PilotControls) target.GetComponent(typeof(PilotControls))).currentSector == pilotControls.currentSector) && (pilotControls.currentSector.type != SectorType.DUST_CLOUD)) {
			// When the bot's own team is jammed in this sector, nothing is sent.
			if (((pilotControls.currentSector.sensorJamTeam1.Count <= 0) || (myTeam != 1)) && ((pilotControls.currentSector.sensorJamTeam2.Count <= 0) || (myTeam != 2))) {
				// The player under key 0 on this ship is the one who receives the target info.
				int playerId = ((ShipInfo) transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[0];
				((TargetInfo) GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo))).SendOtherTargetInfo(target.networkView.viewID, playerId, (ShipInfo) transform.root.GetComponent(typeof(ShipInfo)));
			}
		}
	}
	
	/// <summary>
	/// Scans every tagged ship in random order. The first pass takes an uncloaked enemy frigate,
	/// capital or mother ship in the same sector, and flak frigates skip mother ships. If that
	/// fails, and the current target is not a ship, and this ship is not a capital, a second pass
	/// takes any uncloaked enemy in the sector.
	/// </summary>
	public virtual void CheckLocalSpace () {
		GameObject[] shipObjects = GameObject.FindGameObjectsWithTag("Ship");
		// Shuffling means the break picks a random match rather than the nearest or the first in
		// scene order.
		DataUtils.RandomizeBuiltinArray(shipObjects);
		bool targetFound = false;
		ShipInfo shipInfo = null;
		foreach (GameObject shipObject in shipObjects) {
			shipInfo = (ShipInfo) shipObject.GetComponent(typeof(ShipInfo));
			bool sameSector = ((pilotControls.currentSector != null) && (pilotControls.currentSector == ((PilotControls) shipObject.GetComponent(typeof(PilotControls))).currentSector));
			if (shipInfo.team != myTeam) {
				if (((shipInfo.shipClass == ShipClass.FRIGATE) || (shipInfo.shipClass == ShipClass.CAPITAL) || ((shipInfo.shipClass == ShipClass.MOTHER) && (((ShipInfo) transform.GetComponent(typeof(ShipInfo))).shipType != ShipType.FLAK_FRIG)))) {
					if (sameSector) {
						if (!((Cloaking) shipObject.GetComponent(typeof(Cloaking))) || !((Cloaking) shipObject.GetComponent(typeof(Cloaking))).GetCloaking()) {
							target = shipObject.transform;
							targetFound = true;
							break;
						}
					}
				}
			}
		}
		ShipInfo myInfo = (ShipInfo) transform.root.GetComponent(typeof(ShipInfo));
		// The second pass only runs when the first found nothing and the current target is missing
		// or is not a ship, such as a sector.
		if ((!(targetFound)) && (!target || !((ShipInfo) target.GetComponent(typeof(ShipInfo)))) && (myInfo.shipClass != ShipClass.CAPITAL)) {
			foreach (GameObject shipObject in shipObjects) {
				shipInfo = (ShipInfo) shipObject.GetComponent(typeof(ShipInfo));
				bool sameSector = (pilotControls.currentSector == ((PilotControls) shipObject.GetComponent(typeof(PilotControls))).currentSector);
				if (shipInfo.team != myTeam) {
					if (sameSector) {
						if (!((Cloaking) shipObject.GetComponent(typeof(Cloaking))) || !((Cloaking) shipObject.GetComponent(typeof(Cloaking))).GetCloaking()) {
							target = shipObject.transform;
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sectors take priority over enemy ships. The waypoint is cleared so the next SetControls
	/// plans a fresh route toward the new target.
	/// </summary>
	public virtual void PickTarget () {
		if (!(PickSector())) {
			PickEnemy();
		}
		waypoint = null;
	}
	
	/// <summary>
	/// Picks the nearest visible enemy by class priority: frigate or capital, then mother, then
	/// corvette, then fighter. targetDist stays -1 until a pass finds a match, which is what lets
	/// the next pass run. Only ships of the current sector count, and target stays null when none
	/// does.
	/// </summary>
	public virtual void PickEnemy () {
		target = null;
		// Without a current sector the list is empty, so every pass finds nothing.
		List<Transform> enemyShips = pilotControls.currentSector ? pilotControls.currentSector.ships : new List<Transform>();
		float targetDist = -1;
		ShipInfo shipScript = null;
		float tempDist = 0;
		foreach (Transform enemyShip in enemyShips) {
			shipScript = (ShipInfo) enemyShip.GetComponent(typeof(ShipInfo));
			tempDist = Vector3.Distance(transform.position, enemyShip.transform.position);
			if ((shipScript.team != myTeam) && ((shipScript.shipClass == ShipClass.FRIGATE) || (shipScript.shipClass == ShipClass.CAPITAL))) {
				// The negated >= is a strict less-than, so a tie keeps the earlier ship. Ships at
				// 500 then 500 keep the first.
				if ((targetDist == -1) || !(tempDist >= targetDist)) {
					// Cloaked ships are skipped, and targetDist is left as it was for them.
					if (!((Cloaking) enemyShip.GetComponent(typeof(Cloaking))) || !((Cloaking) enemyShip.GetComponent(typeof(Cloaking))).GetCloaking()) {
						target = enemyShip.transform;
						targetDist = tempDist;
					}
				}
			}
		}
		if ((targetDist == -1)) {
			foreach (Transform enemyShip in enemyShips) {
				shipScript = (ShipInfo) enemyShip.GetComponent(typeof(ShipInfo));
				tempDist = Vector3.Distance(transform.position, enemyShip.transform.position);
				if (((shipScript.team != myTeam) && (shipScript.shipClass == ShipClass.MOTHER))) {
					if ((targetDist == -1) || !(tempDist >= targetDist)) {
						if (!((Cloaking) enemyShip.GetComponent(typeof(Cloaking))) || !((Cloaking) enemyShip.GetComponent(typeof(Cloaking))).GetCloaking()) {
							target = enemyShip.transform;
							targetDist = tempDist;
						}
					}
				}
			}
		}
		if ((targetDist == -1)) {
			foreach (Transform enemyShip in enemyShips) {
				shipScript = (ShipInfo) enemyShip.GetComponent(typeof(ShipInfo));
				tempDist = Vector3.Distance(transform.position, enemyShip.transform.position);
				if (((shipScript.team != myTeam) && (shipScript.shipClass == ShipClass.CORVETTE))) {
					if ((targetDist == -1) || !(tempDist >= targetDist)) {
						if (!((Cloaking) enemyShip.GetComponent(typeof(Cloaking))) || !((Cloaking) enemyShip.GetComponent(typeof(Cloaking))).GetCloaking()) {
							target = enemyShip.transform;
							targetDist = tempDist;
						}
					}
				}
			}
		}
		if ((targetDist == -1)) {
			foreach (Transform enemyShip in enemyShips) {
				shipScript = (ShipInfo) enemyShip.GetComponent(typeof(ShipInfo));
				tempDist = Vector3.Distance(transform.position, enemyShip.transform.position);
				if (((shipScript.team != myTeam) && (shipScript.shipClass == ShipClass.FIGHTER))) {
					if ((targetDist == -1) || !(tempDist >= targetDist)) {
						if (!((Cloaking) enemyShip.GetComponent(typeof(Cloaking))) || !((Cloaking) enemyShip.GetComponent(typeof(Cloaking))).GetCloaking()) {
							target = enemyShip.transform;
							targetDist = tempDist;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Prefers the current sector if this team does not own it. Otherwise it picks uniformly among
	/// all sectors this team does not own, and returns false when there are none.
	/// </summary>
	public virtual bool PickSector () {
		bool targetFound = false;
		if (pilotControls && (pilotControls.currentSector) && (pilotControls.currentSector.GetOwner() != myTeam)) {
			target = pilotControls.currentSector.transform;
			targetFound = true;
		}
		else {
			GameObject[] secObjArray;
			secObjArray = GameObject.FindGameObjectsWithTag("Sector");
			List<SectorControl> sectorList = new List<SectorControl>();
			SectorControl sectorScript;
			foreach (GameObject sectorObj in secObjArray) {
				sectorScript = (SectorControl) sectorObj.GetComponent(typeof(SectorControl));
				if ((sectorScript.GetOwner() != myTeam)) {
					sectorList.Add(sectorScript);
				}
			}
			if ((sectorList.Count > 0)) {
				// The integer overload excludes the upper bound, so a Count of 3 gives an index
				// from 0 to 2.
				int targetIndex = UnityEngine.Random.Range(0, sectorList.Count);
				target = sectorList[targetIndex].transform;
				targetFound = true;
			}
		}
		return targetFound;
	}
	
	/// <summary>
	/// Returns the root of an obstacle on the forward ray, or null. RaycastAll does not sort its
	/// hits, so this is the last non-self hit in array order, not necessarily the nearest.
	/// </summary>
	public virtual Transform CollisionCheck () {
		Transform collidedWith = null;
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		RaycastHit[] hits = null;
		hits = Physics.RaycastAll(transform.position, forward, collisionCheckDistance, layerMask);
		foreach (RaycastHit hit in hits) {
			// Hits on this ship's own hierarchy are ignored.
			if ((hit.transform.root != transform.root)) {
				collidedWith = hit.transform.root;
			}
		}
		return collidedWith;
	}
	
	public virtual void SetControls () {
		// The waypoint is recomputed at most once per waypointInterval, and is cleared when there
		// is no target or the ship is hyperspacing.
		if (!(Time.time - lastWaypoint <= waypointInterval)) {
			if (target && (!(pilotControls.hypering))) {
				waypoint = DataUtils.SetWaypoint(waypoint, transform.root, target, waypointAdjust, layerMask, maxTries);
			}
			else {
				waypoint = null;
			}
			lastWaypoint = Time.time;
		}
		// Distance and weapon range use the real target, while steering below uses the waypoint
		// when there is one.
		float distanceToTarget = Vector3.Distance(transform.position, target.position);
		Vector3 right = transform.TransformDirection(Vector3.right);
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		Vector3 up = transform.TransformDirection(Vector3.up);
		Vector3 relative = target.position - transform.position;
		if (waypoint != null) {
			relative = waypoint.location - transform.position;
		}
		relative.Normalize();
		Transform collisionTarget = CollisionCheck();
		float forwardDot = Vector3.Dot(forward, relative);
		// A sector target never counts as in range, because only ship-tagged targets are checked.
		bool inWeaponRange = ((target.tag == "Ship") ? (distanceToTarget <= weaponRange) : false);
		// Thrust priority goes: an obstacle ahead reverses, being near a capturable sector or in
		// weapon range holds still, and anything else is full ahead.
		if (collisionTarget) {
			targetControls.thrustInput = -1;
		}
		else if (distanceToTarget < captureDistance && ((SectorControl) target.GetComponent(typeof(SectorControl))) && ((SectorControl) target.GetComponent(typeof(SectorControl))).capturable || inWeaponRange) {
			targetControls.thrustInput = 0;
		}
		else {
			targetControls.thrustInput = 1;
		}
		// Being outside any sector overrides the thrust chosen above with zero thrust and hyper.
		if (pilotControls.outsideSector) {
			targetControls.thrustInput = 0;
			targetControls.hyper = true;
		}
		else {
			targetControls.hyper = false;
		}
		if (pilotControls.currentSector) {
			float ssRadius = pilotControls.currentSector.transform.GetComponentInChildren<SphereCollider>().radius;
			// A target beyond the current sector's sphere radius also triggers hyper, even if the
			// line above cleared it.
			if (!(Vector3.Distance(pilotControls.currentSector.transform.position, target.position) <= ssRadius)) {
				targetControls.hyper = true;
			}
		}
		// A destination to the right gives yaw +1 and roll -1, and to the left the opposite.
		// Exactly zero gives no turn.
		float sideDot = Vector3.Dot(right, relative);
		if (sideDot > 0) {
			targetControls.yawInput = 1;
		}
		else if (sideDot < 0) {
			targetControls.yawInput = -1;
		}
		else {
			targetControls.yawInput = 0;
		}
		if (sideDot > 0) {
			targetControls.rollInput = -1;
		}
		else if (sideDot < 0) {
			targetControls.rollInput = 1;
		}
		else {
			targetControls.rollInput = 0;
		}
		// A destination above gives pitch -1, and below gives pitch +1.
		float upDot = Vector3.Dot(up, relative);
		if (upDot > 0) {
			targetControls.pitchInput = -1;
		}
		else if (upDot < 0) {
			targetControls.pitchInput = 1;
		}
		else {
			targetControls.pitchInput = 0;
		}
		// Aim uses the real target direction, while forwardDot uses the steering direction. Firing
		// needs both to agree, plus a ship target. Only a ship carrying a BeamCannon also needs
		// the target within weaponRange.
		float angleCheck = Vector3.Angle(forward, target.position - transform.position);
		if (angleCheck <= shootingAngle && forwardDot > 0 && ((ShipInfo) target.GetComponent(typeof(ShipInfo))) && (!((BeamCannon) GetComponent(typeof(BeamCannon))) || !(distanceToTarget > weaponRange))) {
			targetControls.fire1 = true;
		}
		else {
			targetControls.fire1 = false;
		}
	}
}
