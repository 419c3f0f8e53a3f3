using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DualKineticGun : MonoBehaviour
{
	// these are the points from which the bullets shoot
	public Transform muzzle1;
	public Transform bullet1Prefab;
	public PlayerControls controls;
	public float fireRate = 0.1f; // how fast the gun fires (in seconds)
	private int bulletSpeed = 2000; // in m/s
	public float bulletSpread = 0.5f; // bullet spread in degrees
	public int maxBullets = 30;
	public float reloadTime = 4;
	public Texture crosshairTexture;
	private int loadedBullets = 30;
	private float lastReload;
	private bool reloading;
	
	private float lastFire;
	private Camera thirdCam;
	public List<ShipShield> inShields = new List<ShipShield>();
	
	// Used for toggling the armed state of a weapon
	public void  ToggleArmed (){
		armed = !armed;
	}
	
	public bool armed = false; // whether or not this weapon is the one being shot
	/* Returns whether the weapon is reloading */
	public bool  IsReloading (){
		return reloading;
	}
	
	void  Start (){
		lastFire = Time.time;
		loadedBullets = maxBullets;
		thirdCam = (Camera)transform.root.FindChild("ThirdCam").GetComponent(typeof(Camera));
	}
	
	void  OnGUI (){
		
		// draw gun info
		if (((PlayerController)GetComponent(typeof(PlayerController))).enabled && armed){
		
			GUILayout.Space(Screen.height*2/3);
			GUILayout.BeginHorizontal();
			GUILayout.Space(Screen.width*3/4);
			GUILayout.BeginVertical();
			
			GUILayout.Label("KINETIC GUN");
			GUILayout.Label("ROUNDS: "+loadedBullets+"/"+maxBullets);
			if (reloading)
				GUILayout.Label("RELOADING");
			
			
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			if(!thirdCam.enabled)
				GUI.DrawTexture (new Rect ((Screen.width/2-crosshairTexture.width/2), (Screen.height/2-crosshairTexture.width/2), 
									   crosshairTexture.width, crosshairTexture.width), crosshairTexture, ScaleMode.ScaleToFit, true, 0);
		}
	}
	
	void  FixedUpdate (){
		if (Network.isServer){
			// Fire only when the gap since the last shot is at least fireRate; with 0.1 that gives
			// up to 10 rounds per second.
			if(armed && controls.fire1 && Time.time - lastFire >= fireRate && loadedBullets > 0){	
				
				lastFire = Time.time;
				Transform bullet = (Transform)Network.Instantiate(bullet1Prefab,muzzle1.position,muzzle1.rotation,0);
				((BulletControl)bullet.GetComponent(typeof(BulletControl))).bulletOwner = ((PlayerController)GetComponent(typeof(PlayerController))).player;
				((BulletControl)bullet.GetComponent(typeof(BulletControl))).shipType = ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipName;
				
				Vector3 randomAngle = RandomSpreadDirection();
				
				// add the velocity of whatever we're attached to, so the bullets
				// don't lag behind or go forward of the ship
				((BulletControl)bullet.GetComponent(typeof(BulletControl))).SetVelocity(transform.root.rigidbody.velocity + randomAngle * bulletSpeed);	
				
				// The bullet is spawned inside the firing ship's own shield collider, so
				// collisions with it are ignored.
				if(((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield && ((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield.shieldCollider.enabled)
					Physics.IgnoreCollision(((ShipInfo)transform.root.GetComponent(typeof(ShipInfo))).shipShield.shieldCollider, (Collider)bullet.GetComponentInChildren(typeof(Collider)));
					
				// Shields the ship is currently inside would also stop its bullets at once, so
				// they are ignored as well.
				foreach(ShipShield shield in inShields)
					Physics.IgnoreCollision(shield.shieldCollider, (Collider)bullet.GetComponentInChildren(typeof(Collider)));
				
				
				loadedBullets -= 1;
				// Only the server changes ammo, so the count is pushed to the other peers after
				// each shot.
				networkView.RPC("SetBullets", RPCMode.Others,loadedBullets);
			}
			
			// The reload starts on the tick the magazine empties, and it is started only once
			// because of the reloading flag.
			if (loadedBullets == 0 && !reloading){
				lastReload = Time.time;
				reloading = true;
				networkView.RPC("ReloadingGun", RPCMode.Others,reloading);
			}
				
			
			// After reloadTime seconds the magazine is refilled and clients are told the new count
			// and that reloading has ended.
			if(reloading && Time.time - lastReload >= reloadTime){
				loadedBullets = maxBullets;
				reloading = false;
				networkView.RPC("SetBullets", RPCMode.Others,loadedBullets);
				networkView.RPC("ReloadingGun", RPCMode.Others,reloading);
			}
		}
	}
	
	/* Calculates a random spread vector*/
	public Vector3 RandomSpreadDirection (){
		// Each axis gets an independent tilt in [-spread, spread]; with 0.5 degrees the two tilts
		// stay within about 0.7 degrees of forward.
		float randomDeg = Random.Range(-1 * bulletSpread, bulletSpread);
		Quaternion deviation = Quaternion.AngleAxis(randomDeg, transform.up);
		Vector3 dir = deviation * transform.forward;
		
		float randomDeg2 = Random.Range(-1 * bulletSpread, bulletSpread);
		Quaternion deviation2 = Quaternion.AngleAxis(randomDeg2, transform.right);
		dir = deviation2 * dir;
		
		return dir;
	}
	
	// Server function, sets the bullets of the weapon
	[RPC]
	public void  SetBullets ( int num  ){
		loadedBullets = num;
	}
	
	// Server function, toggles the reload status
	[RPC]
	public void  ReloadingGun ( bool val  ){
		reloading = val;
	}
	
	// Called when a ship enters a pilot's ShipShield trigger
	public virtual void  InsideShield ( ShipShield shield  ){
		// A list, not a set: entering the same shield twice adds it twice, and Remove takes out
		// only one entry.
		inShields.Add(shield);
	}
	
	// Called when a ship exits a pilot's ShipShield trigger
	public virtual void  OutOfShield ( ShipShield shield  ){
		inShields.Remove(shield);
	}
}
