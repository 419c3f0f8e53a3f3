/*
 * Lets a ship whose hyperspace charge is empty jump at once. The server fills the charge to its
 * maximum and tries the jump. It then tells every peer to restart the cooldown and to refresh the
 * hyperspace bar with the new charge and whether the jump succeeded. Bot ships use the ability
 * whenever their controls request hyperspace.
 */
using UnityEngine;

public class HyperCapacitor : MonoBehaviour 
{
	PlayerControls controls;
	PilotControls pilotControls;
	ShipInfo info;

	float cooldown = 120;
	float lastUsed;
	UISlider slider;
	string hudText = "Hyperspace\nCapacitor";

	public bool botControlled;
	float botPoll = 4;
	float lastBotCheck;
	int myTeam;

	public virtual void Start() 
	{
		lastUsed = Time.time - cooldown;
		controls = (PlayerControls)GetComponent(typeof(PlayerControls));
		pilotControls = (PilotControls)GetComponent(typeof(PilotControls));
		info = (ShipInfo)GetComponent(typeof(ShipInfo));
		myTeam = info.team;

		slider = ((UISlider)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Progress Bar - Ability").GetComponent(typeof(UISlider)));

		if (info.myShip)
		{
			((UILabel)GameObject.Find("UI Root (2D) - Ship").transform.Find("Camera/Anchor - Bottom Left/Panel/Label - Ability").GetComponent(typeof(UILabel))).text = hudText;
		}
		
		botControlled = DataUtils.IsShipPilotABot(transform);
	}

	[RPC] public virtual void ActivateAbility()
	{
		// This works only with a charge of exactly zero, so it never tops up a partly charged
		// drive.
		if (Network.isServer && Time.time - lastUsed > cooldown && !pilotControls.hypering && pilotControls.GetHyperCharge() == 0)
		{
			pilotControls.SetHyperCharge(pilotControls.GetMaxHyperCharge());
			bool success = pilotControls.TryHyper();
			networkView.RPC("SetSuddenHyper", RPCMode.All);
			// The charge is read after TryHyper, so the bar shows whatever charge TryHyper left.
			networkView.RPC("UpdateHyperSlider", RPCMode.All, pilotControls.GetHyperCharge(), success);
			lastUsed = Time.time;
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

	[RPC] public virtual void SetSuddenHyper()
	{
		lastUsed = Time.time;
	}

	public virtual void UpdateSlider()
	{
		// The fraction of the 120 s cooldown that has passed, capped at 1.
		slider.sliderValue = Mathf.Min((Time.time - lastUsed) / cooldown, 1);
	}

	public virtual void BotUpdate()
	{
		if (controls.hyper)
			ActivateAbility();
	}
}
