/*
 * Drives one AI-controlled gun seat on a ship, and only on the network server. Start caches the
 * team, scans the current sector and arms an initial weapon. FixedUpdate then runs a slow cycle
 * and a per-step cycle. The slow cycle rescans for a target and, when the target has changed and
 * sensors are not jammed, reports it to the player in this seat. The per-step cycle calls
 * SetControls, which turns the gun by writing pitch and roll into targetControls, decides whether
 * to fire, and swaps armed weapons when ammunition or energy runs out. Target selection tries
 * priorities 1 to 5 in turn through CheckLocalPriority, which ranks ships with TargetPriority.
 * Each accepted candidate calls ChooseWeapon, so target, weaponRange and the armed flags on
 * sibling weapon components are state shared by all these methods.
 */
using UnityEngine;

[System.Serializable]
public class BotGunner : MonoBehaviour {

	/// <summary>
	/// Input block this gunner writes to each physics step; FixedUpdate does nothing at all while
	/// it is unset.
	/// </summary>
	public PlayerControls targetControls; //controls we want to feed to 
	/// <summary>
	/// Replaced by every Choose...Weapon method. Targets are accepted out to 1.5 times this range,
	/// but SetControls fires only within it. Example: at 1000 a ship 1400 away can become the
	/// target but is not fired on until it is within 1000.
	/// </summary>
	public float weaponRange = 600; //range
	/// <summary>
	/// Current target; CheckLocalSpace clears it before each scan, so it is null when no ship
	/// qualified.
	/// </summary>
	public Transform target; //target
	/// <summary>
	/// Set only on the server in Start; it filters out friendly ships and picks which sensor jam
	/// list applies.
	/// </summary>
	private int myTeam; //team we're on.. well duh
	/// <summary>
	/// Index into the ship's player list in SetTargetInfo; on carriers, cruisers and destroyers it
	/// also selects which weapons get armed.
	/// </summary>
	public int mySeat; //my seat
	private float lastLocalCheck; //last time we checked locally for targets
	/// <summary>
	/// Rescans are checked only inside an updateInterval tick, so with 1 s ticks and 3 s here a
	/// rescan happens on roughly every third tick.
	/// </summary>
	private int localCheckInterval = 3; //interval in seconds to check
	/// <summary>
	/// Maximum angle in degrees between camera forward and the target direction for firing when the
	/// forward ray does not hit the target directly.
	/// </summary>
	private int shootingAngle = 1; //angle we're going to have to be within to fire
	private float lastControl; //last time we did controls
	private float controlDelay = 0.05f; //delay between control updates
	/// <summary>
	/// Stays true until SetTargetInfo actually runs, so a report blocked by jamming, a dust cloud
	/// or a missing sector is retried on later ticks.
	/// </summary>
	private bool targetChanged = false;
	private float updateInterval = 1.0f; //timer for updating
        private float lastUpdate; //last time we updated
	public GunnerControls gControls;
	/// <summary>
	/// Mask for the sight-line casts; built in Start.
	/// </summary>
	private int layerMask; //layers we can see through
	/// <summary>
	/// Optional child named SeatCam; when present, aiming and the targeting sight line start from
	/// it instead of this transform.
	/// </summary>
	private Transform myCam; //seat camera
	
	public virtual Transform GetTarget(){
		return target;
	}
	
	//=========================================================
	//  Do intital calculations
	//=========================================================
	public virtual void Start () {
		//If we're the server initialize stuff
		if(Network.isServer){
			//get the team, for targeting etc...
			myTeam = (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).team;
		
			//Check local space, put stuff in the list
			CheckLocalSpace();
			
			//set initial lastcontrol
			lastControl = Time.time;
			
			//Get the GunnerControls
			gControls = transform.GetComponent(typeof(GunnerControls)) as GunnerControls;
			
			//Mix up update time so they don't ALL update at the same time
			lastUpdate = Random.Range( 0.0f, updateInterval);
			
			//Mix up check time so they don't ALL check at the same time
			lastLocalCheck = Random.Range(0, localCheckInterval);
			
			//Find my cam
			myCam = transform.Find("SeatCam");
			
			//Choose weapon...
			ChooseWeapon( (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipClass );
		}
		
		//Get layer mask don't worry about shooting your own...
		layerMask = (1 << 8);
		// Inverting the single bit leaves every layer except layer 8 in the mask, so the masked
		// casts pass through objects on that layer.
		layerMask = ~layerMask;
	}
	
	//=========================================================
	//  Feed the controls information
	//=========================================================
	public virtual void FixedUpdate () {
		//If we're the server feed the controls to the other players
		if(Network.isServer && targetControls){
			// Slow cycle; Start seeds lastUpdate with a random 0 to 1 s offset so that the gunners
			// do not all tick on the same frame.
			if(Time.time - lastUpdate > updateInterval){
				Transform oldTarget = target;
				// Start seeds lastLocalCheck with the integer Random.Range, which gives 0, 1 or 2
				// because its maximum is exclusive.
				if(Time.time - lastLocalCheck > localCheckInterval){
					CheckLocalSpace();
					lastLocalCheck = Time.time;
				}
				
				// The old target is captured before the rescan, so only a scan that actually
				// picked a different transform (including null) raises the flag.
				if(oldTarget != target){
					targetChanged = true;
				}
				
				// The report is skipped when the ship has no current sector or is in a dust cloud,
				// and the flag is kept for the next tick.
				if(targetChanged){
					SectorControl mySector = (transform.root.GetComponent(typeof(PilotControls)) as PilotControls).currentSector;
					if(mySector && mySector.type != SectorType.DUST_CLOUD){
						// A team is blocked only by its own jam list. Example: myTeam 2 with
						// entries in sensorJamTeam1 and none in sensorJamTeam2 passes both tests
						// and sends.
						if((mySector.sensorJamTeam1.Count <= 0 || myTeam != 1) &&
						   (mySector.sensorJamTeam2.Count <= 0 || myTeam != 2)){
							SetTargetInfo();
							targetChanged = false;
						}
					}
				}
				// Stamped whether or not a rescan or report happened, so the next tick is a full
				// interval later.
				lastUpdate = Time.time;
			}
			// Runs every physics step, outside the slow cycle, so aiming and firing react at the
			// fixed step rate to the most recently chosen target.
			SetControls();
		}
	}
	
	//=========================================================
	//  Send the target info to the player in my seat
	//=========================================================
	public virtual void SetTargetInfo(){
		//Get target info script
		if(target && mySeat >= 0){
			// Seat index maps to a player number through the ship's player list; it then sends the
			// target's network view ID together with this ship's info.
			int myPlayerNum = (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).GetPlayers()[mySeat];
			(GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo)) as TargetInfo).SendOtherTargetInfo(target.networkView.viewID, myPlayerNum, (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo));
		}
	}
	
	//=========================================================
	//  Check local sectors to see if there's a priority 1 target
	//=========================================================
	public virtual void CheckLocalSpace(){
		// Without a current sector nothing changes and the previous target is kept.
		if((transform.root.GetComponent(typeof(PilotControls)) as PilotControls).currentSector){
			// Cleared first, so if no priority level yields a ship the gunner ends up with no
			// target.
			target = null;
			// Copied to an array so the scan works on a snapshot of the sector's ship list.
			Transform[] localShips = (transform.root.GetComponent(typeof(PilotControls)) as PilotControls).currentSector.ships.ToArray();
			//Priority 1 targets
			if(!CheckLocalPriority(localShips, 1)){
				//Priority 2 targets
				if(!CheckLocalPriority(localShips, 2)){
					//Priority 3 targets
					if(!CheckLocalPriority(localShips, 3)){
						//Priority 4 targets
						if(!CheckLocalPriority(localShips, 4)){
							//Priority 5 targets
							CheckLocalPriority(localShips, 5);
						}
					}
				}
			}
		}
	}
	
	//=========================================================
	//  Check range of motion for a gun
	//=========================================================
	public virtual bool IsObjectWithinRangeofMotion(Transform obj){
		// Lazily fetched because CheckLocalPriority can call this during Start, before gControls
		// is assigned there.
		if(!gControls) gControls = transform.GetComponent(typeof(GunnerControls)) as GunnerControls;
		
		bool canSeeIt = false;
		bool workingHorizontal = false;
		
		//Setup common vectors
		Vector3 startingVec = transform.root.TransformDirection(gControls.startingForVec);
		// The gun's rest axes are stored in the root's local space and turned into world
		// directions so that the limits follow the ship's orientation.
		Vector3 startingRightVec = transform.root.TransformDirection(gControls.startingRightVec);
		Vector3 startingUpVec = transform.root.TransformDirection(gControls.startingUpVec);
		
		//Get the relative position
		Vector3 dir = obj.position - transform.position;
			
		//Latitude
		Vector3 latitudeVec = transform.root.InverseTransformDirection(dir);
		// Zeroing the root-local y flattens the direction onto the ship's horizontal plane,
		// leaving only the sideways (yaw) part for the first angle.
		latitudeVec.y = 0;
		latitudeVec = transform.root.TransformDirection(latitudeVec);
		// Horizontal angle from the rest forward direction, from 0 to 180 degrees.
		float latitudeAngle = Vector3.Angle(startingVec, latitudeVec);
		
		//Figure out of it's in the horizontal range of motion
		float dot = Vector3.Dot(startingRightVec, dir);
		// The side of the target selects which limit applies: a positive dot with the rest right
		// axis means right, and zero or negative uses the left limit.
		float howFarOver;
		
		if(dot > 0) howFarOver = gControls.rightLimit;
		else howFarOver = gControls.leftLimit;
		
		// A 10 degree margin is added. Example: rightLimit 60 and a target 65 degrees to the right
		// gives 65 <= 70, which passes.
		if(latitudeAngle <= (howFarOver + 10)) workingHorizontal = true;
		
		//If it IS in the horizontal place do vertical as well	
		if (workingHorizontal){
			//Dunno what you call it but it's longitude for vertical
			float longitudeAngle = Vector3.Angle(latitudeVec, dir);
			
			//Check dot to see what direction the vector needs to go...
			float vertical = Vector3.Dot(startingUpVec, dir);
			// The angle between the flattened and the full direction is the elevation; above the
			// rest up axis uses upLimit, otherwise downLimit, again with 10 degrees of margin.
			float howFarVertical;
			if(vertical > 0) howFarVertical = gControls.upLimit;
			else howFarVertical = gControls.downLimit;
			
			//Make sure it can see it
			if(longitudeAngle <= (howFarVertical + 10)) canSeeIt = true;
		}
		
		// True only when both the horizontal and the vertical tests pass.
		return canSeeIt;
	}
	
	//=========================================================
	//  Check ships array for closest priority ship
	//=========================================================
	public virtual bool CheckLocalPriority(Transform[] ships, int priority){
		// Returns whether any ship of exactly this priority qualified; CheckLocalSpace stops at
		// the first level that returns true.
		bool foundTarget = false;
		ShipInfo info =  null;
		// -1 marks that no candidate has been accepted yet, so the first qualifying ship is always
		// taken.
		float closestDist = -1.0f;
		float targetDist = 0.0f;
		Vector3 camPos;
		// Later qualifying ships replace the current one only when closer, so the nearest
		// qualifying ship of this priority ends as the target.
		foreach(Transform tObj in ships){
			//Make sure it's valid..
			if(tObj){
				info = tObj.GetComponent(typeof(ShipInfo)) as ShipInfo;
				// Distance is measured from the gun, while the sight line below starts at the
				// camera when there is one.
				targetDist = Vector3.Distance(transform.position, tObj.transform.position);
				
				//Check line of sight
				camPos = new Vector3();
				if(myCam) camPos = myCam.position;
				else camPos = transform.position;
				RaycastHit hitInfo = new RaycastHit();
				bool canSeeIt = false;
				// Visible only if the first thing the masked line hits belongs to the candidate's
				// own hierarchy; any other ship or object in between blocks it.
				if(Physics.Linecast(camPos, tObj.position, out hitInfo, layerMask)){
					if(hitInfo.transform.root == tObj) canSeeIt = true;
				}
				
				//If it's not my team it's range is less than our range * 1.5
				if(canSeeIt && info.team != myTeam && (closestDist == -1 || targetDist < closestDist) && //If it's valid
					!((Cloaking)(tObj.GetComponent(typeof(Cloaking))) && ((Cloaking)(tObj.GetComponent(typeof(Cloaking)))).GetCloaking())
					&& targetDist <= (weaponRange * 1.5f)
					&& TargetPriority(info.shipClass) == priority
					&& IsObjectWithinRangeofMotion(tObj)){ //If it's the priority we're currently looking for
					// Each accepted candidate also rearms weapons and changes weaponRange at once,
					// so later ships in the same pass are range-checked against the new value.
					target = tObj.transform;
					ChooseWeapon(info.shipClass);
					closestDist = targetDist;
					foundTarget = true;
				}//End teamcheck
			}//End if tobj
		}//End foreach
		
		//Return
		return foundTarget;
	}
	
	//=========================================================
	//  Determine target by priority <1 is most important
	//=========================================================
	public virtual int TargetPriority(ShipClass targetClass){
		// Ship types not listed below, and target classes with no match, keep 0, which no scan
		// level (1 to 5) ever asks for.
		int returnPriority = 0;
		
		//Check ship type for determining correct 
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.LIGHT_CORV){
			//1 - Corv, 2 - Frig, 3 - Fighters, 4 - Cap, 5 - Mother
			if(targetClass == ShipClass.CORVETTE) returnPriority = 1;
			else if(targetClass == ShipClass.FRIGATE) returnPriority = 2;
			else if(targetClass == ShipClass.FIGHTER) returnPriority = 3;
			else if(targetClass == ShipClass.CAPITAL) returnPriority = 4;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 5;
		}
		// Each branch tests a different ship type, so at most one of these blocks assigns a value.
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.MINE_CORV){
			//1 - Fighters, 2 - Corv, 3 - Frig, 4 - Cap, 5 - Mother
			if(targetClass == ShipClass.FIGHTER) returnPriority = 1;
			else if(targetClass == ShipClass.CORVETTE) returnPriority = 2;
			else if(targetClass == ShipClass.FRIGATE) returnPriority = 3;
			else if(targetClass == ShipClass.CAPITAL) returnPriority = 4;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 5;
		}
		// This type, the beam frigate and the carrier, destroyer and cruiser group rank only four
		// classes, so their priority 5 pass never finds anything.
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.MISSILE_FRIG){
			//1 - Frig/Cap, 2 - Mother, 3 - Corv, 4 - Fighters
			if(targetClass == ShipClass.FRIGATE || targetClass == ShipClass.CAPITAL) returnPriority = 1;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 2;
			else if(targetClass == ShipClass.CORVETTE) returnPriority = 3;
			else if(targetClass == ShipClass.FIGHTER) returnPriority = 4;
		}
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.FLAK_FRIG){
			//1 - Fighters, 2 - Corv, 3 - Frig, 4 - Cap, 5 - Mother
			if(targetClass == ShipClass.FIGHTER) returnPriority = 1;
			else if(targetClass == ShipClass.CORVETTE) returnPriority = 2;
			else if(targetClass == ShipClass.FRIGATE) returnPriority = 3;
			else if(targetClass == ShipClass.CAPITAL) returnPriority = 4;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 5;
		}
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.BEAM_FRIG){
			//1 - Frig/Cap, 2 - Corv, 3 - Mother, 4 - Fighters
			if(targetClass == ShipClass.CAPITAL || targetClass == ShipClass.FRIGATE) returnPriority = 1;
			else if(targetClass == ShipClass.CORVETTE) returnPriority = 2;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 3;
			else if(targetClass == ShipClass.FIGHTER) returnPriority = 4;
		}
		// Carriers, destroyers and cruisers share one ranking.
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.CARRIER || (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.DESTROYER || (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.CRUISER){
			//1 - Frig/Cap, 2 - Mother, 3 - Corv, 4 - Fighters
			if(targetClass == ShipClass.CAPITAL || targetClass == ShipClass.FRIGATE) returnPriority = 1;
			else if(targetClass == ShipClass.MOTHER) returnPriority = 2;
			else if(targetClass == ShipClass.CORVETTE) returnPriority = 3;
			else if(targetClass == ShipClass.FIGHTER) returnPriority = 4;
		}
		if ((transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo).shipType == ShipType.TURRET){
			// Turrets get their ranking from the root's FlagshipTurret component instead of a
			// fixed table.
			FlagshipTurret tComponent = transform.root.GetComponent(typeof(FlagshipTurret)) as FlagshipTurret;
			returnPriority = tComponent.GetPriorityForClass(targetClass);
		}
		
		//Return
		return returnPriority;		
	}
	
	//=========================================================
	//  Calls the correct method to chose a weapon based on ship type
	//=========================================================
	public virtual void ChooseWeapon(ShipClass targetClass){
		// Dispatch depends on this ship's type and, inside some methods, on mySeat; types with no
		// branch, such as TURRET, leave the weapons and weaponRange unchanged.
		ShipInfo info = (transform.root.GetComponent(typeof(ShipInfo)) as ShipInfo);
		ShipType type = info.shipType;
		if(type == ShipType.LIGHT_CORV) ChooseLightCorvWeapon(targetClass);
		else if(type == ShipType.MINE_CORV) ChooseMineCorvWeapon(targetClass);
		else if(type == ShipType.MISSILE_FRIG) ChooseMissileFrigWeapon();
		else if(type == ShipType.FLAK_FRIG) ChooseFlakFrigWeapon(targetClass);
		else if(type == ShipType.BEAM_FRIG) ChooseBeamFrigWeapon(targetClass);
		else if(type == ShipType.DESTROYER) ChooseDestroyerWeapon(targetClass);
		else if(type == ShipType.CARRIER) ChooseCarrierWeapon(targetClass);
		else if(type == ShipType.CRUISER) ChooseCruiserWeapon(targetClass);
	}
	
	//=========================================================
	//  Pick the weapon on the carrier...
	//=========================================================
	public virtual void ChooseCarrierWeapon(ShipClass targetClass){
		// Carrier seats 1 and 2 reuse the flak frigate choice and seat 4 reuses the light corvette
		// choice; every other seat switches between pulse cannon and TV missile.
		if (mySeat == 1 || mySeat == 2){
			ChooseFlakFrigWeapon(targetClass);
		}
		else if(mySeat == 4){
			ChooseLightCorvWeapon(targetClass);
		}
		else if((transform.GetComponent(typeof(TVMissile)) as TVMissile).IsReloading() || targetClass == ShipClass.FIGHTER || targetClass == ShipClass.CORVETTE){
			(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = true;
			(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
			// The pulse cannon is chosen while the TV missile reloads or against small ships;
			// otherwise the missile is armed with the longer 1500 range.
			weaponRange = 1200;
		}
		else{
			(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = false;
			(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = true;
			weaponRange = 1500;
		}
	}
	
	//=========================================================
	//  Pick the weapon for the cruiser... 
	//=========================================================
	public virtual void ChooseCruiserWeapon(ShipClass targetClass){
		// Cruiser seats 1 and 2 use the kinetic gun against fighters and the beam against
		// everything else, with the beam's own range.
		if (mySeat == 1 || mySeat == 2){
			if(targetClass == ShipClass.FIGHTER){
				(transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed = false;
				(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = true;
				weaponRange = 1000.0f;
			}
			else{
				(transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed = true;
				(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = false;
				// Range comes from the beam component, so changing beamRange also changes how far
				// this seat engages.
				weaponRange = (transform.GetComponent(typeof(BeamCannon)) as BeamCannon).beamRange;
			}
		}
		else if(mySeat == 3) ChooseBeamFrigWeapon(targetClass);
		else{
			// With no target yet (at Start) the missiles are armed.
			float distance = target ? Vector3.Distance(transform.position, target.position) : 0;
			// Outside missile lock range the pulse cannon is used. Example: maxLockRange 900 and a
			// target 1000 away arms the pulse cannon with range 1200; at 800 the missiles are
			// armed with range 900.
			if(distance > (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange){
				(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
				(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = true;
				weaponRange = 1200;
			}
			else{
				(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
				(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = false;
				weaponRange = (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange;
			}
		}
	}
	
	//=========================================================
	//  Pick the weapon for the destroyer
	//=========================================================
	public virtual void ChooseDestroyerWeapon(ShipClass targetClass){
		// Destroyer seats 1, 2 and 4 share the kinetic gun against fighters and corvettes, and
		// each has its own heavier weapon for other classes.
		if (mySeat == 1 || mySeat == 2 || mySeat == 4){
			if(targetClass == ShipClass.FIGHTER || targetClass == ShipClass.CORVETTE){
				if(mySeat == 1){
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = true;
					weaponRange = 1000.0f;
				}
				else if (mySeat == 2){
					(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = false;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = true;
					weaponRange = 1000.0f;
				}
				else if (mySeat == 4){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = true;
					weaponRange = 1000.0f;
				}
			}
			else{
				// Seat 1 switches to the TV missile (1500), seat 2 to the pulse cannon (1200) and
				// seat 4 to guided missiles at their lock range.
				if(mySeat == 1){
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = true;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = false;
					weaponRange = 1500.0f;
				}
				else if (mySeat == 2){
					(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = true;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = false;
					weaponRange = 1200.0f;
				}
				else if (mySeat == 4){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
					(transform.GetComponent(typeof(DualKineticGun)) as DualKineticGun).armed = false;
					weaponRange = (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange;
				}
			}
		}
		else{
			// With no target yet, as above. Seats other than 3 and 5 change only the
			// weaponRange of whichever seat matched.
			float distance = target ? Vector3.Distance(transform.position, target.position) : 0;
			// Beyond lock range, seat 3 falls back to the pulse cannon and seat 5 to the TV
			// missile, both with range 2000.
			if(distance > (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange){
				if(mySeat == 3){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
					(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = true;
					weaponRange = 2000;
				}
				else if(mySeat == 5){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = true;
					weaponRange = 2000;
				}
			}
			else{
				// Within lock range both seats arm guided missiles and take the lock range as
				// weaponRange.
				if(mySeat == 3){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
					(transform.GetComponent(typeof(PulseCannon)) as PulseCannon).armed = false;
					weaponRange = (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange;
				}
				else if(mySeat == 5){
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
					weaponRange = (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).maxLockRange;
				}
			}
		}
	}
	
	//=========================================================
	//  Beam Frig
	//=========================================================
	public virtual void ChooseBeamFrigWeapon(ShipClass targetClass){
		// The target class is ignored; the beam is armed at 800 in every case.
		weaponRange = 800;
		(transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed = true;
		(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
	}
	
	//=========================================================
	//  Flak Frig
	//=========================================================
	public virtual void ChooseFlakFrigWeapon(ShipClass targetClass){
		// The target class is ignored; guided missiles are armed and the projectile launcher is
		// switched off, at range 1000.
		weaponRange = 1000;
		(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
		(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
	}
	
	//=========================================================
	//  Missile Frig
	//=========================================================
	public virtual void ChooseMissileFrigWeapon(){
		// The launcher is armed at 5000, and a TV missile is disarmed only when this object has
		// one.
		weaponRange = 5000;
		(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
		if(transform.GetComponent(typeof(TVMissile)) as TVMissile) (transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
	}
	
	//=========================================================
	//  Light Corv Weapon
	//=========================================================
	public virtual void ChooseLightCorvWeapon(ShipClass targetClass){
		// This first assignment is replaced in both branches below.
		weaponRange = 1500;
		// Fighters and corvettes get the launcher on weaponOne at 1000; every other class gets the
		// one on weaponTwo at 1500.
		switch(targetClass){
			case ShipClass.FIGHTER:
			case ShipClass.CORVETTE:
				((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
				((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
				weaponRange = 1000;
				break;
			default:
				((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
				((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
				weaponRange = 1500;
				break;
		}
	}
	
	//=========================================================
	//  Mine Corv Weapon
	//=========================================================
	public virtual void ChooseMineCorvWeapon(ShipClass targetClass){
		// Same pattern: the projectile launcher at 1000 against small ships, the TV missile at
		// 2500 against the rest.
		weaponRange = 1000;
		switch(targetClass){
			case ShipClass.FIGHTER:
			case ShipClass.CORVETTE:
				(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
				(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
				weaponRange = 1000;
				break;
			default:
				(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = true;
				(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
				// Longest reach of the corvette choices, used for all classes other than fighters
				// and corvettes.
				weaponRange = 2500;
				break;
		}
	}
	
	//=========================================================
	//  Picks an enemy to attack ... and stuff like that...
	//=========================================================
	public virtual void PickEnemy(){
		//Get all ships
		GameObject[] items = GameObject.FindGameObjectsWithTag("Ship");
		// Searches every object tagged Ship in the scene, ignoring sector, sight line, cloaking,
		// range and range of motion; -1 again marks nothing found yet.
		float closestDist = -1;
		ShipInfo info = null;
		float targetDist = 0;
		//Check fighters and corvettes first
		//Priority 1
		foreach(GameObject item in items){
			info = (item.GetComponent(typeof(ShipInfo)) as ShipInfo);
			targetDist = Vector3.Distance(transform.position, item.transform.position);
			// Fighters and corvettes share the first level; nearest enemy of that level wins.
			if(info.team != myTeam){
				if(info.shipClass == ShipClass.FIGHTER
					|| info.shipClass == ShipClass.CORVETTE){
					if(closestDist == -1 || targetDist < closestDist){//If it's valid
						target = item.transform;
						closestDist = targetDist;
					}
				}
			}
		}
		//Priority 2
		if(closestDist == -1){
			// Each later level runs only when every earlier level found nothing.
			foreach(GameObject item in items){
				info = (item.GetComponent(typeof(ShipInfo)) as ShipInfo);
				targetDist = Vector3.Distance(transform.position, item.transform.position);
				if(info.team != myTeam && info.shipClass == ShipClass.FRIGATE){
					if(closestDist == -1 || targetDist < closestDist){//If it's valid
						target = item.transform;
						closestDist = targetDist;
					}
				}
			}
		}
		//Priority 3
		if(closestDist == -1){
			// Third level: capital ships.
			foreach(GameObject item in items){
				info = (item.GetComponent(typeof(ShipInfo)) as ShipInfo);
				targetDist = Vector3.Distance(transform.position, item.transform.position);
				if(info.team != myTeam && info.shipClass == ShipClass.CAPITAL){
					if(closestDist == -1 || targetDist < closestDist){//If it's valid
						target = item.transform;
						closestDist = targetDist;
					}
				}
			}
		}
		//Priority 4
		if(closestDist == -1){
			// Fourth level: motherships.
			foreach(GameObject item in items){
				info = (item.GetComponent(typeof(ShipInfo)) as ShipInfo);
				targetDist = Vector3.Distance(transform.position, item.transform.position);
				if(info.team != myTeam && info.shipClass == ShipClass.MOTHER){
					if(closestDist == -1 || targetDist < closestDist){//If it's valid
						target = item.transform;
						closestDist = targetDist;
					}
				}
			}
		}
		//Now figure out which weapon we should use and stuff
		if(target){
			// target is not cleared at the start of this method, so when nothing is found the
			// previous target, if any, has its weapons chosen again.
			info = (target.GetComponent(typeof(ShipInfo)) as ShipInfo);
			ChooseWeapon(info.shipClass);
		}
	}
	
	//=========================================================
	//  Set the control values based on our target class
	//=========================================================
	public virtual void SetControls(){
		// Aim is judged along the seat camera's forward when there is one, else along this
		// transform's forward.
		Vector3 camForward = new Vector3();
		if(myCam) camForward = myCam.TransformDirection(Vector3.forward);
		else camForward = transform.TransformDirection(Vector3.forward);
		Vector3 targetDir = camForward;
		float distance = 0.0f;
		Vector3 right = Vector3.zero;
		Vector3 up = Vector3.zero;
		// Without a target, right and up stay zero, so both dot products below are 0 and pitch and
		// roll input end as 0.
		if(!target){
			targetControls.fire1 = false;
			targetDir = transform.root.TransformDirection(gControls.startingForVec);
		}else{
			
			//Get the vectors for pitch and yaw inputs
			distance = Vector3.Distance(transform.position, target.position);
			right = transform.TransformDirection(Vector3.right);
			up = transform.TransformDirection(Vector3.up);
		
			//Get the target direction
			targetDir = target.position - transform.position;
			// Lead is applied only when the target has ShipInfo and the first ProjectileLauncher
			// found on this object or its children is armed.
			if(target){
				if(target.GetComponent(typeof(ShipInfo))) {
					if(transform.GetComponentInChildren(typeof(ProjectileLauncher))){
						ProjectileLauncher launcher = transform.GetComponentInChildren(typeof(ProjectileLauncher)) as ProjectileLauncher;
						if(launcher.armed){
							float speed = launcher.projectileSpeed;
							// Time of flight is approximated as distance over projectile speed.
							// Example: 500 units at speed 250 is 2 s, so a target moving at 10
							// along x shifts the aim point 20 units along x.
							targetDir += targetDir.magnitude * target.rigidbody.velocity / speed;
							// Subtracting this ship's own root velocity, scaled the same way,
							// corrects for the motion the projectile inherits from the ship.
							targetDir -= targetDir.magnitude * transform.root.rigidbody.velocity / speed;
						}
					}
				}
			}
			// Normalized so the dot products below compare directions only.
			targetDir.Normalize();
		}
		
		//Perform the checks to move the turrets around
		float dot = Vector3.Dot(camForward, targetDir);
		// Yaw is driven through rollInput: a target to the right (positive dot) gives -0.2 and one
		// to the left gives +0.2.
		float yawDot = Vector3.Dot(right, targetDir);
		// Within 1 degree both inputs are zeroed to stop hunting around the aim point; turning
		// speed is a fixed 0.2 and does not depend on the size of the error.
		float angleToGo = Vector3.Angle(camForward, targetDir);
		if(angleToGo <= 1) targetControls.rollInput = 0;
		else if(yawDot > 0) targetControls.rollInput = -0.2f;
		else if(yawDot < 0) targetControls.rollInput = 0.2f;
		else targetControls.rollInput = 0;
		// Same scheme for pitch: a target above gives -0.2 and one below gives +0.2.
		float pitchDot = Vector3.Dot(up, targetDir);
		if(angleToGo <= 1) targetControls.pitchInput = 0;
		else if(pitchDot > 0) targetControls.pitchInput = -0.2f;
		else if(pitchDot < 0) targetControls.pitchInput = 0.2f;
		else targetControls.pitchInput = 0;
		
		//Check to see if we can shoot
		bool directTarget = false;	
		// directTarget means the forward ray hits the target; lineOfSight only means nothing
		// blocks a straight line to it.
		bool lineOfSight = false;
		RaycastHit hitInfo = new RaycastHit();
		
		//Figure out if we can shoot that target
		if(target && target.GetComponent(typeof(ShipInfo))){
			// Ray from the gun along camera forward, limited to weaponRange and using the mask;
			// hitting any part of the target's hierarchy fires without any angle test.
			if(Physics.Raycast(transform.position, camForward, out hitInfo, weaponRange, layerMask)){
				if(hitInfo.transform.root == target){
					//Going to fire because it's hitting that target
					//Cast from camera!
					directTarget = true;
					lineOfSight = true;
				}
			}
			// Fallback sight check with an unmasked linecast, so objects on layer 8 can block this
			// one even though the masked casts ignore them.
			if(!directTarget){
				//If it's not hitting dead on still let it know.. it'll fail the next one and stop
				if(Physics.Linecast(transform.position, target.position, out hitInfo)){
					if(hitInfo.transform.root == target){
						lineOfSight = true;
					}
				}
			}
		}
		// Without a direct hit, all of these must hold: clear line, within weaponRange, within
		// shootingAngle degrees, and the target in front (dot > 0).
		if(directTarget
			|| (lineOfSight
			&& distance <= weaponRange
			&& angleToGo <= shootingAngle
			&& dot > 0
				&& target
				&& target.GetComponent(typeof(ShipInfo))))
				targetControls.fire1 = true;
		else
			targetControls.fire1 = false;
		// A gunner never moves the ship: thrust, yaw, ascend and hyper are forced off every step.
		targetControls.thrustInput = 0;
		targetControls.yawInput = 0;
		targetControls.ascend = 0;
		targetControls.hyper = false;
		
		//Perform checks to make sure we're firing the right weapon type
		if((transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles)
			&& (transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed){
			// Guided missiles give way to the launcher when out of missiles or when the target's
			// class has an integer value above 1, and only if a launcher exists.
			if((transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).GetMissiles() == 0
				|| (target && (int)(target.GetComponent(typeof(ShipInfo)) as ShipInfo).shipClass > 1)){
				if(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher){
					(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = false;
				}
			}
		}
		// An armed beam with no energy left hands over to the launcher, if one exists.
		if((transform.GetComponent(typeof(BeamCannon)) as BeamCannon)
			&& (transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed){
			if((transform.GetComponent(typeof(BeamCannon)) as BeamCannon).GetEnergy() <= 0
				&& transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher){
					(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
					(transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed = false;					
			}
		}
		// An empty launcher arms each present alternative in turn, the beam only at full energy.
		// When missiles and launcher are both empty, the guided missiles block above and this one
		// swap back within the same call.
		if((transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher)
			&& (transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed){
			if((transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).GetProjectiles() <= 0){
				if((transform.GetComponent(typeof(BeamCannon)) as BeamCannon)){
					if((transform.GetComponent(typeof(BeamCannon)) as BeamCannon).GetEnergy()
					== (transform.GetComponent(typeof(BeamCannon)) as BeamCannon).maxEnergy){
						(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
						(transform.GetComponent(typeof(BeamCannon)) as BeamCannon).armed = true;
					}
				}
				if((transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles)){
					(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
					(transform.GetComponent(typeof(GuidedMissiles)) as GuidedMissiles).armed = true;
				}
				if((transform.GetComponent(typeof(TVMissile)) as TVMissile)){
					(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = true;
				}
			}
		}
		// For ships with two launcher weapons, an empty armed launcher passes the role to the
		// other one. If both are empty, the second check switches back to weaponOne.
		if((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne
			&& (transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo
			&& ((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher)
			&& ((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher)){
				//Pro Launch 1
				if(((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne
				.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed){
					if(((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne
					.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).GetProjectiles() <= 0){
						((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne
						.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;
						((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo
						.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;						
					}
				}
				//Pro Launch 2
				if(((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo
				.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed){
					if(((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo
					.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).GetProjectiles() <= 0){
						((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponOne
						.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
						((transform.GetComponent(typeof(PlayerController)) as PlayerController).weaponTwo
						.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = false;						
					}
				}
		}
		// A TV missile that is reloading and has no missile out yields to the launcher, if one
		// exists.
		if((transform.GetComponent(typeof(TVMissile)) as TVMissile)
			&& (transform.GetComponent(typeof(TVMissile)) as TVMissile).armed
			&& (transform.GetComponent(typeof(TVMissile)) as TVMissile).IsReloading()
			&& !(transform.GetComponent(typeof(TVMissile)) as TVMissile).missileDeployed){
				if(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher){
					(transform.GetComponent(typeof(ProjectileLauncher)) as ProjectileLauncher).armed = true;
					(transform.GetComponent(typeof(TVMissile)) as TVMissile).armed = false;
				}
		}
	}
}
