using UnityEngine;

[System.Serializable]
public class BulletControl : MonoBehaviour
{
	// how long the bullet will stay alive in seconds
	public int lifeTime = 2;
	
	// the starting speed of the bullet
	private Vector3 velocity;
	
	public ExplosionType bulletExplosion; // the death particle effect this bullet spawns
	
	// the damage that this bullet causes to ship HP when it hits
	// another player
	public int bulletDamage = 15;
	// the damage that this bullet causes to ship shields when it hits
	// another player who has shields up
	public int bulletShieldDamage = 5;
	
	// the type of the ship who launched the bullet
	public string shipType;
	
	// the id of the ship who launched the bullet
	public int bulletOwner;
   
	void  Start ()
	{		
		spawnTime = Time.time;
		delay = true;
	}
	
	private float spawnTime;
	private float spawnDelay = 0.025f;
	private bool delay;
	
	public virtual void  FixedUpdate (){
		
		// Only the server moves and expires bullets; clients just see the networked object.
		if (Network.isServer){
			// remove bullets if lifetime expires
			if ( (Time.time - spawnTime) >= lifeTime )
				Destroy();	
		}
			
		if (Network.isServer){
					// move the bullet
					Move();
		}
	}
	
	public virtual void  Move (){

		RaycastHit hit = new RaycastHit();
		
		// The ray only reaches as far as the bullet will travel this physics step, so a hit here
		// means the bullet would pass through the collider before the next step.
		if ( velocity.magnitude > 0 && Physics.Raycast(transform.position, transform.forward, out hit, (velocity.magnitude * ( Time.fixedDeltaTime)) ) ){
			// A ship hit counts only if it is not part of the same root object as the bullet.
			if (hit.transform != null && hit.transform.GetComponent(typeof(ShipInfo)) != null && hit.transform.root!=transform.root){
				// Hull damage is applied only when the ship has no shield or its shield is at zero
				// percent; bulletShieldDamage is not used here.
				if(((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield == null || ((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).shipShield.GetShieldPercent() == 0)
					((ShipInfo)hit.transform.GetComponent(typeof(ShipInfo))).ApplyDamage(bulletDamage, bulletOwner, shipType, hit.point, hit.normal, false, false, false, -1);
			}
			else if (hit.transform.tag == "Mine"){
				StartCoroutine_Auto(((MineCollision)hit.transform.GetComponent(typeof(MineCollision))).Explode());
			}
			else if (hit.transform.tag == "Missile"){			
				if(hit.transform.GetComponent(typeof(MissileCollision)))
				 ((MissileCollision)hit.transform.GetComponent(typeof(MissileCollision))).Explode();
				else if(hit.transform.GetComponent(typeof(TVCollision)))
				 ((TVCollision)hit.transform.GetComponent(typeof(TVCollision))).Explode();
			}
			
			// Trigger colliders let the bullet keep flying after any hit effects above; solid
			// colliders end it.
			if (!hit.collider.isTrigger)
				Explode();
			else
				transform.Translate(velocity * ( Time.fixedDeltaTime));
		}
		else {
			// we are not close to anything so lets just move the bullet
			transform.Translate(velocity * ( Time.fixedDeltaTime));
		}
	}
	
	public virtual void  Explode (){
		int particleIndex = (int)bulletExplosion;
		// put the explosion where the bullet is
		// then remove the bullet
		
		GameObject particleStore = GameObject.Find("ParticleStore");
		// The explosion is sent as an RPC to all peers so each one spawns the effect at the
		// bullet's last position.
		particleStore.networkView.RPC("ClientExplosion", RPCMode.All, new object[] {particleIndex,transform.position,transform.rotation});	
		
		Destroy();
	}
	
	
	/// <summary>
	/// RPCs are removed before the object is destroyed so buffered calls are not replayed for
	/// players who join later.
	/// </summary>
	public virtual void  Destroy (){
		// Clean up network references
		// Destroy gameObject
		
		Network.RemoveRPCs(networkView.viewID);
		Network.Destroy(networkView.viewID);
	}
	
	
	// Called by the unit creating this bullet
	// in order to set the local velocity
	public virtual void  SetVelocity ( Vector3 vel  ){
	
		// Velocity is stored in local space because Translate moves in local space by default.
		velocity = transform.InverseTransformDirection(vel);
	}
}
