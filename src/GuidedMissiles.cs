/*
 * Lock-on missile launcher for a networked ship. While armed, each physics step picks a target and
 * fills or drains a lock counter. The target is either the enemy under the camera's forward ray or
 * the in-range enemy with the smallest angle inside maxLockAngle and a clear line of sight. Only
 * the server fires, and only at full lock; it then pushes ammo and reload state to other peers
 * through the SetMissiles and ReloadingGuided RPCs. Every peer draws the lock sprite and HUD ammo
 * fields locally, using references that Start pulls from the scene's TeamUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class GuidedMissiles : MonoBehaviour
{
	public Camera shipCam;
	public int maxLockAngle = 5; // the maximum angle in degrees of the lock
	public int maxLockRange = 800; // the maximum lock range in meters
	/// <summary>
	/// Number of physics steps the lock counter must climb to reach full lock; FixedUpdate adds one
	/// per step while a target is held and subtracts one per step without one.
	/// </summary>
	private int maxLock = 100;
	public float fireRate = 1; // the fire rate of the missile
	public int maxMissiles = 2;
	public float reloadTime = 8;
	public float missileInitSpeed = 100;
	
	
	public Texture lockTexture;
	
	private int defaultLockTextWidth=60;
	public int[] crosshairIndexes; // element indexes of the crosshairs that will display on the game GUI

	private CrosshairController crosshairControl;
	public UISlicedSprite lockSprite;
	private Vector3 lockScale;
	public Transform missile;
	public Transform[] muzzles;
	/// <summary>
	/// Cycles through muzzles so consecutive launches alternate launch points, wrapping back to 0
	/// after the last one.
	/// </summary>
	private int muzzleIndex = 0;
	
	public PlayerControls controls;
	public PlayerController playerController;
	public PilotControls pilotControls;
	public ShipInfo shipinfo;
	
	public Texture crosshairTexture;
   
   private Transform currentLockingEnemy;
	
	/// <summary>
	/// Lock progress, kept between 0 and maxLock; it resets to 0 whenever the target changes, the
	/// weapon is toggled or the component is re-enabled.
	/// </summary>
	private int currentLock=0;
	private float lastFire=0;
	private int loadedMissiles = 2;
	private float lastReload;
	private bool reloading;
	
	private Camera thirdCam;
		
	public bool armed = false;
	
	private int layerMask;
	
	public Transform missileTrail;
	
	public string weaponName = "Weapon Name";
	
	public HUDWeapon hudWeapon;
	private float reloadingAlpha;
	
	private float reloadFadeTime = 1;
	private bool reloadFadeOut = true;
	
	// Arming weapon function
	public void  ToggleArmed (){
		armed = !armed;
		// Toggling either way drops any partial lock, so re-arming always starts a fresh lock.
		currentLock = 0;
		currentLockingEnemy = null;
		if(!thirdCam.enabled)
			TurnOnCrosshair();
		if(!armed)
			lockSprite.gameObject.SetActive(false);
	}
	
	//called by the info script so pilotcontrols knows which weapon is armed
	public void  IsArmed (){
		playerController.IsArmedReturn(armed);
	}

	// Turns off Crosshair when given a command
	public void  TurnOffCrosshair (){
		crosshairControl.ActivateCrosshair(new int[] {});
	}
	
	// Turns on Crosshair when given a command
	public void  TurnOnCrosshair (){
		if (playerController.enabled && armed)
			crosshairControl.ActivateCrosshair(crosshairIndexes);
	}
	
	public bool targetFighters = true;
	public bool targetCorvettes = true;
	public bool targetFrigates = false; // default targeting param
	public bool targetCapitals = false;
	public bool targetMothership = false;
	public bool targetMissiles = true;
	
	public AudioEffect audioEffect;
	private AudioStore audioStore;
		
		// Use this for initialization
	void  Start (){
		loadedMissiles = maxMissiles;
		
		if(transform.root.FindChild("ThirdCam"))
			thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
		
		// Builds a mask of every layer except layer 8, used by both the forward raycast and the
		// line-of-sight linecasts.
		layerMask = 1 << 8; // ignores the player collider
		layerMask = ~layerMask;
		
		TeamUI teamUI = (TeamUI)GameObject.Find("TeamUI").GetComponent(typeof(TeamUI));
		hudWeapon = teamUI.hudWeapon;
		
		// Backdates the last reload by one full reload time so the HUD reload bar reads full from
		// the start instead of filling up.
		lastReload = Time.time - reloadTime;
		
		crosshairControl = teamUI.crosshairController;
		lockSprite = teamUI.lockSprite;
		lockScale = ((LockDefaults)lockSprite.GetComponent(typeof(LockDefaults))).lockScale;
		
		audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
	}
	
	public Transform ReturnCurrentEnemy (){
	
		return currentLockingEnemy;
	}
	
	// ticked whenever the player's state is changed
	// when a weapon is disabled and enabled
	public void  OnEnable (){
		currentLock = 0;
	}
	
	
	void  UpdateLock ()
	{	
		if(currentLockingEnemy != null && !thirdCam.enabled)
		{
			// If we're locking onto something and the third person view isn't on turn on lock
			lockSprite.gameObject.SetActive (true);
			
			Vector3 heading = currentLockingEnemy.position - transform.position;
			Vector3 fwd = shipCam.transform.TransformDirection(Vector3.forward);
			// A positive dot product means the target is in front of the camera;
			// WorldToScreenPoint would give misleading coordinates for points behind it.
			float dot = Vector3.Dot (fwd, heading);
		
			if (dot > 0 && !thirdCam.enabled) {	
				//Scales the lock down
				
				float locktime = maxLock;
				
				
				// The sprite shrinks from 4x to 1x lockScale.x as the lock fills; locktime is a
				// float, so the division is not truncated. At currentLock 50 of 100 the scale is 4
				// - 0.5*3 = 2.5x. Both axes use lockScale.x.
				lockSprite.transform.localScale = new Vector3(lockScale.x*4 - currentLock/locktime*(3*lockScale.x), lockScale.x*4 - currentLock/locktime*(3*lockScale.x), lockSprite.transform.localScale.z);
				
				//Positions the lock
		
				Vector3 screenCoords = shipCam.WorldToScreenPoint (currentLockingEnemy.position);
				
				screenCoords.x = screenCoords.x - shipCam.GetScreenWidth()/2;
				screenCoords.y = screenCoords.y - shipCam.GetScreenHeight()/2;
				
				// Recentres the screen point and divides by half the screen height, so the
				// vertical range is -1 to 1. On 1920x1080, a target at pixel x 1440 is 480 from
				// centre, giving 480*2/1080 ≈ 0.89.
				float xPos = screenCoords.x/shipCam.GetScreenWidth()*2*shipCam.GetScreenWidth()/shipCam.GetScreenHeight();
				Vector3 lockPos = lockSprite.transform.position;
				lockPos.x = xPos;
				lockSprite.transform.position = lockPos;
				
				float yPos = screenCoords.y/shipCam.GetScreenHeight()*2;
				lockPos = lockSprite.transform.position;
				lockPos.y = yPos;
				lockSprite.transform.position = lockPos;
				
			} else {
				Vector3 lockPos = lockSprite.transform.position;
				// For targets behind the camera, the sprite is pushed to coordinates far outside
				// the range used for on-screen targets.
				lockPos.x = shipCam.GetScreenWidth()*2*shipCam.GetScreenWidth()/shipCam.GetScreenHeight();
				lockSprite.transform.position = lockPos;
				lockPos = lockSprite.transform.position;
				lockPos.y = shipCam.GetScreenHeight()*2;
				lockSprite.transform.position = lockPos;			
			}
		}
		else
			lockSprite.gameObject.SetActive(false);
	}
	
	public virtual void  FixedUpdate (){
		
		if (armed){
			//Track the lock-ons locally
			
			SectorControl pack = pilotControls.currentSector; //Going to need this for the corvettes.

			int teamNum = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).team;
			
			Vector3 fwd = shipCam.transform.TransformDirection(Vector3.forward);
			
			int enemyTeam;
			
			// Only teams 1 and 2 are handled; any team other than 1 treats team 1 as the enemy.
			if(teamNum == 1)
				enemyTeam = 2;
			else
				enemyTeam = 1;
			
			Transform currentTarget = null;
			
			RaycastHit hit = new RaycastHit();
			
			Debug.DrawLine(shipCam.transform.position, shipCam.transform.position + fwd * maxLockRange, Color.red);
						
			// A ship directly under the aim ray takes priority; the angle search below runs only
			// when this ray finds no valid enemy.
			if (Physics.Raycast(shipCam.transform.position, fwd, out hit, maxLockRange, layerMask))
			{			
				Transform t = hit.transform.root;
				ShipInfo teamShip = (ShipInfo)t.GetComponent(typeof(ShipInfo));
				
				if(t != null && teamShip && teamShip.team == enemyTeam)
					if( (teamShip.shipClass == ShipClass.FIGHTER && targetFighters) ||
						(teamShip.shipClass == ShipClass.CORVETTE && targetCorvettes) ||
						(teamShip.shipClass == ShipClass.FRIGATE && targetFrigates) ||
						(teamShip.shipClass == ShipClass.CAPITAL && targetCapitals) ||
						(t.tag == "Missile" && targetMissiles) ||
						(teamShip.shipClass == ShipClass.MOTHER && targetMothership)
					)
						currentTarget = t;
			}
			
			if(!currentTarget){
				List<Transform> t = shipinfo.FindShipsWithinRange(enemyTeam, maxLockRange,
					targetFighters, targetCorvettes, targetFrigates, targetCapitals, targetMothership, targetMissiles);
				// Starts one degree past the limit, so any ship within maxLockAngle can become the
				// first candidate; later ships must have a strictly smaller angle.
				float smallestAngle = maxLockAngle+1;
				Transform closestShip = null;
				
				//Excess mojo from FindShipsWithin range that can be ignored... This might get a little wonky
				//if we're over-ranging ships, but shouldn't be a huge deal so long as they're paid attention to.
			
				if(t.Count > 0){
					foreach(Transform ship in t){
        				Vector3 dif = ship.position - shipCam.transform.position;
						dif.Normalize();
						float angle = Vector3.Angle(fwd, dif);
						
						if(angle > maxLockAngle || angle >= smallestAngle)
							continue;
						
						// A ship counts as visible if the first thing the linecast hits belongs to
						// that ship, or if nothing is hit at all.
						if(Physics.Linecast(shipCam.transform.position, ship.position, out hit, layerMask)){
							Debug.DrawLine(shipCam.transform.position, hit.transform.position, Color.red);
							if(hit.transform.root == ship){
								smallestAngle = angle;
								closestShip = ship;
								continue;
							}
						}
						else{
							smallestAngle = angle;
							closestShip = ship;
							continue;
						}
					}
				}
				
				if(closestShip)
					currentTarget = closestShip;
			}
			
			// While the same target is held, the counter climbs to maxLock. When the target is
			// lost, it decays one per step and keeps the old enemy until it hits 0, so a briefly
			// lost target resumes from the decayed value instead of restarting.
			if(currentTarget != null){
					if(currentLockingEnemy != currentTarget){
						currentLock = 0; // New lock-on, so start at 0
						currentLockingEnemy = currentTarget;
					}
				currentLock++;
				
				if(currentLock > maxLock)
					currentLock = maxLock;
			}
			else if(currentLock > 0)
				currentLock--;
			else
				currentLockingEnemy = null;
		
			
			if (Network.isServer){
				// Fire the missile if the lock on is good, and fire rate and # of missiles are correct
				if (currentLockingEnemy != null && loadedMissiles > 0 && Time.time - lastFire > fireRate && currentLock >= maxLock && controls.fire1)
				{
					lastFire = Time.time;
					
					Transform currentMuzzle = null;
				
					currentMuzzle = muzzles[muzzleIndex];
					muzzleIndex++;
					if(muzzleIndex >= muzzles.Length) muzzleIndex = 0;
		
					Transform launchedMissile = (Transform)Network.Instantiate(missile,currentMuzzle.position,currentMuzzle.rotation,0);
					
					launchedMissile.networkView.RPC("SetTargetRPC",RPCMode.All,currentLockingEnemy.networkView.viewID);
						
					// The missile inherits the ship's current velocity plus missileInitSpeed along
					// the muzzle's forward, so it leaves at the right speed relative to the moving
					// ship.
					launchedMissile.rigidbody.velocity = transform.root.rigidbody.velocity + currentMuzzle.forward * missileInitSpeed;
					
					((MissileCollision)launchedMissile.GetComponent(typeof(MissileCollision))).enabled = true;
					((MissileCollision)launchedMissile.GetComponent(typeof(MissileCollision))).missileOwner = playerController.player;
					((MissileCollision)launchedMissile.GetComponent(typeof(MissileCollision))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
					
					int pilotId = -1;
					// Uses the player registered under key 0 in the ship's players as pilot, or -1
					// when there is none.
					if(((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsKey(0))
						pilotId = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[0];	
					
					((MissileCollision)launchedMissile.GetComponent(typeof(MissileCollision))).pilotId = pilotId;
					
					
					if(launchedMissile.GetComponent(typeof(ShipInfo)))
						launchedMissile.networkView.RPC("SetMissileTeam",RPCMode.All,((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).team);
					
					
					loadedMissiles -= 1;
					networkView.RPC("SetMissiles", RPCMode.Others,loadedMissiles);
					networkView.RPC("AddMissileTrail", RPCMode.All, launchedMissile.networkView.viewID, ((MissileControl)(launchedMissile.GetComponent(typeof(MissileControl)))).delayTime);
					
					if(audioStore){
						int soundIndex = (int)audioEffect;
						audioStore.networkView.RPC("ClientSoundEffect", RPCMode.All, new object[] {soundIndex, currentMuzzle.position, currentMuzzle.rotation});
					}
				}
				
				// The reload timer starts only on the step ammo reaches zero; after reloadTime the
				// magazine refills to maxMissiles and both states are sent to other peers.
				if (loadedMissiles == 0 && !reloading){
					lastReload = Time.time;
					reloading = true;
					networkView.RPC("ReloadingGuided", RPCMode.Others, reloading);
				}
		
				if(reloading && Time.time - lastReload >= reloadTime){
					loadedMissiles = maxMissiles;
					reloading = false;
					networkView.RPC("SetMissiles", RPCMode.Others,loadedMissiles);
					networkView.RPC("ReloadingGuided", RPCMode.Others, reloading);
				}
			}
		
		//Update Lock Before displaying or we get a delay
		if (playerController.enabled && armed){
			hudWeapon.ammo.text = String.Format("{0:000}",loadedMissiles);
			hudWeapon.max.text = String.Format("{0:000}",maxMissiles);
			hudWeapon.weaponName.text = weaponName;
			// Fraction of reloadTime elapsed since lastReload, capped at 1; clients set lastReload
			// themselves in ReloadingGuided, so their bar animates too.
			hudWeapon.reloadBar.sliderValue = Mathf.Min(1,(Time.time-lastReload)/reloadTime);
			
			UpdateLock();
		}
	}

	}
	
	/// <summary>
	/// Runs on every peer. It matches the launched missile by its network view ID among all objects
	/// tagged "Missile", then spawns a local trail at its TrailLoc child and points the trail's
	/// mockParent at it.
	/// </summary>
	[RPC]
	public void  AddMissileTrail ( NetworkViewID transformViewID, float delay  ){
	
		//Instantiates the missile trail behind the missile
		if(missileTrail){
		
			GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
			for(int i = 0, len = missiles.Length; i < len; i++)
				if(((NetworkView) missiles[i].GetComponent(typeof(NetworkView))).viewID == transformViewID){
					Transform ml = missiles[i].transform.Find("TrailLoc");
					Transform clone = (Transform)Instantiate(missileTrail, ml.position, ml.rotation);
					((TrailControl)(clone.GetComponent(typeof(TrailControl)))).mockParent = ml;
				}
		}
		
	}
	
	/// <summary>
	/// Sets the count to maxMissiles on every peer, including this one, and leaves the reloading
	/// flag and timer unchanged.
	/// </summary>
	public void  InstantReloadAmmo (){
		networkView.RPC("SetMissiles", RPCMode.All,maxMissiles);
	}
	
	[RPC]
	public void  SetMissiles ( int num  ){
		loadedMissiles = num;
	}
	
	[RPC]
	public void  ReloadingGuided ( bool val  ){
		// Receiving peers restart their own reload timer here, because lastReload is not sent over
		// the network.
		reloading = val;
		if (val)
			lastReload = Time.time;
	}
	
	public int GetMissiles (){
		return loadedMissiles;
	}
	
}
