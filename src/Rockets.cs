using UnityEngine;

/// <summary>
/// Twin-muzzle rocket launcher: fires from alternating muzzles, holds maxRockets, and reloads all
/// at once when empty. Firing and reloading run only on the server; clients get counts by RPC.
/// </summary>
public class Rockets: MonoBehaviour{
	
	public Transform rocketPrefab;
	public Transform muzzle1;
	public Transform muzzle2;
	
	public PlayerControls controls;
	public PlayerController controller;
	
	public int maxRockets = 4;
	public float reloadTime = 4f; // 4sec for now
	public int rocketSpeed = 50; // 50m/s
	public float fireRate = 0.5f; // 2 RPS
	
	public Texture crosshairTexture;
	
	private int loadedRockets = 4;
	private float lastReload;
	private bool fireMuzzle1 = true; // switch between muzzles each shot
	
	private bool reloading;
	private float lastFire;
	
	private Camera thirdCam;
	
	public bool active; //Toggle this to enable/disable gun
	public bool armed; // Toggle to select whether or not controls should be active
	
	public Transform rocketTrail;
	// Use this for initialization
	public void Start () {
		// The field starts at 4, so this keeps the magazine matching maxRockets when the inspector
		// changes it.
		loadedRockets = maxRockets;
		thirdCam = ((Camera)(transform.root.FindChild("ThirdCam")).GetComponent(typeof(Camera)));
	}
	
	// Toggle the armed state
	public void ToggleArmed(){
		armed = !armed;
	}
	
	public bool IsReloading(){
		return reloading;
	}
	
	public void OnGUI(){
		// Draws the ammo panel only for the controlling player while armed.
		if( controller.enabled && armed){
			GUILayout.Space(Screen.height*2/3);
			GUILayout.BeginHorizontal();
			GUILayout.Space(Screen.width*3/4);
			GUILayout.BeginVertical();
			GUILayout.Label("ROCKET LAUNCHER");
			GUILayout.Label("ROCKETS: "+loadedRockets+"/"+maxRockets);
			if(reloading) GUILayout.Label("RELOADING");
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			// The crosshair is drawn only in first-person view; its width is used for both sides,
			// so it is always square.
			if(!thirdCam.enabled) GUI.DrawTexture(new Rect(Screen.width/2 - crosshairTexture.width/2,Screen.height/2 - crosshairTexture.width/2,crosshairTexture.width,crosshairTexture.width),crosshairTexture,ScaleMode.ScaleToFit,true,0);
		}
	}
	
	public void FixedUpdate () {
		// Only do stuff on server
		if(Network.isServer){
			if(armed){
				if(controls.fire1 || controls.fire2){
					// With fireRate 0.5 at most one rocket leaves every half second, whichever
					// muzzle fires.
					if((Time.time-lastFire)>=fireRate){
						if(loadedRockets>0){ // Check to make sure rockets are there to fire
							lastFire = Time.time;
							Transform muzzle = null;
							if(fireMuzzle1){
								muzzle = muzzle1;
								fireMuzzle1 = false;
							}else{
								muzzle = muzzle2;
								fireMuzzle1 = true;
							}
							Transform rocket = (Transform) Network.Instantiate(rocketPrefab, muzzle.position, muzzle.rotation, 0);
							// The launching ship's velocity is added so rockets don't lag behind a
							// moving ship.
							rocket.rigidbody.velocity = transform.root.rigidbody.velocity+transform.forward*rocketSpeed;
							// Set owner for friendly fire
							((RocketCollision)(rocket.GetComponent(typeof(RocketCollision)))).rocketOwner = controller.player;
							((RocketCollision)(rocket.GetComponent(typeof(RocketCollision)))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
							loadedRockets--;
							// Clients get the new count so their ammo display stays in step with
							// the server.
							networkView.RPC("SetRockets",RPCMode.Others,loadedRockets);
							// Sent to All so the server also builds its own trail.
							networkView.RPC("AddRocketTrail",RPCMode.All,rocket.networkView.viewID);
						}
					}
				}
				
				// Reload begins only when the magazine is fully empty; a partly spent magazine
				// never refills.
				if(loadedRockets == 0 && !reloading){ // Reload rockets if out of rockets
					lastReload = Time.time;
					reloading = true;
					networkView.RPC("ReloadingRockets",RPCMode.Others,reloading);
				}
				if(reloading){
					// Example: reloadTime 4 and empty at t=10 gives a full magazine at t=14.
					if((Time.time-lastReload)>=reloadTime){
						loadedRockets = maxRockets;
						reloading = false;
						networkView.RPC("SetRockets",RPCMode.Others,loadedRockets);
						networkView.RPC("ReloadingRockets",RPCMode.Others,reloading);
					}
				}
			}
		}
	}
	
	[RPC]
	public void AddRocketTrail(NetworkViewID transformViewID){
		if(rocketTrail){ // Just in case this wasn't assigned
			// Add the trail to each missile, the same missle instance as the viewID
			GameObject[] missiles = GameObject.FindGameObjectsWithTag("Rocket");
			foreach(GameObject m in missiles){
				if(((NetworkView)(m.GetComponent(typeof(NetworkView)))).viewID == transformViewID){
					Transform trailLoc = m.transform.Find("TrailLoc");
					Transform newTrail = (Transform)Instantiate(rocketTrail,trailLoc.position,trailLoc.rotation);
					((TrailControl)(newTrail.GetComponent(typeof(TrailControl)))).mockParent = trailLoc;
				}
			}
		}
	}
	
	[RPC]
	public void SetRockets(int num){
		loadedRockets = num;
	}
	[RPC]
	public void ReloadingRockets(bool val){
		reloading = val;
	}
}
