/*
 * Gives a ship a one-shot sensor overcharge with a 60-second cooldown. ActivateAbility does work
 * only on the server, whether it is reached by RPC or by the bot logic. It broadcasts
 * SpawnOverSensors so every peer plays the effect and restarts its cooldown, then passes the
 * values from info.GetPlayers() to TargetInfo.Overcharge. Bots poll every botPoll seconds and fire
 * when more than three enemy ships share the sector. On the local ship, the slider shows cooldown
 * progress from lastUsed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class OverchargeSensors : MonoBehaviour  {

	private PlayerControls controls;
	private ShipInfo info;
	private TargetInfo targetInfo;
	private ParticleSystem effect;
	private ParticleSystem myEffect;
	private float cooldown = 60;
	private float lastUsed;
	private PilotControls pilotControls;
	private UISlider slider;
	private string hudText = "Overcharge\nSensors";
	private AudioClip abilityAudio;

	public bool botControlled = false;
	private float botPoll = 4;
	private float lastBotCheck;
	
	// Use this for initialization
	public void  Start (){
		// Backdating lastUsed by one cooldown makes the ability usable from the first tick after
		// Start.
		lastUsed = Time.time - cooldown;
		controls = this.GetComponent<PlayerControls>();
		pilotControls = this.GetComponent<PilotControls>();
		info = this.GetComponent<ShipInfo>();
		targetInfo = GameObject.Find("TargetInfo").GetComponent<TargetInfo>();
		slider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent<UISlider>();
		if ( info.myShip )
			GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent<UILabel>().text = hudText;
		ParticleStore particleStorage = (ParticleStore)GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore));
		effect = particleStorage.sensorOvercharge;

		ParticleSystem spawnedParticles = (ParticleSystem)Instantiate( effect, transform.position, transform.rotation );
		spawnedParticles.transform.parent = transform;
		spawnedParticles.transform.localScale = new Vector3( 1, 1, 1 );
		myEffect = spawnedParticles;
		
		AudioStore audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
		abilityAudio = audioStore.overchargeClip;

		botControlled = DataUtils.IsShipPilotABot( transform );
	}
	
	[RPC]
	public void  ActivateAbility (){
		// This needs strictly more than cooldown seconds since lastUsed and no jump in progress;
		// on clients the call does nothing.
		if ( Network.isServer && (Time.time - lastUsed <= cooldown) == false && !pilotControls.hypering ){
			networkView.RPC( "SpawnOverSensors", RPCMode.All );
			// Only the values of the player collection are copied, into an int array sized from
			// its Count; the keys are not passed on.
			var arr = new int[info.GetPlayers().Count];
			info.GetPlayers().Values.CopyTo( arr, 0 );
			targetInfo.Overcharge( arr );
			// lastUsed is also reset on every peer by SpawnOverSensors, so server and clients
			// agree on when the cooldown started.
			lastUsed = Time.time;
		}
	}
	
	[RPC]
	public void  PlayerEnable (){
		botControlled = false;
	}
		
	// Update is called once per frame
	public void  FixedUpdate (){		
		if ( Network.isServer && botControlled ){
			// The bot check runs at most once every botPoll seconds, and only while the ability is
			// ready and the ship is not jumping.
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
	
	[RPC]
	public void  SpawnOverSensors (){
		myEffect.Play();
		// No AudioSource handle is kept, because nothing here stops this sound early.
		DataUtils.PlayClipAt( abilityAudio, transform.position, 0, 2000, true );
		lastUsed = Time.time;
	}
	
	public void  UpdateSlider (){
		// For example, 15 s after use the bar shows 15/60 = 0.25; it is capped at 1.
		slider.sliderValue = Mathf.Min(( Time.time - lastUsed ) / cooldown, 1 );
	}
	
	public void BotUpdate(){
		int count = 0;
		
		foreach ( Transform t in pilotControls.currentSector.ships ){
			if ( t && t.GetComponent<ShipInfo>().team != info.team ){
				count++;
			}
		}
		
		// At least four enemies must be counted; three are not enough. Destroyed (null) entries in
		// the ship list are skipped.
		if ( count > 3 )
			ActivateAbility();
	}
}
