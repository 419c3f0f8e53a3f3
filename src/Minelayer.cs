/*
 * Server-side mine dropper: while armed with fire held, it spawns a networked mine at the muzzle
 * every fireRate seconds until the magazine is empty, then refills after reloadTime. Each mine is
 * tagged with owner, pilot and team and queued, and once more than maxMinesAlive are queued the
 * oldest is made to explode. Ammo and reload state go to other peers through SetMines and
 * Reloading, and the same FixedUpdate drives the controlling player's HUD.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Minelayer : MonoBehaviour {
	public Transform minePrefab;
	public Transform muzzle;
	public PlayerControls controls;
	public PlayerController controller;
	public int maxMinesAlive = 8;
	public int maxMines = 8;

	public float reloadTime = 5.0f;
	public float fireRate = 2.0f;

	public int mineInitVel = 25;

	public Texture crosshairTexture;
	public int[] crosshairIndexes;

	private CrosshairController crosshairControl;
	private int loadedMines;
	private float lastReload;
	private bool reloading = false;
	private float lastFire;
	private Camera thirdCam;
	/// <summary>
	/// Oldest mine first; filled in Start from mines already in the scene and in FixedUpdate on
	/// each shot.
	/// </summary>
	private Queue<Transform> myMines = new Queue<Transform>();

	public bool armed;
	public string weaponName="Minelayer";

	public HUDWeapon hudWeapon;
	private float reloadingAlpha = 0.0f;
	private float reloadFadeTime = 1.0f;
	private bool reloadFadeOut = true;

	public bool tracking = true;
	public AudioEffect audioEffect;
	private AudioStore audioStore;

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

	public virtual void InstantReloadAmmo() {
		networkView.RPC("SetMines", RPCMode.All, maxMines);
	}

	public virtual void Start() {
		loadedMines = maxMines;
		thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));

		// Rebuilds the queue from scene mines owned by this player with the same tracking flag, so
		// the alive limit also covers mines placed before this component started.
		GameObject[] mines = GameObject.FindGameObjectsWithTag("Mine");
		foreach(GameObject mine in mines) {
			if(mine && ((MineCollision)mine.GetComponent(typeof(MineCollision)))
					.owner == controller.player && ((MineCollision)
							mine.GetComponent(typeof(MineCollision))).tracking == this.tracking) 
				myMines.Enqueue(mine.transform);
		}

		TeamUI teamUI;
		teamUI = (TeamUI)GameObject.Find("TeamUI").GetComponent(typeof(TeamUI));
		hudWeapon = teamUI.hudWeapon;
		crosshairControl = teamUI.crosshairController;
		// Backdating by reloadTime makes the HUD reload bar start full.
		lastReload = Time.time -  reloadTime;

		audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
	}

	public virtual void FixedUpdate() {
		if (Network.isServer && armed) {
			// fireRate is the minimum gap in seconds between mines, 2 s by default.
			if (controls.fire1 && (Time.time - lastFire)>=fireRate && loadedMines>0) {
				lastFire = Time.time;
				Transform mine = (Transform)Network.Instantiate(minePrefab, muzzle.position, muzzle.rotation, 0);
				// A mine inherits the ship's velocity plus mineInitVel along the muzzle's forward
				// axis.
				mine.rigidbody.velocity = transform.root.rigidbody.velocity + mineInitVel*muzzle.forward;
				mine.rotation = DataUtils.RandomQuaternion();
				((MineCollision)mine.GetComponent(typeof(MineCollision))).owner = controller.player;
				// -1 is kept when the pilot slot reads 0.
				int pilotId = -1;
				if (((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[(int)PlayerTypes.PILOT] != 0) {
					pilotId = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[(int)PlayerTypes.PILOT];
				}
				((MineCollision)mine.GetComponent(typeof(MineCollision))).pilotId = pilotId;
				int team = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).team;
				((MineCollision)mine.GetComponent(typeof(MineCollision))).team = team;
				myMines.Enqueue(mine);

				// With maxMinesAlive 8, the ninth mine makes the count 9 and the oldest is
				// exploded; entries whose mine is already gone still count and are dropped without
				// an explosion.
				if (myMines.Count>maxMinesAlive) {
					Transform toDestroy = myMines.Dequeue();
					if (toDestroy) StartCoroutine(((MineCollision)toDestroy.GetComponent(typeof(MineCollision))).Explode());
				}

				loadedMines-=1;
				// Sent to Others because the server has already updated its own count;
				// InstantReloadAmmo sends to All.
				networkView.RPC("SetMines", RPCMode.Others, loadedMines);
				// Buffered so peers that join later still receive the team color.
				mine.networkView.RPC("SetMineColor", RPCMode.AllBuffered, team);
				if (audioStore) {
					int soundIndex = (int)audioEffect;
					audioStore.networkView.RPC("ClientSoundEffect", RPCMode.All, soundIndex, muzzle.position,
							muzzle.rotation);
				}
			}

			// The reload starts on the tick the magazine empties; clients receive the flag and
			// restart their own timer in Reloading.
			if (loadedMines==0 && reloading==false) {
				lastReload = Time.time;
				reloading = true;
				networkView.RPC("Reloading", RPCMode.Others, reloading);
			}
			if (reloading && ((Time.time - lastReload) >=reloadTime)) {
				loadedMines = maxMines;
				reloading=false;
				networkView.RPC("SetMines", RPCMode.Others, loadedMines);
				networkView.RPC("Reloading", RPCMode.Others, reloading);
			}
		}

		if (this.controller.enabled && armed) {
			hudWeapon.ammo.text = String.Format("{0:000}", (loadedMines));
			hudWeapon.max.text = String.Format("{0:000}", (maxMines));
			hudWeapon.weaponName.text = weaponName;
			// Elapsed time over reloadTime, capped at 1: 2.5 s into a 5 s reload shows half.
			hudWeapon.reloadBar.sliderValue = Mathf.Min(1, ((Time.time-this.lastReload)/this.reloadTime));
		}	
	}

	[RPC]
	public virtual void SetMines(int num) {
		loadedMines = num;
	}

	[RPC]
	public virtual void Reloading(bool val) {
		reloading = val;
		// Clients restart lastReload locally so their HUD bar animates.
		if (val) lastReload = Time.time;
	}
}
