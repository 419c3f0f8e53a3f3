/*
 * Heals a ship in small steps, either as the ship's own timed ability or when RepairStructure
 * calls Heal with a modifier. Heal builds up fractional hitpoints in savedHeal and, once more than
 * one whole point is owed, sends the new hitpoints to all peers. After SetAsAbility,
 * ActivateAbility starts a heal on the server, and FixedUpdate continues it until healTime runs
 * out, the ship jumps or it reaches full health. TookDamage can also stop the heal; either way
 * StopRepairEffect is broadcast to every peer. The public healing flag is also set and cleared by
 * RepairStructure.
 */
using System;
using UnityEngine;

[Serializable]
public class Repairbots : MonoBehaviour {
	
	private PlayerControls controls;
	private PilotControls pilotControls;
	private ShipInfo info;
	private float cooldown = 120;
	private float lastUsed;
	private float percentHeal = 0.4f;
	private float healRate;
	private float healTime = 10;
	public bool healing;
	private int lastHp;
	public ParticleSystem myEffect;
	private UISlider slider;
	private string hudText = "Repairbots";
	private bool ability = false;
	private float savedHeal = 0; //fractional health to give
	private AudioClip abilityAudio;
	private AudioSource currentAudio;

	public bool botControlled = false;
	private float botPoll = 4;
	private float lastBotCheck;
	
	// Use this for initialization
	public void  Start (){
		lastUsed = Time.time - cooldown;
		controls = this.GetComponent<PlayerControls>();
		pilotControls = this.GetComponent<PilotControls>();
		info = this.GetComponent<ShipInfo>();
		slider = GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent<UISlider>();
		// The HUD label is only claimed if SetAsAbility ran before Start.
		if ( ability && info.myShip )
			GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent<UILabel>().text = hudText;
		// Example: 1000 max hitpoints gives 1000*0.02/10*0.4 = 0.8 per tick for Heal(), and 0.2
		// per tick with RepairStructure's 0.25 modifier.
		healRate = (info.maxHitpoints * .02f) / healTime * percentHeal;
		lastHp = info.GetHitpoints();
		
		AudioStore audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
		abilityAudio = audioStore.inhibitorClip;

		botControlled = DataUtils.IsShipPilotABot( transform );
	}
	
	public void  SetAsAbility (){
		ability = true;
	}
		
	[RPC]
	public void  ActivateAbility (){
		// This needs the ability role, the server, strictly more than cooldown since last use, no
		// jump in progress, and hitpoints below max.
		if ( ability && Network.isServer && (Time.time - lastUsed <= cooldown) == false && !pilotControls.hypering &&
		(info.GetHitpoints() >= info.maxHitpoints) == false ){
			BeginHeal();
		}
	}
	
	[RPC]
	public void  PlayerEnable (){
		botControlled = false;
	}
		
	// Update is called once per frame
	public void  FixedUpdate (){		
		if ( ability ){
			if ( Network.isServer && healing ){
				// The heal stops after strictly more than healTime since BeginHeal set lastUsed,
				// on a jump, or at full health.
				if ( (Time.time - lastUsed) > healTime || pilotControls.hypering || (info.GetHitpoints() < info.maxHitpoints) == false){
					healing = false;
					networkView.RPC( "StopRepairEffect", RPCMode.All );
				}
				else {
					Heal();
				}
			}
			
			// Bot polling runs at most once per botPoll seconds, and only while the ability is
			// ready and the ship is not jumping.
			if ( Network.isServer && botControlled ){
				if ( (Time.time - lastBotCheck <= botPoll) == false && (Time.time - lastUsed <= cooldown) == false && !pilotControls.hypering){
					BotUpdate();
					lastBotCheck = Time.time;
				}
			}
			
			if (info.myShip)
				UpdateSlider();
		}
	}
	
	public void BeginHeal(){
		healing = true;
		lastHp = info.GetHitpoints();
		networkView.RPC( "SetRepairEffect", RPCMode.All );
		lastUsed = Time.time;
	}
	
	public void Heal(){
		Heal(1);
	}
	
	public void Heal( float modifier ){
		savedHeal += healRate * modifier;
		// Only whole points are applied, and only when more than one is owed; for example, 1.6
		// sends +1 and keeps 0.6. At full health nothing is sent, but savedHeal still grows.
		if ( (savedHeal <= 1) == false && (info.GetHitpoints() >= info.maxHitpoints) == false ){
			float nextHealth = info.GetHitpoints() + Mathf.FloorToInt(savedHeal);
			// ShipInfo is asked whether the new value crosses a smoke threshold, so that peers
			// remove one damage smoke before the hitpoints change.
			if ( info.ShouldRemoveSmoke( (int)nextHealth ) )
				networkView.RPC( "RemoveOneDamageSmoke", RPCMode.All );
			networkView.RPC( "SetHitpoints", RPCMode.All, nextHealth, new Vector3(), false, false );
			lastHp = (int)nextHealth;
			savedHeal -= Mathf.FloorToInt(savedHeal);
		}
	}
	
	public void TookDamage(){
		// Broadcasting StopRepairEffect also resets lastUsed on every peer, so an interrupted heal
		// starts the full cooldown.
		if ( Network.isServer && healing) {
			healing = false;
			networkView.RPC( "StopRepairEffect", RPCMode.All );
		}
	}
	
	[RPC]
	public void  SetRepairEffect (){
		myEffect.Play();
		healing = true;
		currentAudio = DataUtils.PlayClipAt( abilityAudio, transform.position, 0, 4000, false );
		lastUsed = Time.time;
		if ( info.myShip )
			slider.sliderValue = 0;
	}
	
	[RPC]
	public void  StopRepairEffect (){
		myEffect.Stop();
		healing = false;
		// The cooldown is measured from the end of the heal, not from its start.
		lastUsed = Time.time;
		if ( currentAudio )
			currentAudio.Stop();
		GameObject.Destroy( currentAudio, 0 );
	}
	
	public void  UpdateSlider (){
		// While healing, the bar holds the 0 set by SetRepairEffect.
		if ( !healing )
			slider.sliderValue = Mathf.Min(( Time.time - lastUsed ) / cooldown, 1 );
	}
	
	public void BotUpdate(){
		// Bots try to heal at or below 75 percent health; ActivateAbility still applies its own
		// cooldown and other checks.
		if ( info.GetHealthPercent() <= 75 )
			ActivateAbility();
	}
}
