/*
 * Server-side gun: while armed with fire held and ammo loaded, it fires one networked projectile
 * per fireRate seconds, cycling through muzzles, with a random spread that grows per shot and
 * cools each tick. Each projectile gets owner, ship type and pilot, inherits the ship's velocity,
 * and is set to ignore the ship's colliders and shields. An empty magazine starts a reload; ammo
 * and reload state go to other peers via SetProjectiles and ReloadingGun, while each peer updates
 * its own HUD and, for rockets, adds a trail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProjectileLauncher:MonoBehaviour {
	/********************
	 * Public Variables
	 ********************/
	public Transform[] muzzles;
	/// <summary>
	/// Index of the next muzzle; advances by one per shot and wraps to 0.
	/// </summary>
	private int muzzleIndex=0;
	public Transform prefab;

	public ProjectileType weaponType;

	public PlayerControls controls;
	public PlayerController playerController;
	public float fireRate = 0.1f;
	public int projectileSpeed = 2000;
	public float spread = 0.2f;
	private float maxSpread = 1.0f;
	public int maxProjectiles = 30;

	public float reloadTime = 4.0f;

	public Texture crosshairTexture;
	public int[] crosshairIndexes;

	private CrosshairController crosshairControl;
	private int loadedProjectiles;
	private float lastReload = 0.0f;
	private bool reloading = false;
	private float lastFire;
	private Camera thirdCam;

	/// <summary>
	/// Shields the launcher is currently inside, kept by InsideShield and OutOfShield; bullets
	/// fired from within them ignore those shield colliders.
	/// </summary>
	public List<ShipShield> inShields = new List<ShipShield>();

	public bool armed;
	public string weaponName = "Weapon Name";

	public HUDWeapon hudWeapon;
	private float reloadingAlpha = 0.0f;
	private float reloadFadeTime = 1.0f;
	private bool reloadFadeOut = true;

	/// <summary>
	/// Maximum deviation in degrees on each axis; rises by spread per shot up to maxSpread and
	/// falls by spreadCoolRate per tick.
	/// </summary>
	private float currentSpread;
	private float spreadCoolRate;
	private float spreadCoolTime = 4.0f;

	public GunnerControls gunnerControls;

	public bool recoilUp = false;
	public float recoilLength = 1.0f;
	public float recoilMagnitude = 1.0f;

	public Transform trail;

	public AudioEffect audioEffect;
	private AudioStore audioStore;

	public ProjectileLauncher() {
		loadedProjectiles = maxProjectiles;
	}

	public virtual void InstantReloadAmmo() {
		networkView.RPC("SetProjectiles", RPCMode.All, maxProjectiles);
	}

	public virtual void TurnOnCrosshair() {
		if (playerController.enabled && armed) crosshairControl.ActivateCrosshair(crosshairIndexes);
	}

	public virtual void IsArmed() {
		playerController.IsArmedReturn(armed);
	}

	public virtual void TurnOffCrosshair() {
		crosshairControl.ActivateCrosshair(new int[]{});
	}

	public virtual void ToggleArmed() {
		armed = !armed;
		// A ship with no ThirdCam leaves thirdCam null, which is treated like first-person view
		// here.
		if (!thirdCam || !thirdCam.enabled) TurnOnCrosshair();
	}

	public virtual bool IsReloading() {
		return reloading;
	}

	public virtual void Start() {
		lastFire = Time.time;
		loadedProjectiles = maxProjectiles;
		if (transform.root.FindChild("ThirdCam")) thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
		TeamUI teamUI;
		teamUI = (TeamUI)GameObject.Find("TeamUI").GetComponent(typeof(TeamUI));
		hudWeapon = teamUI.hudWeapon;
		crosshairControl = teamUI.crosshairController;
		// With a 4 s cool time this is 0.005 per tick, so spread falls from the 1.0 cap to 0 in
		// 200 ticks.
		spreadCoolRate = 0.02f/spreadCoolTime;

		if (Network.isServer) {
			ShipInfo shipInfo = (ShipInfo)transform.root.GetComponent(typeof(ShipInfo));
			WeaponSelector wS = (WeaponSelector)GameObject.Find("WeaponSelector").GetComponent(typeof(WeaponSelector));
			// On the server the inspector prefab is replaced by the one WeaponSelector gives for
			// this team and weapon type.
			prefab = wS.GetWeaponPrefab(shipInfo.team, weaponType);
		}

		audioStore = (AudioStore)GameObject.Find("AudioStore").GetComponent(typeof(AudioStore));
	}

	public virtual void FixedUpdate () {
		if (Network.isServer) {
			// Cooling runs on every server tick, armed or not.
			currentSpread-=spreadCoolRate;
			if (currentSpread<0) currentSpread = 0;
			if (armed && 
				controls.fire1 && 
				loadedProjectiles>0 && 
				(Time.time - lastFire)>= fireRate) {
				lastFire = Time.time;
				// At spread 0.2, five rapid shots reach the 1.0 cap.
				currentSpread+=spread;
				if (currentSpread>maxSpread) currentSpread = maxSpread;
				Transform muzzle=null;
				muzzle = muzzles[muzzleIndex];
				muzzleIndex++;
				if (muzzleIndex>=muzzles.Length) muzzleIndex=0;

				MuzzleFlash muzzleFlash = muzzle.GetComponentInChildren<MuzzleFlash>();
				if (muzzleFlash) muzzleFlash.transform.networkView.RPC("Flash", RPCMode.All);
				Transform projectile = (Transform)Network.Instantiate(prefab, muzzle.position, muzzle.rotation, 0);
				((Projectile)projectile.GetComponent(typeof(Projectile))).owner = playerController.player;
				((Projectile)projectile.GetComponent(typeof(Projectile))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
				int pilotId = -1;
				// pilotId stays -1 when the ship has no pilot entry.
				if (((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers().ContainsKey((int)PlayerTypes.PILOT)) {
					pilotId = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).GetPlayers()[(int)PlayerTypes.PILOT];
				}
				((Projectile)projectile.GetComponent(typeof(Projectile))).pilotId = pilotId;
				Vector3 randomSpreadDirection = RandomSpreadDirection(currentSpread, muzzle);
				// Absolute velocity: ship velocity plus projectileSpeed along the spread
				// direction.
				projectile.rigidbody.velocity = transform.root.rigidbody.velocity + randomSpreadDirection*projectileSpeed;

				if (((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield &&
					((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield.shieldCollider.enabled) {
					Physics.IgnoreCollision(((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield.shieldCollider, (Collider)projectile.GetComponentInChildren(typeof(Collider)));
				}
				// Every collider under the ship root is excluded, so shots leaving the muzzle do
				// not hit their own hull.
				Collider[] parentColliders = transform.root.GetComponentsInChildren<Collider>();
				foreach (Collider parentCollider in parentColliders) {
					Physics.IgnoreCollision((Collider)projectile.GetComponentInChildren(typeof(Collider)), parentCollider);
				}
				if (projectile.tag=="Bullet") {
					foreach (ShipShield shield in inShields) {
						if (shield && shield.shieldCollider && shield.shieldCollider.enabled) {
							Physics.IgnoreCollision(shield.shieldCollider, (Collider)projectile.GetComponentInChildren(typeof(Collider)));
						}
					}
				}

				loadedProjectiles-=1;
				networkView.RPC("SetProjectiles", RPCMode.Others, loadedProjectiles);

				// Sent to All, the server included, because each peer creates its own local trail.
				if (trail) networkView.RPC("AddTrail", RPCMode.All, projectile.networkView.viewID);

				if (gunnerControls) {
					Vector2 recoil = new Vector2();
					// In this branch y always lies between -2 and -1, so the normalized vector
					// points mostly along negative y; otherwise both axes range from -1 to 1.
					if (recoilUp) recoil = new Vector2(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 2);
					else recoil = new Vector2((UnityEngine.Random.value - 0.5f)*2, (UnityEngine.Random.value - 0.5f)*2);
					recoil.Normalize();
					// Recoil scales with current spread, so it grows under sustained fire.
					recoil*=recoilMagnitude*currentSpread;
					gunnerControls.AddRecoilVector(recoil, recoilLength);
				}

				if (audioStore) {
					int soundIndex = (int)audioEffect;
					audioStore.networkView.RPC("ClientSoundEffect", RPCMode.All, soundIndex, muzzle.position,
							muzzle.rotation);
				}
			}

			// The else-if means a reload started on this tick cannot also finish on it.
			if (loadedProjectiles==0 && reloading==false) {
				lastReload = Time.time;
				this.reloading = true;
				networkView.RPC("ReloadingGun", RPCMode.Others, reloading);
			}
			else if (reloading && ((Time.time - lastReload) >=reloadTime)) {
				loadedProjectiles = maxProjectiles;
				reloading=false;
				networkView.RPC("SetProjectiles", RPCMode.Others, loadedProjectiles);
				networkView.RPC("ReloadingGun", RPCMode.Others, reloading);
			}
		}

		//update loadedProjectiles on client
		if (this.playerController.enabled && armed) {
			hudWeapon.ammo.text = String.Format("{0:000}", (loadedProjectiles));
			hudWeapon.max.text = String.Format("{0:000}", (maxProjectiles));
			hudWeapon.weaponName.text = weaponName;
			// lastReload starts at 0, so the bar reads full once reloadTime has passed since the
			// game began.
			hudWeapon.reloadBar.sliderValue = Mathf.Min(1, ((Time.time-this.lastReload)/this.reloadTime));
		}
	}

	public virtual Vector3 RandomSpreadDirection(float randSpread, Transform muzzle) {
		// Yaw around muzzle.up, then pitch around muzzle.right, each by a uniform angle in degrees
		// within plus or minus randSpread.
		float randY = UnityEngine.Random.Range(-1*randSpread, randSpread);
		Quaternion q = Quaternion.AngleAxis(randY, muzzle.up);
		Vector3 dir = q * muzzle.forward;
		float randX = UnityEngine.Random.Range(-1*randSpread, randSpread);
		q = Quaternion.AngleAxis(randX, muzzle.right);
		dir = q * dir;
		return dir;
	}

	[RPC]
	public virtual void SetProjectiles(int num) {
		loadedProjectiles = num;
	}

	public virtual int GetProjectiles() {
		return loadedProjectiles;
	}

	[RPC]
	public virtual void ReloadingGun(bool val) {
		reloading = val;
		// Clients restart lastReload locally so their reload bar runs.
		if (val) lastReload = Time.time;
	}

	public virtual void InsideShield(ShipShield shield) {
		inShields.Add(shield);
	}

	public virtual void OutOfShield(ShipShield shield) {
		inShields.Remove(shield);
	}

	[RPC]
	public virtual void AddTrail(NetworkViewID transformViewID) {
		if (trail) {
			// Only objects tagged Rocket are searched, so only they can get a trail; the trail is
			// a local, non-networked object placed at the TrailLoc child and handed it as
			// mockParent.
			GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Rocket");
			foreach (GameObject projectile in projectiles) {
				if (((NetworkView)projectile.GetComponent(typeof(NetworkView))).viewID == transformViewID) {
					Transform mockP = projectile.transform.Find("TrailLoc");
					Transform trailObj = (Transform)UnityEngine.Object.Instantiate(trail, mockP.position, mockP.rotation);
					((TrailControl)trailObj.GetComponent(typeof(TrailControl))).mockParent = mockP;
				}
			}
		}
	}
}
