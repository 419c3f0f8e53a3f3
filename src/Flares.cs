/*
 * Gives a ship flares. On the server, activation starts a coroutine that spawns numFlares
 * networked flares in random directions, half a second apart. With each flare it clears every
 * missile targeting this ship and sends that missile TargetLost. The cooldown restarts on all
 * peers only after the last flare, through SetLastUsed. Bot ships fire flares when a poll finds a
 * missile aimed at them.
 */
using UnityEngine;
using System.Collections;

public class Flares : MonoBehaviour
{
	PlayerControls controls;
	ShipInfo info;
	Transform effect;

	float cooldown = 45;
	float lastUsed;
	PilotControls pilotControls;
	UISlider slider;
	string hudText = "Flares";

	AudioClip abilityAudio;

	public bool botControlled;
	float botPoll = 3;
	float lastBotCheck;

	int numFlares = 3;
	float flareSpeed = 15;
	float flareDelay = 0.5f;
	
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
		ParticleStore particleStore = ((ParticleStore)GameObject.Find("ParticleStore").GetComponent(typeof(ParticleStore)));
		effect = particleStore.flareEffect;
		
		botControlled = DataUtils.IsShipPilotABot(transform);
	}

	[RPC] public virtual void ActivateAbility()
	{
		if (Network.isServer && Time.time - lastUsed > cooldown  && !pilotControls.hypering)
		{
			// lastUsed is set at once, so repeat activations are refused while the sequence is
			// still running.
			lastUsed = Time.time;
			StartCoroutine(SpawnFlare(numFlares));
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

	[RPC] public virtual void SetLastUsed()
	{
		lastUsed = Time.time;
	}

	/// <summary>
	/// Each call spawns one flare, then starts a new coroutine with one fewer. Starting from 3
	/// gives flares at 0, 0.5 and 1.0 s, and SetLastUsed at 1.5 s.
	/// </summary>
	public virtual IEnumerator SpawnFlare(int flaresLeft)
	{
		if (flaresLeft <= 0)
		{
			networkView.RPC("SetLastUsed", RPCMode.All);
			yield break;
		}

		Transform instantiatedEffect = (Transform)Network.Instantiate(effect, transform.position, transform.rotation, 0);
		// Each component lies in [-1, 1]. Normalizing gives every flare the speed flareSpeed,
		// whatever the random length.
		Vector3 randomDir = new Vector3((Random.value - .5f) * 2, (Random.value - .5f) * 2, (Random.value - .5f) * 2);
		instantiatedEffect.rigidbody.velocity = randomDir.normalized * flareSpeed;

		// Find all missiles locked on this ship.
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
		for (int i = 0; i < missiles.Length; i++)
		{
			MissileControl control = (MissileControl)missiles[i].GetComponent(typeof(MissileControl));
			if (control && control.missileTarget == transform)
			{
				control.missileTarget = null;
				missiles[i].networkView.RPC("TargetLost", RPCMode.All);
			}
		}
		
		yield return new WaitForSeconds(flareDelay);
		StartCoroutine(SpawnFlare(flaresLeft - 1));
	}

	public virtual void UpdateSlider()
	{
		// The fraction of the 45 s cooldown that has passed, capped at 1. For example, 30 s gives
		// about 0.67.
		slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1);
	}

	// Is any missile locked on this ship?
	public virtual void BotUpdate()
	{
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("Missile");
		foreach(GameObject missile in missiles)
		{
			MissileControl control = (MissileControl)missile.GetComponent(typeof(MissileControl));
			if (control && control.missileTarget == transform)
			{
				// Later matches in this loop are refused, because the first call resets lastUsed.
				ActivateAbility();
			}
		}
	}
}
