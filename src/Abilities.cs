/*
 * Three ship abilities and a sector structure, all decided on the server and spread to every peer
 * through networkView RPCs, with polling in FixedUpdate. When SensorJammer is activated it
 * broadcasts Jam, so every peer plays the effect and adds the ship to the opposing team's jam list
 * in its current sector. The server later broadcasts Unjam when the ship hypers or the jam time
 * runs out. SensorStructure keeps its jammer in that list on every peer and, on the server, sends
 * its team's player ids to TargetInfo.Overcharge. WeaponReloader refills every weapon under the
 * ship. Bots trigger abilities from BotUpdate on a four-second poll, and lastUsed drives both
 * cooldown and HUD slider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Sensor jammer module
// --------------------
[System.Serializable]
public class SensorJammer : MonoBehaviour {
	private PlayerControls controls;
	private ShipInfo info;
	private ParticleSystem effect;
	private ParticleSystem myEffect;
	private float inhibitTime = 120; // 120 seconds of inhibition
	private float cooldown = 120; // 120 seconds until you can use again
	/// <summary>
	/// Jam, SpawnSensorEffect and StopSensorEffect all reset lastUsed, so it times both the jam
	/// length and the cooldown that follows it.
	/// </summary>
	private float lastUsed;
	private PilotControls pilotControls;
	private UISlider slider;
	private string hudText = "Sensor\nJammer";
	private bool jamming;
	private AudioClip abilityAudio;
	private AudioSource currentAudio;
	public bool botControlled;
	private float botPoll = 4;
	private float lastBotCheck;

	public void Start() {
		// Jam may have run Start already; the engine's own call then changes nothing.
		if (info) return;
		// Backdating by exactly cooldown means the strict > test in ActivateAbility passes once
		// any game time has passed, so the ability starts ready.
		lastUsed = Time.time - cooldown;
		controls = GetComponent(typeof(PlayerControls)) as PlayerControls;
		pilotControls = GetComponent(typeof(PilotControls)) as PilotControls;
		info = GetComponent(typeof(ShipInfo)) as ShipInfo;
		slider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent(typeof(UISlider)) as UISlider;
		if (info.myShip) (GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent(typeof(UILabel)) as UILabel).text = hudText;

		ParticleStore particleStore = GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore)) as ParticleStore;
		effect = particleStore.sensorJammer;
		// The effect is parented to the ship and kept in myEffect, so it follows the ship and is
		// replayed rather than re-created on each jam.
		ParticleSystem newEffect = Instantiate(effect, transform.position, transform.rotation) as ParticleSystem;
		newEffect.transform.parent = transform;
		newEffect.transform.localScale = new Vector3(1, 1, 1);
		myEffect = newEffect;

		AudioStore audioStore = GameObject.Find("AudioStore").GetComponent(typeof(AudioStore)) as AudioStore;
		abilityAudio = audioStore.jammerClip;

		botControlled = DataUtils.IsShipPilotABot(transform);
	}

	[RPC]
	public void ActivateAbility() {
		if(Network.isServer) { // Only the server can activate
			if (Time.time - lastUsed > cooldown) { // Cooldown passed?
				if (!pilotControls.hypering) networkView.RPC("Jam", RPCMode.All, true);
			}
		}
	}

	[RPC]
	public void PlayerEnable() {
		botControlled = false;
	}

	// Shut off if in hyper or jamming time has elapsed
	public void FixedUpdate() {
		if(Network.isServer && jamming) {
			// With both times at 120: a jam starting at t=100 ends at the first FixedUpdate after
			// t=220, StopSensorEffect then sets lastUsed to about 220, and the next activation is
			// allowed only after t=340.
			if(pilotControls.hypering || Time.time - lastUsed > inhibitTime) {
				networkView.RPC("Unjam", RPCMode.All);
			}
		}

		if (Network.isServer && botControlled) {
			if (Time.time - lastBotCheck > botPoll) {
				if (Time.time - lastUsed > cooldown) {
					if (!pilotControls.hypering && pilotControls.currentSector) BotUpdate();
				}
				// The poll time advances whether or not BotUpdate ran, so a bot reconsiders at
				// most every 4 seconds.
				lastBotCheck = Time.time;
			}
		}

		if (info.myShip) UpdateSlider();
	}

	// Jam enemy forces in sector
	[RPC]
	public IEnumerator Jam(bool audio) {
		// Jam can arrive by RPC or from SensorStructure before the engine has called Start, so it
		// initialises itself first.
		if (!info) Start();
		SpawnSensorEffect(audio);
		// Delay while data propagates
		while(!pilotControls.currentSector) yield return new WaitForSeconds(0.1f);
		// Add to team's jammer list
		if (info.team == 1) pilotControls.currentSector.sensorJamTeam2.Add(transform);
		else if (info.team == 2) pilotControls.currentSector.sensorJamTeam1.Add(transform);
		// Setting these again after the wait makes the inhibit time count from when the ship
		// actually joined the list.
		lastUsed = Time.time;
		jamming = true;
	}

	// Remove self from jammer list
	[RPC]
	public void Unjam() {
		StopSensorEffect();
		// Removal mirrors Jam: a team 1 ship leaves sensorJamTeam2 and a team 2 ship leaves
		// sensorJamTeam1; List.Remove takes out one entry only.
		if(info.team == 1) pilotControls.currentSector.sensorJamTeam2.Remove(transform);
		else if (info.team == 2) pilotControls.currentSector.sensorJamTeam1.Remove(transform);
		jamming = false;
	}

	[RPC]
	public void SpawnSensorEffect(bool audio) {
		// Play effect
		if(myEffect) myEffect.Play();
		jamming = true;
		// Spawn audio effect
		if (audio) currentAudio = DataUtils.PlayClipAt(abilityAudio, transform.position, 0, 4000, false) as AudioSource;
		lastUsed = Time.time;
		// The info check lets this run before Start has filled info; the bar then stays at 0
		// because UpdateSlider skips it while jamming.
		if(info && info.myShip) slider.sliderValue = 0;
	}
	
	[RPC]
	public void StopSensorEffect() {
		// Stop particle effect
		if(myEffect) myEffect.Stop();
		jamming = false;
		if (currentAudio) currentAudio.Stop();
		// This destroys the AudioSource component itself, not its object.
		Destroy(currentAudio, 0);
		// Resetting lastUsed here starts the cooldown from the end of the jam rather than its
		// start.
		lastUsed = Time.time;
	}

	public void UpdateSlider() {
		// Example: 60 seconds after an unjam the bar shows 60/120 = 0.5; from 120 seconds on it
		// stays at 1.
		if (!jamming) slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1.0f);
	}

	public void BotUpdate() {
		// If more than 3 ships, use jammer
		int nearbyShips = 0;
		foreach (Transform t in pilotControls.currentSector.ships) {
			if (t && (t.GetComponent(typeof(ShipInfo)) as ShipInfo).team != info.team) nearbyShips++;
		}
		// More than 3 means at least four existing enemy ships in the sector.
		if (nearbyShips > 3) ActivateAbility();
	}
}

// Sensor structure
// ----------------
[System.Serializable]
public class SensorStructure : MonoBehaviour {
	public SensorJammer jammer;
	public OverchargeSensors overcharge;
	public PilotControls pilotControls;
	public ShipInfo info;
	private TargetInfo targetInfo;
	private float poll = 10;
	private float lastCheck;

	public void Start() {
		if (Network.isServer) targetInfo = GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo)) as TargetInfo;
	}

	public void FixedUpdate() {
		if (Network.isServer) {
			// Every 10 seconds the server gathers the player ids of every same-team ship in the
			// sector and hands them to Overcharge as one array; targetInfo is looked up only on
			// the server.
			if (Time.time - lastCheck > poll && pilotControls.currentSector) {
				List<int> targets = new List<int>();
				foreach (Transform t in pilotControls.currentSector.ships) {
					if (t && (t.GetComponent(typeof(ShipInfo)) as ShipInfo).team == info.team) {
						foreach (int id in (t.GetComponent(typeof(ShipInfo)) as ShipInfo).GetPlayers().Values) {
							targets.Add(id);
						}
					}
				}
				int[] targetsArray = new int[targets.Count];
				targets.CopyTo(targetsArray, 0);
				targetInfo.Overcharge(targetsArray);
				lastCheck = Time.time;
			}
		}

		// Check current sector for jammers (all stations must check)
		if (pilotControls.currentSector) {
			List<Transform> sensorJam;
			// A team 1 structure reads sensorJamTeam2 and any other team reads sensorJamTeam1, the
			// lists Jam fills for team 1 and team 2.
			if (info.team == 1) sensorJam = pilotControls.currentSector.sensorJamTeam2;
			else sensorJam = pilotControls.currentSector.sensorJamTeam1;

			// With the sector known, Jam's wait loop does not yield, so the ship joins the list
			// within this call and the next tick starts no new coroutine; after a server Unjam
			// removes it, the next tick adds it back. The check uses this object's transform while
			// Jam adds the jammer's, so they agree when jammer sits on this object.
			if (!sensorJam.Contains(transform)) StartCoroutine(jammer.Jam(false));
		}
	}
}

// Weapon reloader module
// ----------------------
[System.Serializable]
public class WeaponReloader : MonoBehaviour {
	private PlayerControls controls;
	private ShipInfo info;
	private ParticleSystem effect;
	private List<ParticleSystem> myEffects = new List<ParticleSystem>();
	// 1.25 minute cooldown
	private float cooldown = 75;
	private float lastUsed;
	private PilotControls pilotControls;
	private UISlider slider;
	private string hudText = "Weapon\nReloader";
	private AudioClip abilityAudio;
	public bool botControlled;
	private float botPoll = 4;
	private float lastBotCheck;

	public void Start() {
		// Same backdating as the jammer: ready once any time has passed.
		lastUsed = Time.time - cooldown;
		controls = GetComponent(typeof(PlayerControls)) as PlayerControls;
		pilotControls = GetComponent(typeof(PilotControls)) as PilotControls;
		info = GetComponent(typeof(ShipInfo)) as ShipInfo;
		slider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent(typeof(UISlider)) as UISlider;
		if (info.myShip) (GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent(typeof(UILabel)) as UILabel).text = hudText;

		ParticleStore particleStore = GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore)) as ParticleStore;
		effect = particleStore.weaponReloader;

		AudioStore audioStore = GameObject.Find("AudioStore").GetComponent(typeof(AudioStore)) as AudioStore;
		abilityAudio = audioStore.reloaderClip;

		// Effects must exist before the first SpawnReloaderEffect, which only plays what is
		// already in myEffects.
		CreateEffects();

		botControlled = DataUtils.IsShipPilotABot(transform);
	}

	public void CreateSingleEffect(Transform trans) {
		ParticleSystem newEffect = Instantiate(effect, trans.position, trans.rotation) as ParticleSystem;
		newEffect.transform.parent = trans;
		newEffect.transform.localScale = new Vector3(1, 1, 1);
		myEffects.Add(newEffect);
	}

	public void CreateEffects() {
		// One effect goes on each weapon component found; a transform carrying two weapon types
		// gets two.
		ProjectileLauncher[] projectiles = transform.GetComponentsInChildren<ProjectileLauncher>();
		foreach(ProjectileLauncher p in projectiles) CreateSingleEffect(p.transform);

		BeamCannon[] beams = transform.GetComponentsInChildren<BeamCannon>();
		foreach(BeamCannon b in beams) CreateSingleEffect(b.transform);

		GuidedMissiles[] missiles = transform.GetComponentsInChildren<GuidedMissiles>();
		foreach(GuidedMissiles m in missiles) CreateSingleEffect(m.transform);

		TVMissile[] tvs = transform.GetComponentsInChildren<TVMissile>();
		foreach(TVMissile tv in tvs) CreateSingleEffect(tv.transform);

		Minelayer[] mines = transform.GetComponentsInChildren<Minelayer>();
		foreach(Minelayer mine in mines) CreateSingleEffect(mine.transform);
	}

	[RPC]
	public void ActivateAbility() {
		if(Network.isServer) { // Only the server can activate
			if (Time.time - lastUsed > cooldown) { // Cooldown passed?
				if (!pilotControls.hypering) {
					// Refill every weapon on the ship
					foreach(ProjectileLauncher p in transform.GetComponentsInChildren<ProjectileLauncher>()) p.InstantReloadAmmo();
					foreach(BeamCannon b in transform.GetComponentsInChildren<BeamCannon>()) b.InstantReloadAmmo();
					foreach(GuidedMissiles m in transform.GetComponentsInChildren<GuidedMissiles>()) m.InstantReloadAmmo();
					foreach(TVMissile tv in transform.GetComponentsInChildren<TVMissile>()) tv.InstantReloadAmmo();
					foreach(Minelayer mine in transform.GetComponentsInChildren<Minelayer>()) mine.InstantReloadAmmo();
					// Ammo is refilled on the server only; the RPC just plays effects and resets
					// lastUsed on each peer so their sliders restart.
					networkView.RPC("SpawnReloaderEffect", RPCMode.All);
					lastUsed = Time.time;
				}
			}
		}
	}

	[RPC]
	public void PlayerEnable() {
		botControlled = false;
	}

	public void FixedUpdate() {
		if (Network.isServer) {
			if (botControlled) {
				if (Time.time - lastBotCheck > botPoll) {
					if (Time.time - lastUsed > cooldown) {
						if (!pilotControls.hypering) BotUpdate();
					}
					lastBotCheck = Time.time;
				}
			}
		}

		if (info.myShip) UpdateSlider();
	}

	[RPC]
	public void SpawnReloaderEffect() {
		foreach(ParticleSystem p in myEffects) p.Play();
		DataUtils.PlayClipAt(abilityAudio, transform.position, 0, 3000, true);
		lastUsed = Time.time;
	}

	public void UpdateSlider() {
		// Unlike the jammer the bar is always updated: 37.5 seconds after use it reads 37.5/75 =
		// 0.5.
		slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1.0f);
	}

	public void BotUpdate() {
		// If firing, use reloader
		PlayerControls[] controlsArray = transform.GetComponentsInChildren<PlayerControls>();
		foreach (PlayerControls c in controlsArray) {
			// Any seat holding fire1 triggers one activation; the break stops further calls in the
			// same check.
			if (c.fire1) {
				ActivateAbility();
				break;
			}
		}
	}
}
