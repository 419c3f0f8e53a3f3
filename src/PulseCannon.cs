/*
 * Energy-fed cannon: on the server, while armed with fire held, it spawns a pulse if no cooldown
 * is running and WeaponEnergy holds at least pulseEnergyCost, then drains that cost and starts a
 * 0.5 s cooldown. The cooldown flag is mirrored to other peers through Reloading, and OnGUI shows
 * the energy percentage and crosshair to the controlling player.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PulseCannon : MonoBehaviour {
	public Transform pulsePrefab;
	public Transform muzzle;
	public PlayerControls controls;
	public PlayerController controller;
	public WeaponEnergy energy;
	public int pulseEnergyCost = 150;

	private float reloadTime = 0.5f;
	private int pulseSpeed = 600;

	public Texture crosshairTexture;
	public int[] crosshairIndexes;
	private CrosshairController crosshairControl;

	private float lastReload;
	private bool reloading = false;
	private Camera thirdCam;

	public bool armed;

	public virtual void ToggleArmed() {
		armed = !armed;
		if (!thirdCam.enabled) TurnOnCrosshair();
	}

	public virtual void IsArmed() {
		controller.IsArmedReturn(armed);
	}

	public virtual void TurnOnCrosshair() {
		if (controller.enabled && armed) crosshairControl.ActivateCrosshair(crosshairIndexes);
	}

	public virtual void TurnOffCrosshair() {
		crosshairControl.ActivateCrosshair(new int[]{});
	}

	public virtual void Start() {
		thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
		crosshairControl = ((TeamUI)GameObject.Find("TeamUI").GetComponent(typeof(TeamUI))).crosshairController;
	}

	public virtual void OnGUI() {
		if (controller.enabled && armed) {
			string readyText = String.Empty;
			// With 600 max energy the label reads READY from 156 up, since 155 gives an integer 25
			// percent; firing checks raw energy against pulseEnergyCost instead.
			readyText = String.Concat(energy.GetPercentEnergy(), "%");
			if (energy.GetPercentEnergy()>25) readyText += " [READY]"; else readyText += " [COOLING]";

			GUILayout.Space(Screen.height*2/3);
			GUILayout.BeginHorizontal();
			GUILayout.Space(Screen.width*3/4);
			GUILayout.BeginVertical();
			GUILayout.Label("PULSE CANNON");
			GUILayout.Label(readyText);
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();

			// The crosshair is drawn centered on screen, only in first-person view.
			if (!thirdCam.enabled) GUI.DrawTexture(new Rect(Screen.width/2-crosshairTexture.width/2,Screen.height/2-crosshairTexture.width/2, crosshairTexture.width, crosshairTexture.width), crosshairTexture, ScaleMode.ScaleToFit, true, 0.0f);
		}
	}

	public virtual void FixedUpdate () {
		if (Network.isServer && armed) {
			if (controls.fire1 && !reloading && energy.GetEnergy()>=pulseEnergyCost) {
				// The pulse moves along the muzzle at pulseSpeed alone, without the ship's
				// velocity.
				Transform pulse = (Transform)Network.Instantiate(pulsePrefab, muzzle.position, muzzle.rotation, 0);
				((BulletControl)pulse.GetComponent(typeof(BulletControl))).bulletOwner = ((PlayerController)GetComponent(typeof(PlayerController))).player;
                                ((BulletControl)pulse.GetComponent(typeof(BulletControl))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
				((BulletControl)pulse.GetComponent(typeof(BulletControl))).SetVelocity(muzzle.transform.forward*pulseSpeed);

				// The cooldown starts on the same tick as the shot, so holding fire gives one
				// pulse per 0.5 s while energy lasts.
				lastReload = Time.time;
				this.reloading = true;
				networkView.RPC("Reloading", RPCMode.Others, reloading);

				// Draining also restarts WeaponEnergy's regen delay.
				energy.DrainEnergy(pulseEnergyCost);
			}

			// No ammo is refilled here; only the cooldown ends.
			if (reloading && ((Time.time - lastReload) >=reloadTime)) {
				reloading=false;
				networkView.RPC("Reloading", RPCMode.Others, reloading);
			}
		}
	}

	[RPC]
	public virtual void Reloading(bool val) {
		reloading = val;
	}
}
