/*
 * Flies a networked ship: the server reads PlayerControls input each physics step and turns it
 * into forces and torques scaled by per-class tuning, while every peer updates engine and
 * disruptor particles and, on the owning ship, camera FOV and a speed marker. Hyperspace is a
 * charge meter run on the server: holding hyper fills it, releasing it or a cooldown drains it,
 * and a full meter calls TryHyper. UpdateSlider sends the charge and hyper flag by RPC to
 * UpdateHyperSlider, which is how clients learn the charge, the hyper state and its start and end
 * times. LeavingSector and EnteringSector start and cancel a self-destruct countdown that
 * FixedUpdate checks every step.
 */
using UnityEngine;
using System;

//we are going to need a rigidbody
[RequireComponent(typeof(Rigidbody))]

[System.Serializable]
public class PilotControls : MonoBehaviour
{
	//fighter yaw, thrust, pitch, rollspeeds
	public float yawSpeed;
	/// <summary>
	/// Force scale for forward thrust; reverse thrust is divided by 20 in ManualControls.
	/// </summary>
	public float thrustPower;
	public float pitchSpeed;
	public float rollSpeed;
	/// <summary>
	/// Used only by corvettes, for both vertical and sideways forces.
	/// </summary>
	public float ascendSpeed;
	
	//All classes use the same script, allows for easy class switching as chracteristics may vary greatly
	public bool fighter;
	public bool corv;
	public bool frigate;
	public bool capital;
	
/// <summary>
/// ManualControls writes clamped and scaled axis values back into this object, not just reads them.
/// </summary>
public PlayerControls controls; //the pilot input script

public ParticleSystem[] engineEffects;
private Color hyperColor = new Color(0,0.8f,0.13f,0.17f);

	private Vector3 velo;
private float speed;
/// <summary>
/// Hard cap on rigidbody velocity magnitude in ManualControls, also the reference for engine
/// particle size and the pitch boost curve.
/// </summary>
public float maxSpeed = 80; //max speed


	//speed values
	private float lastSpeedUpdate;
	/// <summary>
	/// Shared by SetSpeedData and SetShipVector as the last sampled position.
	/// </summary>
	private Vector3 prevPos;
	/// <summary>
	/// Position at the last half-second speed sample, separate from prevPos so the per-step heading
	/// vector and the slower speed sample do not disturb each other.
	/// </summary>
	private Vector3 prevSpeedPos;
	
	
	/// <summary>
	/// Engine particle size at full speed, read from the first engine effect in Start.
	/// </summary>
	private float maxParticleSize;
	private Color engineDefaultColor;
	
	private float previousThrust;
	private float engineSmoothVelocity;
	private float engineLightVelocity;
	
	//hypering info
	public bool hypering;
	/// <summary>
	/// Charge from 0 to maxHyperCharge. Only the server changes it in FixedUpdate, and clients copy
	/// it from UpdateHyperSlider.
	/// </summary>
	private float hyperCharge;
	private float hyperChargeTime = 5;
	private float hyperSpeed = 1000;
	/// <summary>
	/// Charge added per physics step, derived in Start.
	/// </summary>
	private float hyperChargeRate;
	private float maxHyperCharge = 1;
	/// <summary>
	/// While true, the meter can only drain. It clears only when the charge reaches 0, so any
	/// interruption forces a full drain before charging can start again.
	/// </summary>
	private bool hyperCooldown;
	/// <summary>
	/// UpdateFOV treats hyperStart later than hyperEnd as being in hyperspace.
	/// </summary>
	public float hyperStart;
 	public float hyperEnd;
	/// <summary>
	/// Smoothing time in seconds for the FOV and engine particle SmoothDamp calls.
	/// </summary>
	private float hyperSmooth = 0.5f;
	private float cameraVelocity;
	
	//hyperslider UI value
	public UISlider hyperSlider;
	
	//self destruct info
	private UILabel leavingLabel;
	private float leaveTime;
	public bool outsideSector;
	private int selfDestructTime = 10;
	/// <summary>
	/// The countdown is inserted between this text and leavingTextPostTimer.
	/// </summary>
	private string leavingTextPreTimer = "You are leaving the Sector, turn back.\nSelf-Destruct in ";
	private string leavingTextPostTimer = " seconds....";
	
	private TargetInfo targetInfo;
	
	//Sector info
	public SectorControl currentSector;
	
	//pilot data
	public CurrentData currentData;

    public AudioSource[] hyperAudio;
    private float hyperDefaultPitch;
    private ShipInfo shipinfo;

	//hyperspace particle effect
	public ParticleSystem hyperEffect;
	public ParticleSystem[] hyperBeginEffects;
	
	//Raycast part
	private int layerMask;

	//pilot data stuff
	private PilotData pilotData;
	/// <summary>
	/// Displacement during the last physics step. Only its direction is used, to place the heading
	/// marker.
	/// </summary>
	private Vector3 shipVector;
	private float vectorTime;
	private float pilotXVelocity;
	private float pilotYVelocity;
	private float smoothTime = 0.05f;
	
	private float hyperInhibitModFriendly = 2f;
	private float hyperInhibitModEnemy = 4f;
		
	private Camera thirdCam;
	public ParticleSystem[] disruptorEffects;
	private float maxDisruptorSize;
	
	public ParticleSystem jumpEffect;
	
	public GameObject renderObject;
	public AudioSource hyperSoundEffect;
	float inputRange = 2; //keyboard controls are too responsive compared to pilotcontrols
	
	//Methods for Controlling Ship/differentiating each ship class
	//Momentum-based (object-fixed controls)*******************
	
    //initial settings for pilot controls
    public virtual void  Start()
	{
		// Both timers start now so the first speed sample measures from Start rather than from
		// time zero.
		lastSpeedUpdate = Time.time;
		vectorTime = Time.time;
	    speed = 0;
		
		// The first true flag wins, in the order fighter, corvette, frigate, capital. If none is
		// set, the values from the inspector stay.
		if ( fighter ) InitFighter();
		else if ( corv ) InitCorvette();
		else if ( frigate ) InitFrigate();
		else if ( capital ) InitCapital();
		
		if ( engineEffects.Length > 0 ) {
			maxParticleSize = engineEffects[0].startSize;
			engineDefaultColor = engineEffects[0].startColor;
		}
		
		if ( disruptorEffects.Length > 0 ) maxDisruptorSize = disruptorEffects[0].startSize;
		
		//raycast part
		layerMask = 1 << 8;
		layerMask = ~layerMask;
		
		
		// The UI paths must exist under this root object, or Find returns null and GetComponent
		// throws.
		hyperSlider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Hyper").GetComponent(typeof(UISlider)) as UISlider;		
		leavingLabel = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Target/Panel - Target/LeavingSector").GetComponent(typeof(UILabel)) as UILabel;
	
		pilotData = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Target/Panel - Target/PilotData").GetComponent(typeof(PilotData)) as PilotData;
		
		shipinfo = this.transform.GetComponent(typeof(ShipInfo)) as ShipInfo;

		// Charge time is chosen from ShipInfo's class, separately from the tuning flags above.
		ShipClass type = shipinfo.shipClass;
		
		if ( type == ShipClass.FIGHTER ) hyperChargeTime = 5;
		else if ( type == ShipClass.CORVETTE ) hyperChargeTime = 6;
		else if ( type == ShipClass.FRIGATE ) hyperChargeTime = 8;
		else if ( type == ShipClass.CAPITAL ) hyperChargeTime = 10;
		// The 0.02 matches a 0.02 s fixed step, so a full charge then takes hyperChargeTime
		// seconds: a fighter gains 0.02 / 5 = 0.004 per step, and 250 steps make 5 s.
		hyperChargeRate = maxHyperCharge * 0.02f / hyperChargeTime;
		
		currentData = GameObject.Find("CurrentData").GetComponent(typeof(CurrentData)) as CurrentData;
		targetInfo = GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo)) as TargetInfo;
		
		//assign default pitch for min
		hyperDefaultPitch = hyperAudio[0].pitch;
		
		foreach ( AudioSource audio in hyperAudio )
				audio.volume = PlayerPrefs.GetFloat("Sound", 1);
	
	hyperStart = Time.time-hyperSmooth;
			
		// The meter starts full with no cooldown, so the first server step either jumps at once if
		// hyper is held or starts draining.
		hyperCharge = maxHyperCharge;
		if ( shipinfo.myShip ) hyperSlider.sliderValue = 1;
		
		if ( transform.root.FindChild("ThirdCam") ) thirdCam = transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera)) as Camera;
	
	}

	public virtual void ActivateHyperCooldown(){
		hyperCooldown = true;
	}

	/// <summary>
	/// Hyperspace exit from a sector only drops currentSector and starts no countdown. The warning
	/// label shows only when an enabled PlayerController is attached.
	/// </summary>
	public virtual void LeavingSector() {
		if ( !hypering ) {
			leaveTime = Time.time;
			outsideSector = true;
		 	if ( GetComponent(typeof(PlayerController)) && (GetComponent(typeof(PlayerController)) as PlayerController).enabled ) 
				leavingLabel.gameObject.SetActive(true);			
		} 
		else currentSector = null;
	}

	/// <summary>
	/// A null sector is accepted; UpdateHyperSlider uses it to clear the sector when a jump starts.
	/// </summary>
	public virtual void EnteringSector(SectorControl sector) {
		outsideSector = false;
		currentSector = sector;
		if ( leavingLabel && GetComponent(typeof(PlayerController)) && (GetComponent(typeof(PlayerController)) as PlayerController).enabled ) 
			leavingLabel.gameObject.SetActive(false);
	}
	
	//SHIP CLASSES******************************************
	public virtual void InitFighter() {
		// Light fighter tuning. Fighters get no ascend force in ManualControls.
		this.rigidbody.mass = 50;
		this.rigidbody.drag = 0.5f;
		this.rigidbody.angularDrag = 1.25f;
		yawSpeed = 500;
		thrustPower = 9000;
		pitchSpeed = 200;
		rollSpeed = 800;
		maxSpeed = 100;
	}
	
	public virtual void InitCorvette() {
		this.rigidbody.mass = 200;
		this.rigidbody.drag = 0.5f;
		this.rigidbody.angularDrag = 0.5f;
		yawSpeed = 5000;
		thrustPower = 50000;
		pitchSpeed = 2000;
		rollSpeed = 1500;
		ascendSpeed = 4000;
		maxSpeed = 60;
	}
	
	public virtual void InitFrigate() {
	   	this.rigidbody.mass = 8000;
		this.rigidbody.drag = 0.5f;
		this.rigidbody.angularDrag = 0.5f;
		yawSpeed = 250000;
		thrustPower = 280000;
		pitchSpeed = 100000;
		rollSpeed = 25000;
		ascendSpeed = 50000;
		maxSpeed = 40;
	}
	
	public virtual void InitCapital() {
	   	this.rigidbody.mass = 10000;
		this.rigidbody.drag = 1f;
		this.rigidbody.angularDrag = 0.5f;
		yawSpeed = 2000000;
		thrustPower = 300000;
		pitchSpeed = 1500000;
		rollSpeed = 500000;
		ascendSpeed = 100000;
		maxSpeed = 35;
	}
	
	//end ship classes *************************************
	
    [RPC]
	public virtual void SetSpeed(int spd) {
		speed = spd;
	}

	//UpdateShipData Method******************
	public virtual void UpdatePilotData() {
	Camera current = currentData.GetCurrentCam();
			if ( current != thirdCam ) {
			pilotData.gameObject.SetActive(true);
			// Aims at a point 1000 units ahead along the ship's last step of movement, as seen
			// from the current camera.
			Vector3 toTarget = transform.position + shipVector.normalized * 1000 - current.transform.position;
				
			Vector3 forward = current.transform.TransformDirection(Vector3.forward);
			
			float dot = Vector3.Dot(forward, toTarget);
			
			// When the point is behind the camera, the marker stays active but is neither moved
			// nor updated.
			if ( dot > 0 ) {
			Vector3 convertedPosition = current.WorldToScreenPoint(this.transform.position + shipVector.normalized*1000);
			convertedPosition.x -= current.GetScreenWidth()/2;
			
			convertedPosition.y -= current.GetScreenHeight()/2;
    			
			// Centers the screen point and scales it so y runs from -1 to 1 and x from minus to
			// plus the aspect ratio. On 1920x1080, screen x 1440 becomes 480, then
			// 480/1920*2*1920/1080 = 0.89.
			float newXPos = convertedPosition.x / current.GetScreenWidth() * 2 * current.GetScreenWidth() / current.GetScreenHeight();
			
			float newYPos = convertedPosition.y / current.GetScreenHeight() * 2;
    		
			Vector3 pilotPos = pilotData.gameObject.transform.position;
			pilotPos.x = Mathf.SmoothDamp(pilotPos.x, newXPos, ref pilotXVelocity, smoothTime);
			pilotData.gameObject.transform.position = pilotPos;
			pilotPos = pilotData.gameObject.transform.position;
			pilotPos.y = Mathf.SmoothDamp(pilotPos.y, newYPos, ref pilotYVelocity, smoothTime);
			pilotData.gameObject.transform.position = pilotPos;
			
			// The cast truncates the value, so 45.9 is shown as 45.
			int roundedSpeed = (int) speed;
			
			pilotData.speed.text = roundedSpeed + "";
			
			}
		} else pilotData.gameObject.SetActive(false);
	}
	
	//For getting speed when ship is not local
	public virtual void SetSpeedData() {
		
		//check every tenth of a second for speed
		if ( Time.time - lastSpeedUpdate > .1f ) {

			// Average speed over the sample window. Moving 5 units over 0.12 s gives about 41.7.
			float distance = Vector3.Distance(prevPos, this.transform.position);
			speed = distance / ( Time.time - lastSpeedUpdate );
			lastSpeedUpdate = Time.time;
			prevPos = this.transform.position;
		}
	}
	
	//For getting speed when ship is local
	public virtual void SetShipVector() {
		
		// Refreshed every physics step and used as the heading for UpdatePilotData.
		shipVector = this.transform.position - prevPos;
		prevPos = this.transform.position;
		
		//check every half second for speed
		if ( Time.time - lastSpeedUpdate > .5 ) {		
			
			float distance = Vector3.Distance(prevSpeedPos, this.transform.position);
			speed = distance / ( Time.time - lastSpeedUpdate );
			lastSpeedUpdate = Time.time;
			prevSpeedPos = this.transform.position;
		}

	}
	
	//updates hyper slider UI value
    [RPC]
	public virtual void UpdateHyperSlider(float val, bool hyper) {
		
		hypering = hyper;
		//make sure full charged ships that start hypering accross the network dont go up past their max
		if ( !Network.isServer ) hyperCharge = val;
		
		if ( shipinfo && shipinfo.myShip ) {
			hyperSlider.sliderValue = val;
			if ( hyper ) {
				// Starting a jump on the owning ship clears the sector, which also cancels any
				// countdown and hides the warning, and drops target information.
				EnteringSector(null);
				targetInfo.ResetAll();
			}
		}
		
		if ( hyper ) {
			// Every peer stamps hyperStart and plays the jump effects when the broadcast says
			// hyper is on.
			hyperStart = Time.time;
			if ( jumpEffect ) jumpEffect.Play();
			if ( hyperSoundEffect ) hyperSoundEffect.Play();
		} else {
			hyperEnd = Time.time;
		}
		
		// Pitch rises with charge: full charge adds 2 to the default pitch.
		foreach ( AudioSource audio in hyperAudio )
			audio.pitch = hyperDefaultPitch + val*2;
		
		
	}

	public virtual void CheckSelfDestruct() {
		if ( outsideSector ) {
			// After selfDestructTime seconds outside a sector, only the server destroys the ship,
			// and collectors are spared. Every peer then ends the countdown and hides the label.
			if ( Time.time - leaveTime > selfDestructTime ) {
				if ( Network.isServer ) {
					if ( shipinfo.shipType != ShipType.COLLECTOR )
						(this.transform.GetComponent(typeof(ShipInfo)) as ShipInfo).SelfDestruct();
				
				}
				outsideSector = false;
				leavingLabel.gameObject.SetActive(false);
			} else leavingLabel.text = leavingTextPreTimer + string.Format ("{0:0.0}", (selfDestructTime - (Time.time - leaveTime)) ) + leavingTextPostTimer;
			
		} 
		
	}
	

	public virtual void FixedUpdate() {		
		
		// The countdown is checked before any movement this step.
		CheckSelfDestruct();
		
		// This runs on every peer, so speed and heading stay current even where physics is not
		// driven here.
		SetShipVector();
		
		if ( renderObject ) {
			// Hides this ship when the ship owning the active camera (not MainCam) is in a sector
			// that differs from this ship's. A viewer with no sector sees everything.
			if ( currentData != null && currentData.GetCurrentCam() && currentData.GetCurrentCam().name != "MainCam"
			 && currentData.GetCurrentCam().transform.root.GetComponent(typeof(PilotControls)) && ( currentData.GetCurrentCam().transform.root.GetComponent(typeof(PilotControls)) as PilotControls ).currentSector 
			 &&	( currentData.GetCurrentCam().transform.root.GetComponent(typeof(PilotControls)) as PilotControls ).currentSector != currentSector ) renderObject.SetActive(false);
			else renderObject.SetActive(true);
		}
				
		// Only the server changes the charge and drives the rigidbody.
		if ( Network.isServer ) {
			
						
			if ( !hypering ) {
			// Releasing hyper, or any cooldown, drains the meter. Draining sets the cooldown, so a
			// partial charge must fall to 0 before recharging.
			if ( !controls.hyper || hyperCooldown ) {
				
				if ( hyperCharge > 0 ) {
					hyperCooldown = true;
					
					float modInhibit = 1;
					// On discharge, an inhibitor in the ship's own team list slows the drain
					// fourfold, and one in the other team's list speeds it up twofold. The charge
					// branch below applies the same team lists the other way around.
					// Outside every sector (before the first sector's trigger, or in hyperspace) no inhibitor acts.
					if ( !currentSector ) {}
					else if ( ( currentSector.inhibitTeam1.Count > 0 && shipinfo.team == 1 ) || ( currentSector.inhibitTeam2.Count > 0 && shipinfo.team == 2 ) )
						modInhibit = hyperInhibitModEnemy;
					else if ( ( currentSector.inhibitTeam1.Count > 0 && shipinfo.team == 2 ) || ( currentSector.inhibitTeam2.Count > 0 && shipinfo.team == 1 ) )
						modInhibit = 1/hyperInhibitModFriendly;
					
					// Without inhibitors the drain is one third of the charge rate, so a full
					// fighter meter empties in 15 s at a 0.02 s step.
					hyperCharge -= hyperChargeRate / ( 3 * modInhibit );
					
					if ( hyperCharge <= 0 ) {
						hyperCharge = 0;
						hyperCooldown = false;
					}
				
					if ( hyperEffect && hyperEffect.isPlaying ) networkView.RPC("HyperEffect", RPCMode.All, false);
					UpdateSlider();
				}
			} else {
				
				// A full meter with hyper held tries to jump every step. TryHyper always sets the
				// cooldown, so a failed try starts a drain.
				if ( hyperCharge == maxHyperCharge ) TryHyper();
				else if ( !hyperCooldown ) {
					
					if ( hyperEffect && !hyperEffect.isPlaying ) networkView.RPC("HyperEffect", RPCMode.All, true);
					
					float modInhibit = 1;
					if ( !currentSector ) {}
					else if ( ( currentSector.inhibitTeam1.Count > 0 && shipinfo.team == 2 ) || ( currentSector.inhibitTeam2.Count > 0 && shipinfo.team == 1 ) )
						modInhibit = hyperInhibitModFriendly;
					else if ( ( currentSector.inhibitTeam1.Count > 0 && shipinfo.team == 1 ) || ( currentSector.inhibitTeam2.Count > 0 && shipinfo.team == 2 ) )
						modInhibit = 1/hyperInhibitModEnemy;
					
					// For example, with an inhibitor in the other team's list, the fighter gains
					// 0.004 * 2 = 0.008 per step.
					hyperCharge += hyperChargeRate * modInhibit;
					
					if ( hyperCharge > maxHyperCharge ) hyperCharge = maxHyperCharge;
					
				
				}
				// Broadcast after any jump attempt, so a successful TryHyper sends hyper = true to
				// all peers in the same step.
				UpdateSlider();
			}
			}
	
			if ( hypering ) HyperControls();
			else ManualControls();
		}
		
		if ( shipinfo && shipinfo.myShip ) {
			UpdateFOV();
			UpdatePilotData();
			
			// Shake magnitude is set while hyperspacing and not reset here.
			if ( hypering == true ) shipinfo.shakeMagnitude = 40;
			
		}

		if ( engineEffects.Length > 0 ) UpdateEngineEffects();
		
		
	}
	
	public virtual void UpdateEngineEffects() {
		
		// Engine particles scale with speed up to their size at Start. For a fighter at 50 of 100,
		// the target is half size.
		float targetParticleSize = Mathf.Min( (speed/maxSpeed)*maxParticleSize, maxParticleSize); 
		
		foreach ( ParticleSystem p in engineEffects )
		p.startSize = Mathf.SmoothDamp(p.startSize, targetParticleSize, ref engineSmoothVelocity, hyperSmooth);
	
		// Disruptor particles grow linearly with the charge.
		float targetDisruptorSize = (hyperCharge / maxHyperCharge)*maxDisruptorSize;
		
		foreach ( ParticleSystem p in disruptorEffects ) 
		p.startSize = targetDisruptorSize;
	}

	
	public virtual void DisruptHyperCharge() {
		// Jumps the meter to full with the cooldown on, so the server then drains it from full
		// before any new charge.
		hyperCharge = maxHyperCharge;
		hyperCooldown = true;
	}
	
	public virtual void UpdateSlider() {
		networkView.RPC("UpdateHyperSlider", RPCMode.All, hyperCharge, hypering);
	}

	public virtual void SetHyperCharge(float charge) {
		hyperCharge = charge;
	}
	
    public virtual float GetHyperCharge() {
		return hyperCharge;
	}
	
    public virtual float GetMaxHyperCharge() {
		return maxHyperCharge;
	}

	//returns if pilot was able to hyperspace
	public virtual bool TryHyper() {
    	
		// Casts an unlimited ray straight ahead. The jump succeeds only if a sector collider lies
		// on it.
		Vector3 forward = this.transform.TransformDirection(Vector3.forward);
		
		bool notTooClose = false;
		float distToSector = -1f;
		float distToNode = -1f;
		float dist;
        RaycastHit[] hits = null;
        hits = Physics.RaycastAll(transform.position, forward);
         
        foreach ( RaycastHit h in hits ) 
			if ( (h.collider.transform.GetComponent(typeof(SectorControl)) as SectorControl )) {
				notTooClose = true; //raycast cant start inside a sector
			}

		
		if ( notTooClose ) { 
			hypering = true;
			outsideSector = false;
			// Missiles locked on this ship lose their target when it jumps.
			GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
			
			foreach ( GameObject missile in missiles ) {
				MissileControl control = missile.GetComponent(typeof(MissileControl)) as MissileControl;
				if ( control && control.missileTarget == this.transform ) control.missileTarget = null;
			}
		}
		hyperCooldown = true;
		return hypering;
		
	}

	//turns hyper particle effect on/off
    [RPC]
	public virtual void HyperEffect(bool start)
	{
		if ( start ) hyperEffect.Play();
		else hyperEffect.Stop();
	}
	
	public virtual void UpdateFOV() {

		float targetFOV = currentData.defaultFOV;
		 
        if(hyperStart > hyperEnd)
           targetFOV = currentData.hyperFOV;

		foreach ( Camera cam in transform.GetComponentsInChildren<Camera>() )
			cam.fieldOfView = Mathf.SmoothDamp( cam.fieldOfView, targetFOV, ref cameraVelocity, hyperSmooth);

	}
	
	//Sets controls when hyperspacing
	public virtual void HyperControls() {
		// Sets velocity directly to 1000 along the nose every step, bypassing maxSpeed, and stops
		// all rotation, so the ship cannot turn in hyperspace.
		this.rigidbody.velocity = hyperSpeed * this.transform.TransformDirection(Vector3.forward);
		this.rigidbody.angularVelocity = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	//Sets controls for standard flight
	public virtual void ManualControls() {
		float maxCap = 1;
		float pitchCap = 1;
		float yawCap = 1;
		float rollCap = 1;
		
		// The clamped values are written back to controls, so other readers see the limited input.
		controls.yawInput = Mathf.Clamp( controls.yawInput, -1, 1); 
		controls.rollInput = Mathf.Clamp( controls.rollInput, -1, 1);
		controls.pitchInput = Mathf.Clamp( controls.pitchInput, -1, 1); 
		controls.thrustInput = Mathf.Clamp( controls.thrustInput, -1, 1); 
		
		
		// Fighters and corvettes then get double turn input, from -2 to 2.
		if ( shipinfo.shipClass == ShipClass.FIGHTER || shipinfo.shipClass == ShipClass.CORVETTE ) {
			controls.yawInput = controls.yawInput * inputRange;
			controls.rollInput = controls.rollInput * inputRange;
			controls.pitchInput = controls.pitchInput * inputRange;
		}
		
		//robo ship controls
		if ( controls.thrustInput < 0 ) maxCap = 20;
		
		// Reverse thrust uses 1/20 of the forward force: a fighter gets 450 instead of 9000.
		this.rigidbody.AddRelativeForce( Vector3.forward * controls.thrustInput * thrustPower/maxCap );
		
		//speed modifier
		float speedModifier = this.rigidbody.velocity.magnitude;
		
		Transform shipTransform = this.transform;
		
		//speed modifier (max speed)
		pitchCap = Mathf.Max(3 - Mathf.Abs( maxSpeed*0.6f - speed ) / (maxSpeed*0.4f ), 1);
		
		if ( shipinfo.shipClass == ShipClass.CORVETTE ) {
			this.rigidbody.AddRelativeForce( Vector3.up * controls.ascend * ascendSpeed);
			this.rigidbody.AddRelativeForce( Vector3.right * controls.strafe * ascendSpeed);
		}
		
		this.rigidbody.AddRelativeTorque( Vector3.up * controls.yawInput * yawCap * yawSpeed);
		this.rigidbody.AddRelativeTorque( Vector3.forward * controls.rollInput * rollCap * rollSpeed);
		this.rigidbody.AddRelativeTorque( Vector3.right * controls.pitchInput * pitchCap * pitchSpeed);
		// The clamp runs after the forces are added, so velocity never stays above maxSpeed for
		// more than one step.
		this.rigidbody.velocity = Vector3.ClampMagnitude(this.rigidbody.velocity, maxSpeed);		
	}
	
	public virtual void EnterSector() {
		
	}
	public virtual void OnDrawGizmos() {
		Gizmos.color = Color.red;
		
		Gizmos.color = Color.green;

		
		Gizmos.color = Color.yellow;
		
		Gizmos.color = Color.cyan;

		if ( currentData && currentData.GetCurrentCam() ) {
			Camera current = currentData.GetCurrentCam();
		
		}
	}
	
	public virtual void Main() {

	}
	
}
