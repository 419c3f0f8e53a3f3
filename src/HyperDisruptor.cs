/*
 * Gives a ship a pulse that disrupts the hyperspace charge of every ship tagged "Ship" within a
 * range set by its class. Activation on the server broadcasts ShootDisruptor, so every peer plays
 * the attached particle effect. Only the server rechecks the cooldown, applies the disruption and
 * then broadcasts SetLastUsed to restart the cooldown everywhere. Bots fire whenever a poll finds
 * any tagged ship within range.
 */
using UnityEngine;

public class HyperDisruptor : MonoBehaviour 
{
	PlayerControls controls;
	ShipInfo info;

	ParticleSystem effect;
	ParticleSystem myEffect;
	float disruptorRange;
	float botCheckDistance = 3000;

	float cooldown = 60;
	float lastUsed;
	PilotControls pilotControls;
	UISlider slider;
	string hudText = "Hyperspace\nDisruptor";

	AudioClip abilityAudio;

	public bool botControlled;
	float botPoll = 4;
	float lastBotCheck;
	int layerMask;

	public virtual void Start() 
	{
		lastUsed = Time.time - cooldown;
		controls = (PlayerControls)GetComponent(typeof(PlayerControls));
		pilotControls = (PilotControls)GetComponent(typeof(PilotControls));
		info = (ShipInfo)GetComponent(typeof(ShipInfo));

		slider = ((UISlider)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent(typeof(UISlider)));
		if (info.myShip)
		{
			((UILabel)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent(typeof(UILabel))).text = hudText;
		}
		
		botControlled = DataUtils.IsShipPilotABot(transform);

		ParticleStore particleStore = ((ParticleStore)GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore)));
		// Range and effect grow with ship class: fighter 100, corvette 250, frigate 500, and any
		// other class 750.
		if (info.shipClass == ShipClass.FIGHTER)
		{
			disruptorRange = 100;
			effect = particleStore.disruptorEffectFighter;
		}
		else if (info.shipClass == ShipClass.CORVETTE)
		{
			disruptorRange = 250;
			effect = particleStore.disruptorEffectCorvette;
		}
		else if (info.shipClass == ShipClass.FRIGATE)
		{
			disruptorRange = 500;
			effect = particleStore.disruptorEffectFrigate;
		}
		else
		{
			disruptorRange = 750;
			effect = particleStore.disruptorEffectCapital;
		}
		// The effect is parented to the ship so that it follows the ship, at unit local scale.
		ParticleSystem particle = (ParticleSystem)Instantiate(effect, transform.position, transform.rotation);
		particle.transform.parent = transform;
		particle.transform.localScale = new Vector3(1,1,1);
		myEffect = particle;
		
		// This mask covers all layers except layer 8.
		layerMask = 1 << 8;
		layerMask = ~layerMask;
	}

	[RPC] public virtual void ActivateAbility()
	{
		if (Network.isServer && Time.time - lastUsed > cooldown  && !pilotControls.hypering)
		{
			// The cooldown restarts only in ShootDisruptor, after the pulse has been applied.
			networkView.RPC("ShootDisruptor", RPCMode.All);
		}
	}

	[RPC] public virtual void PlayerEnable()
	{
		botControlled = false;
	}
	
	public virtual void FixedUpdate () 
	{
		if (Network.isServer && botControlled && Time.time - lastBotCheck > botPoll && Time.time - lastUsed > cooldown && !pilotControls.hypering) // server checks if a bot should be here and turn on
		{
			BotUpdate();
			lastBotCheck = Time.time;
		}

		if (info.myShip)
			UpdateSlider();
	}

	[RPC] public virtual void ShootDisruptor()
	{
		if (myEffect)
			myEffect.Play();

		// Peers other than the server stop after the visual effect. The server repeats the
		// cooldown and hyper checks before acting.
		if (!Network.isServer || Time.time - lastUsed <= cooldown || pilotControls.hypering)
			return;
			
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach(GameObject ship in ships)
		{
			// Distance is measured between transform positions, so ship size does not count.
			if (Vector3.Distance(ship.transform.position, transform.position) <= disruptorRange)
			{
				PilotControls pilotControl = (PilotControls)ship.GetComponent(typeof(PilotControls));
				if (pilotControl)
					pilotControl.DisruptHyperCharge();
			}
		}
		networkView.RPC("SetLastUsed", RPCMode.All);
	}

	[RPC] public virtual void SetLastUsed()
	{
		lastUsed = Time.time;
	}

	public virtual void UpdateSlider()
	{
		slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1);
	}

	public virtual void BotUpdate()
	{
		// Clears the bot's ability input before the range check.
		controls.ability = false;
		
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Ship");
		foreach(GameObject ship in ships)
		{
			if (Vector3.Distance(ship.transform.position, transform.position) <= disruptorRange)
			{
				ActivateAbility();
				break;
			}
		}
	}
}
