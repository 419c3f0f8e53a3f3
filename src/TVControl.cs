using UnityEngine;

/// <summary>
/// Flight control for a guided missile: camera steering for a human, turning towards a target for a
/// bot.
/// </summary>
public class TVControl: MonoBehaviour{
	
	public PlayerControls controls;
	
	public float yawSpeed = 0.05f;
	public float pitchSpeed = 0.05f;
	public int thrustPower = 5000;
	public float maxSpeed = 150;
	
	private float spawnTime;
	
	public GunnerControls gunControls;
	
	private PlayerManager pMan;
	
	public TVMissile missileLauncher;
	
	public bool botControlled;
	public Transform botTarget;
	
	private float maxDegreesDelta = 0.1f;
	
	// Use this for initialization
	public void Start () {
		spawnTime = Time.time;
		pMan = (PlayerManager)(GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)));
	}
	
	[RPC]
	public void EnableMissileCam(){
		((Camera)((transform.Find("MissileCam")).GetComponent(typeof(Camera)))).enabled = true;
		((CurrentData)((GameObject.Find("CurrentData")).GetComponent(typeof(CurrentData)))).SetCurrentCam((Camera)((transform.Find("MissileCam")).GetComponent(typeof(Camera))));
	}
	
	public void FixedUpdate () {
		// Only do stuff on server
		if(Network.isServer){
			if(botControlled && botTarget){ // If bot, add thrust power and point towards target
				thrustPower = 5000;
				Quaternion targetRotation = Quaternion.LookRotation(botTarget.position-transform.position);
				// maxDegreesDelta 0.1 limits a bot missile to 0.1 degrees of turn per physics
				// step.
				transform.rotation = Quaternion.RotateTowards(transform.rotation,targetRotation,maxDegreesDelta);
				rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity,maxSpeed);
				// Speed is capped at maxSpeed and then pointed along the new facing, so the
				// missile flies where it faces without sliding sideways.
				rigidbody.velocity = rigidbody.velocity.magnitude*transform.TransformDirection(Vector3.forward);
			}
			rigidbody.AddRelativeForce(Vector3.forward*thrustPower);
			if(controls && !botControlled){
				float rollMult = controls.rollInput;
				// Yaw turns about the root's up axis, while pitch turns about the missile's own
				// right axis.
				Vector3 yawAxis = transform.root.TransformDirection(Vector3.up);
				transform.RotateAround(transform.position, yawAxis, rollMult*-1*yawSpeed);
				float pitchMult = controls.pitchInput; // 1 is up, -1 is down
				Vector3 pitchAxis = transform.TransformDirection(Vector3.right);
				transform.RotateAround(transform.position, pitchAxis, pitchMult*pitchSpeed);
			}
		}
	}
	
	// Return the controls when dies
	public void ReleaseControls(){
		// Enable plane cams if controls aren't null, also make sure to only enable gun if controls returned are valid
		if(gunControls && pMan && GetComponent(typeof(Projectile))){
			PlayerData pData = pMan.LookupPlayerWithoutTeam(((Projectile)GetComponent(typeof(Projectile))).owner);
			if(!pData.bot){ // If not a bot, sent command to change to gun cam
				// An RPC aimed at the sender's own NetworkPlayer is not used here; the host calls
				// the method directly instead.
				if(Network.player != pData.player){ // If server and gunner are different
					gunControls.networkView.RPC("EnableSeatCam",pData.player);
				}else{ // If server and gunner are same, do server command directly
					gunControls.EnableSeatCam();
				}
			}
		}
		if(Network.isServer){
			missileLauncher.missileDeployed = false;
		}
	}
}
