/*
 * Makes a networked ship invisible for a limited time. The server starts a cloak by broadcasting
 * StartCloak, and every peer then fades the ship's meshes out, stops its tagged passive particles,
 * hides its trails and drops it as a target. On each physics step the server checks whether the
 * cloak should end and broadcasts EndCloak, after which the meshes fade back in. lastUsed and
 * decloak are the timestamps that drive both the fades and the cooldown bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cloaking : MonoBehaviour
{
	PlayerControls controls;
	ShipInfo info;
	PlayerControls[] allControls;
	TargetInfo targetInfo;
	MeshRenderer[] myRenderers;
	ParticleSystem[] particles;
	/// <summary>
	/// Trails in the scene whose TrailControl mockParent shares this ship's root. They are gathered
	/// by tag in Start, not as children.
	/// </summary>
	List<TrailRenderer> trails = new List<TrailRenderer>();

	float cooldown = 120;
	float cloakTime = 60;
	float lastUsed;
	float decloak;
	PilotControls pilotControls;
	UISlider slider;
	string hudText = "Cloaking";

	bool cloaking = false;
	float fadeTime = 2f;
	int lastHp;

	AudioClip cloakAudio;
	AudioClip decloakAudio;

	public bool botControlled;
	float botPoll = 4;
	float lastBotCheck;

	public virtual bool GetCloaking() { return cloaking; }

	public virtual void Start() 
	{
		// Setting lastUsed one cooldown in the past makes the ability usable as soon as any time
		// passes, because the check is strictly greater than cooldown.
		lastUsed = Time.time - cooldown;
		controls = (PlayerControls)GetComponent(typeof(PlayerControls));
		pilotControls = (PilotControls)GetComponent(typeof(PilotControls));
		info = (ShipInfo)GetComponent(typeof(ShipInfo));
		allControls = transform.GetComponentsInChildren<PlayerControls>();
		targetInfo = ((TargetInfo)GameObject.Find("TargetInfo").GetComponent(typeof(TargetInfo)));

		slider = ((UISlider)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent(typeof(UISlider)));
		if (info.myShip)
		{
			((UILabel)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent(typeof(UILabel))).text = hudText;
		}
		
		// Find out what objects we need to make invisible.
		myRenderers = transform.GetComponentsInChildren<MeshRenderer>();
		particles = transform.GetComponentsInChildren<ParticleSystem>();
		GameObject[] trailControls = GameObject.FindGameObjectsWithTag("Trail");
		foreach(GameObject go in trailControls)
		{
			if (go.GetComponent(typeof(TrailControl)) && ((TrailControl)go.GetComponent(typeof(TrailControl))).mockParent && ((TrailControl)go.GetComponent(typeof(TrailControl))).mockParent.root == transform.root)
			{
				trails.Add((TrailRenderer)go.GetComponent(typeof(TrailRenderer)));
			}
		}

		AudioStore audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
		cloakAudio = audioStore.cloakClip;
		decloakAudio = audioStore.decloakClip;
		botControlled = DataUtils.IsShipPilotABot(transform);
	}
	
	[RPC] public virtual void ActivateAbility()
	{
		// Server only, and refused while hypering or already cloaked. lastHp records the hitpoints
		// now so that FixedUpdate can end the cloak on any damage.
		if (Network.isServer && Time.time - lastUsed > cooldown && !pilotControls.hypering && !cloaking)
		{
			networkView.RPC("StartCloak", RPCMode.All);
			cloaking = true;
			lastHp = info.GetHitpoints();
			lastUsed = Time.time;
		}
	}

	[RPC] public virtual void PlayerEnable()
	{
		botControlled = false;
	}
		
	public virtual void FixedUpdate () 
	{
		bool playerFire = false;
		foreach(PlayerControls cont in allControls)
		{
			if (cont.fire1)
			{
				playerFire = true;
				break;
			}
		}

		// The cloak ends after more than cloakTime plus fadeTime (62 s), after a drop below
		// lastHp, on entering hyperspace, or when any PlayerControls on this ship is firing.
		if (Network.isServer && cloaking && (Time.time - lastUsed > cloakTime + fadeTime || lastHp > info.GetHitpoints() || pilotControls.hypering || playerFire))
		{
			cloaking = false;
			networkView.RPC("EndCloak", RPCMode.All);
		}
		UpdateCloakEffect();
		if (info.myShip)
			UpdateSlider();

		if (Network.isServer && botControlled && Time.time - lastBotCheck > botPoll && Time.time - lastUsed > cooldown && !pilotControls.hypering) // server checks if a bot should be here and turn on
		{
			ActivateAbility();
			lastBotCheck = Time.time;
		}
	}
	
	/// <summary>
	/// Only the alpha of each renderer's first material changes. While cloaked, alpha falls from 1
	/// to 0 over fadeTime after lastUsed (0.5 s in gives 1 - 0.5/2 = 0.75), then stays at 0. After
	/// decloaking it rises from 0 to 1 over fadeTime, then stays at 1.
	/// </summary>
	public virtual void UpdateCloakEffect()
	{
		foreach(MeshRenderer render in myRenderers)
		{
			if (cloaking)
			{
				if (Time.time - lastUsed < fadeTime)
				{
					float alpha = 1 - (Time.time - lastUsed) / fadeTime;
					Color color = render.materials[0].color;
					color.a = alpha;
					render.materials[0].color = color;
				}
				else
				{
					float alpha = 0;
					Color color = render.materials[0].color;
					color.a = alpha;
					render.materials[0].color = color;
				}
			}
			else 
			{
				if (Time.time - decloak < fadeTime)
				{
					float alpha = (Time.time - decloak) / fadeTime;
					Color color = render.materials[0].color;
					color.a = alpha;
					render.materials[0].color = color;
				}
				else
				{
					float alpha = 1;
					Color color = render.materials[0].color;
					color.a = alpha;
					render.materials[0].color = color;
				}
			}
		}
	}

	/// <summary>
	/// This runs on every peer, including the server, so cloaking and lastUsed agree everywhere.
	/// The bar is zeroed, and UpdateSlider leaves it alone until the cloak ends.
	/// </summary>
	[RPC] public virtual void StartCloak()
	{
		cloaking = true;
		lastUsed = Time.time;
		slider.sliderValue = 0;
		foreach(ParticleSystem particle in particles)
		{
			if (particle.tag == "PassiveEffect")
				particle.Stop();
		}
		foreach(TrailRenderer trail in trails)
		{
			trail.enabled = false;
		}
		DataUtils.PlayClipAt(cloakAudio, transform.position, 0, 2000, true);
		targetInfo.RemoveAsTarget(transform);
	}
	[RPC] public virtual void EndCloak()
	{
		cloaking = false;
		decloak = Time.time;
		// Resetting lastUsed here makes the cooldown count from decloaking, not from activation.
		lastUsed = Time.time;
		foreach(ParticleSystem particle in particles)
		{
			if (particle.tag == "PassiveEffect")
				particle.Play();
		}
		foreach(TrailRenderer trail in trails)
		{
			trail.enabled = true;
		}
		DataUtils.PlayClipAt(decloakAudio, transform.position, 0, 2000, true);
	}	

	public virtual void UpdateSlider()
	{
		if (!cloaking)
		{
			// The fraction of the cooldown passed since decloaking, capped at 1. For example, 60 s
			// of 120 gives 0.5.
			slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1);
		}
	}
}
