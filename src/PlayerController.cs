/*
 * Reads local cInput axes and keys each frame and forwards changed control values into a
 * PlayerControls component, applying them locally and, on clients, also sending them to the server
 * by RPC. It also toggles a third-person camera, requests seat changes through the ship's
 * ShipInfo, switches weapons and triggers an ability. The server acts directly while clients send
 * RPCs. Weapon and ability scripts are driven by method name through MonoBehaviour.Invoke, so
 * those scripts must define methods with the invoked names.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
	
	public PlayerControls targetControls;
	/// <summary>
	/// When false, SendUserInput ignores incoming values and PlayerControls keeps its last ones.
	/// </summary>
	private bool listening = true;
	
	
	/// <summary>
	/// Current values are paired with last-frame copies so input is sent only when something
	/// changes, not every frame.
	/// </summary>
	private float thrustInput;
	private float lastThrustInput;
	private float yawInput;
	private float lastYawInput;
	private float rollInput;
	private float lastRollInput;
	private float pitchInput;
	private float lastPitchInput;
	private bool fire1;
	private bool lastFire1;
	private bool fire2;
	private bool lastFire2;
	private float ascend;
	private float lastAscend;
	private float strafeInput;
	private float lastStrafe;
	private bool hyper;
	private bool lastHyper;
	
	public int player;
	
	public MonoBehaviour weaponOne;
	public MonoBehaviour weaponTwo;
	
	public MonoBehaviour abilityScript;
	
	public bool isTurret;
	
	private bool seat1;
	private bool seat2;
	private bool seat3;
	private bool seat4;
	private bool seat5;
	private bool seat6;
	
	private Camera playerCam;
	/// <summary>
	/// True while third-person view is active and playerCam holds the camera to restore.
	/// </summary>
	private bool camSaved;
	
	/// <summary>
	/// Cleared in third-person view; then yaw, roll and pitch are sent as zero while the other
	/// controls still pass through.
	/// </summary>
	private bool sendControls = true;
	
	public virtual void SetListening (bool list) {
		listening = list;
	}
	
	public virtual void Update() {
		
		// Nothing here runs without a control target or with the cursor unlocked, including the
		// camera, seat, weapon and ability keys.
		if(targetControls && Screen.lockCursor) {
			//Input this frame
			if(isTurret)
			{
				rollInput = cInput.GetAxis("TurretYaw");
				pitchInput = cInput.GetAxis("TurretPitch");
			}
			else {
				thrustInput = cInput.GetAxis("Thrust");
				yawInput = cInput.GetAxis("Yaw");
				rollInput = cInput.GetAxis("Roll");
				pitchInput = cInput.GetAxis("Pitch");
				ascend = cInput.GetAxis("Ascend");
				strafeInput = cInput.GetAxis("Strafe");
				hyper = cInput.GetKey("Hyper");
			}
			
			fire1 = cInput.GetKey("Fire");
			
			// Holding thrust steady at 1.0 sends once, then nothing until the value moves.
			if(thrustInput != lastThrustInput || yawInput != lastYawInput || rollInput != lastRollInput || pitchInput != lastPitchInput || fire1 != lastFire1 || ascend != lastAscend || strafeInput != lastStrafe || hyper != lastHyper) {
				// The server applies the input directly; a client applies it locally and also
				// sends the same values to the server.
				if(networkView.viewID != NetworkViewID.unassigned && sendControls) {
					SendUserInput(yawInput, thrustInput, rollInput, pitchInput, fire1, ascend, hyper, strafeInput);
					if(!Network.isServer) {
						networkView.RPC("SendUserInput", RPCMode.Server, yawInput, thrustInput, rollInput, pitchInput, fire1, ascend, hyper, strafeInput);
					}
				}
				//For reverse controller compatibility
				else if(!sendControls) {
					// Third-person mode sends zero rotation, so the ship gets no yaw, roll or
					// pitch input while that camera is active.
					SendUserInput(0, thrustInput, 0, 0, fire1, ascend, hyper, strafeInput);
					if(!Network.isServer) {
						networkView.RPC("SendUserInput", RPCMode.Server, 0f, thrustInput, 0f, 0f, fire1, ascend, hyper, strafeInput);
					}
				}
			}
			
			// Saved after the send check, so the next frame compares against this frame's values.
			lastThrustInput = thrustInput;
			lastYawInput = yawInput;
			lastRollInput = rollInput;
			lastPitchInput = pitchInput;
			lastFire1 = fire1;
			lastAscend = ascend;
			lastStrafe = strafeInput;
			lastHyper = hyper;
			
			Camera[] cams = null;
			
			if(cInput.GetKeyDown("ThirdCam")) {
				//Toggle third person
				cams = transform.root.GetComponentsInChildren<Camera>();
				// Entering third person stores the first enabled camera that is not the MateCam's
				// current one as playerCam and disables it, then enables each camera named
				// ThirdCam and registers it with CurrentData.
				if(!camSaved) {
					sendControls = false;
					foreach(Camera cam in cams) {
						Camera mateCam = null;
						if(transform.root.GetComponent(typeof(MateCam))) {
							mateCam = ((MateCam)transform.root.GetComponent(typeof(MateCam))).GetCurrentCam();
						}
						if(cam.enabled && cam != mateCam) {
							playerCam = cam;
							cam.enabled = false;
							camSaved = true;
							break;
						}
					}
					foreach(Camera cam in cams) {
						if(cam.name == "ThirdCam") {
							cam.enabled = true;
							cam.transform.Find("SpaceParticles").gameObject.SetActive(true);
							((GameCamera)cam.GetComponent(typeof(GameCamera))).ResetPose();
							((CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData))).SetCurrentCam(cam);
						}
					}
					TurnOffCrosshair();
				}
				else {
					// Leaving third person restores playerCam, resumes full control sending and
					// disables the ThirdCam cameras again.
					playerCam.enabled = true;
					sendControls = true;
					((CurrentData)GameObject.Find("CurrentData").GetComponent(typeof(CurrentData))).SetCurrentCam(playerCam);
					foreach(Camera cam in cams) {
						if(cam.name == "ThirdCam") {
							cam.enabled = false;
							cam.transform.Find("SpaceParticles").gameObject.SetActive(false);
						}
					}
					camSaved = false;
					TurnOnCrosshair();
				}
			}
			
			//Change seats
			if(cInput.GetKeyDown("Seat1")) {
				TrySwitchSeats(0);
			}
			if(cInput.GetKeyDown("Seat2")) {
				TrySwitchSeats(1);
			}
			if(cInput.GetKeyDown("Seat3")) {
				TrySwitchSeats(2);
			}
			if(cInput.GetKeyDown("Seat4")) {
				TrySwitchSeats(3);
			}
			if(cInput.GetKeyDown("Seat5")) {
				TrySwitchSeats(4);
			}
			if(cInput.GetKeyDown("Seat6")) {
				TrySwitchSeats(5);
			}
			if(cInput.GetKeyDown("CycleSeat")) {
				// Find empty seats
				ShipInfo shipInfo = (ShipInfo)transform.root.GetComponent(typeof(ShipInfo));
				int curSeat = shipInfo.GetMySeat();
				// Steps forward from the current seat and wraps past the last one. With 4 seats
				// and current seat 2: i=1 checks seat 3; at i=2, 4 >= 4, so curSeat becomes -2 and
				// seat 0 is checked; i=3 checks seat 1. The own seat is never checked.
				for(int i=1;i<shipInfo.seats;i++) {
					if(curSeat + i >= shipInfo.seats) {
						curSeat -= shipInfo.seats;
					}
					if(shipInfo.IsSeatEmpty(curSeat+i)) {
						TrySwitchSeats(curSeat+i);
						break;
					}
				}
			}
			
			//Switch Weapons
			if(cInput.GetKeyDown("SwitchWeapons")) {
				//Check if beam fire 2 firing
				BeamCannon beamCannon = (BeamCannon)transform.GetComponent(typeof(BeamCannon));
				TVMissile tvMissile = (TVMissile)transform.GetComponent(typeof(TVMissile));
				// A BeamCannon that is firing or a TVMissile whose camera is disabled blocks the
				// switch; a missing component does not.
				if((!beamCannon || !beamCannon.IsFiring()) && (!tvMissile || tvMissile.myCam.enabled)) {
					if(!Network.isServer) {
						//Have to send to the server, then back
						networkView.RPC("SwitchWeapons", RPCMode.Server);
					}
					SwitchWeapons();
				}
			}
			
			if(cInput.GetKeyDown("Ability")) {
				// Unlike weapon switching, a client does not run the ability locally; only the
				// server does.
				if(!Network.isServer)
					networkView.RPC("ActivateAbility", RPCMode.Server);
				else
					ActivateAbility();
			}
		}

	}
	
	[RPC]
	public virtual void ActivateAbility() {
		if(abilityScript)
			abilityScript.Invoke("ActivateAbility", 0);
	}
	
	[RPC]
	public virtual void PlayerEnableAbility() {
		if(abilityScript)
			abilityScript.Invoke("PlayerEnable", 0);
	}
	
	/// <summary>
	/// Invoke discards return values, so this only triggers weaponOne's IsArmed and always returns
	/// false.
	/// </summary>
	public virtual bool SetWeaponOneArmed () {
		if(weaponOne) {
			weaponOne.Invoke("IsArmed", 0);
		}
		return false;
	}
	
	public virtual void IsArmedReturn (bool armed) {
		if(!armed) {
			//My weapons not trying to ready up, aint I great?
			if(weaponTwo) {
				//Secondary weapon is ready boys!  Lets roll!
				SwitchWeapons();
			}
		}
	}
	
	[RPC]
	public virtual void SwitchWeapons () {
		// Both weapons toggle together, so one that starts armed and one that starts unarmed swap
		// states.
		if(weaponOne && weaponTwo) {
			weaponOne.Invoke("ToggleArmed", 0);
			weaponTwo.Invoke("ToggleArmed", 0);
		}
	}
	
	public virtual void TurnOnCrosshair() {
		if(weaponOne)
			weaponOne.Invoke("TurnOnCrosshair", 0);
		if(weaponTwo)
			weaponTwo.Invoke("TurnOnCrosshair", 0);
	}
	
	public virtual void TurnOffCrosshair() {
		if(weaponOne)
			weaponOne.Invoke("TurnOffCrosshair", 0);
		if(weaponTwo)
			weaponTwo.Invoke("TurnOffCrosshair", 0);
	}
	
	public virtual void TrySwitchSeats(int seat) {
		int pid = ((PlayerManager)GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager))).GetLocalId();
		if(Network.isServer) {
			//Do it right now
			((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).SwitchSeats(seat, pid);
		}
		else {
			// Clients send the request over the ShipInfo object's NetworkView, not this
			// controller's.
			NetworkView view = (NetworkView)((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetComponent(typeof(NetworkView));
			view.RPC("SwitchSeats", RPCMode.Server, seat, pid);
		}
	}	
	
	[RPC]
	public virtual void SendUserInput (float y, float t, float r, float p, bool f1, float asc, bool hyp, float s) {
		if(listening) {
			targetControls.yawInput = y;
			targetControls.thrustInput = t;
			targetControls.rollInput = r;
			targetControls.pitchInput = p;
			if(!((PilotControls)transform.root.GetComponent(typeof(PilotControls))).hypering) {
				targetControls.fire1 = f1;
			}
			else
				targetControls.fire1 = false;
			targetControls.ascend = asc;
			targetControls.strafe = s;
			targetControls.hyper = hyp;
		}
	}
}
