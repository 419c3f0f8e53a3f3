/*
 * Gives a ship a timed hyperspace inhibitor with a cooldown. The server decides when it fires and
 * then mirrors the result to every peer by RPC. On the server, FixedUpdate turns the ability input
 * into an activation and adds the ship's transform to a sector inhibit list chosen by team. It
 * removes the entry after inhibitTime, or sooner if the ship starts its own jump.
 * SpawnInhibitorEffect and StopInhibitorEffect run on every peer to play or clear the particles
 * and sound and to reset lastUsed, which the slider reads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class HyperInhibitor : MonoBehaviour {

	private PlayerControls controls;
	private ShipInfo info;
	private ParticleSystem effect;
	private ParticleSystem myEffect;
	private float inhibitTime = 10;
	private float cooldown = 60;
	private float lastUsed;
	private PilotControls pilotControls;
	private UISlider slider;
	private string hudText = "Hyperspace\nInhibitor";
	private bool inhibiting = false;
	private AudioClip abilityAudio;
	private AudioSource currentAudio;

	public bool botControlled = false;
	private float botPoll = 4;
	private float lastBotCheck;
	
	// Use this for initialization
	public void  Start (){
		// Backdating lastUsed by one full cooldown makes the ability usable from the first tick
		// after Start, because readiness needs strictly more than cooldown to have passed.
		lastUsed = Time.time - cooldown;
		controls = this.GetComponent<PlayerControls>();
		pilotControls = this.GetComponent<PilotControls>();
		info = this.GetComponent<ShipInfo>();
		slider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent<UISlider>();
		if ( info.myShip )
			GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent<UILabel>().text = hudText;
		ParticleStore particleStorage = (ParticleStore)GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore));
		effect = particleStorage.hyperInhibitor;

		// One effect copy is made per ship and parented to it so it follows the ship; later RPCs
		// only Play or Clear this copy.
		ParticleSystem spawnedParticles = (ParticleSystem)Instantiate( effect, transform.position, transform.rotation );
		spawnedParticles.transform.parent = transform;
		spawnedParticles.transform.localScale = new Vector3( 1, 1, 1 );
		myEffect = spawnedParticles;
		
		AudioStore audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
		abilityAudio = audioStore.inhibitorClip;

		botControlled = DataUtils.IsShipPilotABot( transform );
	}
		
	[RPC]
	public void  ActivateAbility (){
		// Only the input flag is set here, so the cooldown and hypering checks in FixedUpdate
		// still decide whether anything happens.
		controls.ability = true;
	}

	[RPC]
	public void  PlayerEnable (){
		botControlled = false;
	}

	// Update is called once per frame
	public void  FixedUpdate (){
		// Server-only trigger: it needs the ability input, a spent cooldown and no jump in
		// progress. The "<= ... == false" form means strictly more than the cooldown has passed.
		// The input is used up either way, so a press during the cooldown is not kept.
		if ( Network.isServer && controls.ability && (Time.time - lastUsed <= cooldown || pilotControls.hypering) == false ){
			networkView.RPC( "SpawnInhibitorEffect", RPCMode.All );
			Inhibit();
			lastUsed = Time.time;
			inhibiting = true;
		}
		controls.ability = false;
		
		if ( Network.isServer && inhibiting ){
			// The inhibit ends when the ship itself starts a jump or once strictly more than
			// inhibitTime has passed; for example, activated at t=100, it is released on the first
			// tick after t=110.
			if ( pilotControls.hypering || (Time.time - lastUsed <= inhibitTime) == false ){
				networkView.RPC( "StopInhibitorEffect", RPCMode.All );
				inhibiting = false;
				Uninhibit();
			}
		}
		
		if ( Network.isServer && botControlled ){
			// BotUpdate runs at most once per botPoll seconds, and only while the ability is ready
			// and no jump is running; it only raises the input flag, which the activation check
			// consumes on the next FixedUpdate.
			if ( (Time.time - lastBotCheck <= botPoll) == false && (Time.time - lastUsed <= cooldown) == false && !pilotControls.hypering){
				BotUpdate();
				lastBotCheck = Time.time;
			}
			else
				controls.ability = false;
		}
		
		if (info.myShip)
			UpdateSlider();
	}
	
	public void  Inhibit (){
		// A team 1 ship is added to inhibitTeam2 and a team 2 ship to inhibitTeam1; any other team
		// value adds nothing.
		if ( info.team == 1 )
			pilotControls.currentSector.inhibitTeam2.Add( transform );
		else if ( info.team == 2 )
			pilotControls.currentSector.inhibitTeam1.Add( transform );
	}
	
	/// <summary>
	/// List.Remove drops one matching entry and does nothing when the transform is absent.
	/// </summary>
	public void  Uninhibit (){
		if ( info.team == 1 )
			pilotControls.currentSector.inhibitTeam2.Remove( transform );
		else if ( info.team == 2 )
			pilotControls.currentSector.inhibitTeam1.Remove( transform );
	}
	
	[RPC]
	public void  SpawnInhibitorEffect (){
		// This runs on every peer, so clients also set inhibiting and lastUsed and can drive their
		// own slider.
		myEffect.Play();
		inhibiting = true;
		currentAudio = DataUtils.PlayClipAt( abilityAudio, transform.position, 0, 4000, false );
		lastUsed = Time.time;
		if ( info.myShip )
			slider.sliderValue = 0;
	}
	
	[RPC]
	public void  StopInhibitorEffect (){
		myEffect.Clear();
		inhibiting = false;
		if ( currentAudio )
			currentAudio.Stop();
		// Destroy here removes the AudioSource component, not the ship, and takes effect at the
		// end of the frame.
		GameObject.Destroy( currentAudio, 0 );
		// RPCMode.All also runs this on the server, so everywhere the cooldown is measured from
		// the end of the inhibit, not from its start.
		lastUsed = Time.time;
	}
	
	public void  UpdateSlider (){
		if ( !inhibiting )
			slider.sliderValue = Mathf.Min(( Time.time - lastUsed ) / cooldown, 1 );
	}
	
	public void BotUpdate(){
		foreach ( Transform t in pilotControls.currentSector.ships ){
			// A single enemy ship in the sector with its hyper input set is enough to make the bot
			// fire.
			if ( t && t.GetComponent<ShipInfo>().team != info.team && t.GetComponent<PlayerControls>() && t.GetComponent<PlayerControls>().hyper ){
				controls.ability = true;
			}
		}
	}
}
