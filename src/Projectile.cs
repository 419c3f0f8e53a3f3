/*
 * Server-driven projectile: it is destroyed after lifeTime seconds, can accelerate after
 * accelDelay, turns to face its velocity, and explodes on hitting anything but a ship or on losing
 * its health to other projectiles. Explode broadcasts an effect through ParticleStore before
 * DestroyThis removes the networked object.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour {
	public ExplosionType explosion;
	public int damage = 15;
	public int shieldDamage = 5;
	public float health = 10;
	public string shipType;
	public int owner;
	public int lifeTime = 2;
	/// <summary>
	/// Set in Awake, when the object is created, which fixes the start of both lifeTime and accelDelay.
	/// </summary>
	private float spawnTime;

	public bool accel = false;
	public float accelValue = 1.0f;
	public float accelDelay = 1.0f;

	public int multiplier=1;

	public MonoBehaviour preDestroyScript;
	public string preDestroyFunction;

	public bool alwaysShake = false;

	public int pilotId;
	public bool aimToVelocity = true;
	public bool lightBullet;

	private float collisionDelay = 2.0f;
	public Collider myCollider;

	public virtual void Awake() {
		spawnTime = Time.time;
	}

	public virtual void OnCollisionEnter(Collision collision) {
		// Collisions with objects whose root carries ShipCollision are not handled here.
		if (Network.isServer && !(ShipCollision)collision.collider.transform.root.GetComponent(typeof(ShipCollision))) {
			Transform projectile = collision.collider.transform.root;
			if (projectile && (Projectile)collision.collider.transform.root.GetComponent(typeof(Projectile))) {
				// The other projectile's damage comes off this one's health, so with health 10 a
				// hit for 15 destroys it at once.
				this.health -= ((Projectile)collision.collider.transform.root.GetComponent(typeof(Projectile))).damage;
				if (health<=0) {
					this.Explode();
				}
			}
			else {
				this.Explode();
			}
		}
	}

	public virtual void LeftSector() {
		// Leaves exactly one second of life: with lifeTime 2, spawnTime becomes now minus 1, so
		// elapsed time reaches 2 one second later.
		spawnTime = Time.time-lifeTime+1;
	}

	public virtual void FixedUpdate () {
		if (Network.isServer) {
			if ((Time.time-spawnTime)>=lifeTime) {
				DestroyThis();
			}
			if (accel && ((Time.time - spawnTime)>=accelDelay)) {
				rigidbody.AddRelativeForce(Vector3.forward* accelValue);
			}

			if (aimToVelocity) transform.rotation = Quaternion.LookRotation(rigidbody.velocity);
		}
	}

	public virtual void DestroyThis() {
		if (preDestroyScript) preDestroyScript.Invoke(preDestroyFunction, 0.0f);
		// Buffered RPCs for this view are removed so later joiners are not sent calls for a
		// removed object.
		Network.RemoveRPCs(networkView.viewID);
		if (networkView) Network.Destroy(networkView.viewID);
	}

	public virtual void Explode() {
		int expType = (int)this.explosion;
		GameObject particleStoreObj = GameObject.Find("ParticleStore");
		particleStoreObj.networkView.RPC("ClientExplosion", RPCMode.All, expType, transform.position, transform.rotation);
		DestroyThis();
	}
}
