using UnityEngine;

/// <summary>
/// Single-shot guided missile launcher: one missile, then reloadTime seconds before it can fire
/// again. Also sets the HUD ammo and reload bar.
/// </summary>
public class TVMissile: MonoBehaviour{
	
	public Transform missilePrefab;
	public Transform muzzle;
	
	public PlayerControls controls;
	public PlayerController controller;
	
	public float reloadTime = 20f;
	public int initSpeed = 100;
	
	public Texture crosshairTextureInside;
	public Texture crosshairTextureOutside;
	public int[] crosshairIndexes;
	public int[] missileIndexes;
	private CrosshairController crosshairControl;
	
	private float lastReload;
	public bool reloading; // If still reloading from last shot
	
	public bool armed; // Toggle to select whether or not controls should be active
	
	private GunnerControls gunControls;
	
	public Camera myCam;
	private Camera thirdCam;
	
	// Missile owner
	private PlayerManager pMan;
	private PlayerData data;
	public string weaponName = "TV Guided Missile";
	
	public HUDWeapon hudWeapon;
	
	private float reloadingAlpha;
	private float reloadFadeTime = 1.0f;
	private bool reloadFadeOut = true;
	public Transform TVTrail; // The particles generated at missile
	
	public bool missileDeployed;
	public Camera TVcam;
	
	// Sound effect
	public AudioEffect audioEffect;
	private AudioStore audioStore;
	
	// Use this for initialization
	public void Start () {
		gunControls = (GunnerControls)transform.GetComponent(typeof(GunnerControls));
		if(!myCam) myCam = (Camera)(transform.Find("SeatCam")).GetComponent(typeof(Camera));
		thirdCam = (Camera)(transform.root.FindChild("ThirdCam")).GetComponent(typeof(Camera));
		// Set up player information for missile owner
		pMan = (PlayerManager)(GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)));
		TeamUI teamUI = (TeamUI)(GameObject.Find("TeamUI").GetComponent(typeof(TeamUI)));
		hudWeapon = teamUI.hudWeapon;
		crosshairControl = teamUI.crosshairController;
		
		missileDeployed = false;
		
		// Load reload time
		lastReload = Time.time-reloadTime;
		
		audioStore = (AudioStore)(GameObject.Find("AudioStore").GetComponent(typeof(AudioStore)));
	}
	
	// Instantly reload the ammo
	public void InstantReloadAmmo(){
		networkView.RPC("SetReloading",RPCMode.All,false);
	}
	
	public void IsArmed(){
		controller.IsArmedReturn(armed);
	}
	
	[RPC]
	public void SetReloading(bool val){
		reloading = val;
	}
	
	// Toggle the armed state
	public void ToggleArmed(){
		// If turning armed on, move gun camera to the muzzle location, turn ship gun off
		if(!armed){
			// Parenting to the muzzle and then zeroing position and rotation copies the muzzle's
			// pose; the camera is then reparented to the launcher so it keeps that pose but no
			// longer follows the muzzle.
			myCam.transform.parent = muzzle;
			myCam.transform.localPosition = new Vector3(0,0,0);
			myCam.transform.localRotation = Quaternion.identity;
			myCam.transform.parent = transform;
			gunControls.enabled = false;
		}else{
			// Match the camera transform with the gun parent transform first
			myCam.transform.parent = transform;
			myCam.transform.localPosition = ((GameCamera)myCam.GetComponent(typeof(GameCamera))).localStartPos;
			myCam.transform.localRotation = ((GameCamera)myCam.GetComponent(typeof(GameCamera))).localStartRot;
			gunControls.enabled = true;
		}
		((GameCamera)myCam.GetComponent(typeof(GameCamera))).localCurrentPos = myCam.transform.localPosition;
		((GameCamera)myCam.GetComponent(typeof(GameCamera))).localCurrentRot = myCam.transform.localRotation;
		// Armed flips only after the camera is moved, so the branch above tests the old state.
		armed = !armed;
		if(!thirdCam.enabled) TurnOnCrosshair();
	}
	
	public void TurnOnCrosshair(){
		if(controller.enabled && armed) crosshairControl.ActivateCrosshair(crosshairIndexes);
	}
	
	// Used to manually turn off crosshair for the missile when changing weapons
	public void TurnOffCrosshair(){
		// An empty index list clears every crosshair element.
		crosshairControl.ActivateCrosshair(new int[0]);
	}
	
	public bool IsReloading(){
		return reloading;
	}
	
	public void FixedUpdate () {
		// Only do stuff on server
		if(Network.isServer){
			// Fires only when not reloading, which is at most once per reloadTime.
			if(controls.fire1 && !reloading && armed){
				Transform missile = (Transform) Network.Instantiate(missilePrefab, muzzle.position, muzzle.rotation, 0);
				missile.rigidbody.velocity = transform.root.rigidbody.velocity+transform.root.forward*initSpeed;
				((TVControl)(missile.GetComponent(typeof(TVControl)))).gunControls = gunControls;
				((TVControl)(missile.GetComponent(typeof(TVControl)))).missileLauncher = this;
				((Projectile)(missile.GetComponent(typeof(Projectile)))).owner = controller.player;
				((Projectile)(missile.GetComponent(typeof(Projectile)))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
				missileDeployed = true;
				// The owner data is looked up on every shot because later reload handling reads
				// it.
				if(controller) data = pMan.LookupPlayerWithoutTeam(controller.player);
				// Code for human player, non-bots
				if(!data.bot){ // Only enable control if it is human player
					((TVControl)(missile.GetComponent(typeof(TVControl)))).controls = controls;
					if(Network.player != data.player){ // If server and gunner are different
						missile.networkView.RPC("EnableMissileCam",data.player);
					}else{ // If server and gunner are same, do server command directly
						((TVControl)(missile.GetComponent(typeof(TVControl)))).EnableMissileCam();
					}
				}else{
					((TVControl)(missile.GetComponent(typeof(TVControl)))).botControlled = true;
					// Bot launchers need a BotGunner on the same object to supply the target.
					Transform target = ((BotGunner)(GetComponent(typeof(BotGunner)))).GetTarget();
					((TVControl)(missile.GetComponent(typeof(TVControl)))).botTarget = target;
				}
				lastReload = Time.time;
				reloading = true;
				if(!data.bot){ // If not a bot
					if(Network.player != data.player){ // If server and gunner are different
						this.networkView.RPC("ReloadingTV",data.player,reloading);
					}else{ // If server and gunner are same, do server command directly
						ReloadingTV(reloading);
					}
				}
				
				// Send command to clients to make trail appear for this specific missle
				networkView.RPC("AddTVTrail",RPCMode.All,missile.networkView.viewID);
				
				// Crosshair
				if(controller.enabled && armed) crosshairControl.ActivateCrosshair(missileIndexes);
				
				// Play sound effect
				if(audioStore){
					int soundIndex = (int)audioEffect;
					audioStore.networkView.RPC("ClientSoundEffect",RPCMode.All,soundIndex,muzzle.position,muzzle.rotation);
				}
			}
			// When reload ends, only human owners are told; bots need no camera or display update.
			if(reloading){
				if((Time.time-lastReload)>=reloadTime){
					reloading = false;
					if(!data.bot){ // If not a bot
						if(Network.player != data.player){ // If server and gunner are different
							this.networkView.RPC("ReloadingTV",data.player,reloading);
						}else{ // If server and gunner are same, do server command directly
							ReloadingTV(reloading);
						}
					}
				}
			}
		}
		
		// Confirm player is set to HUD weapon and armed
		if( controller.enabled && armed){
			// Ammo reads 000 while reloading and 001 when ready, with a max of 001.
			hudWeapon.ammo.text = string.Format("{0:000}",(reloading) ? 0 : 1);
			hudWeapon.max.text = string.Format("{0:000}",1);
			hudWeapon.weaponName.text = weaponName;
			// The reload bar fills from 0 to 1 over reloadTime and is capped at 1.
			hudWeapon.reloadBar.sliderValue = Mathf.Min(1,(Time.time-lastReload)/reloadTime);
		}
	}
	
	[RPC]
	public void AddTVTrail(NetworkViewID transformViewID){
		if(TVTrail){ // Just in case this wasn't assigned
			// Add the trail to each missile, the same missle instance as the viewID
			GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
			foreach(GameObject m in missiles){
				if(((NetworkView)(m.GetComponent(typeof(NetworkView)))).viewID == transformViewID){
					Transform trailLoc = m.transform.Find("TrailLoc");
					Transform newTrail = (Transform)Instantiate(TVTrail,trailLoc.position,trailLoc.rotation);
					((TrailControl)(newTrail.GetComponent(typeof(TrailControl)))).mockParent = trailLoc;
				}
			}
		}
	}
	
	[RPC]
	public void ReloadingTV(bool val){
		reloading = val;
		if(reloading){
			myCam.enabled = false;
			lastReload = Time.time;
		}
	}
}
