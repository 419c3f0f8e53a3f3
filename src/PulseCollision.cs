/*
 * On the server only, a pulse that hits a ship whose root carries ShipInfo deals pulseDamage
 * credited to pulseOwner and shoves that ship with an impulse. Any collision then spawns
 * pulseExplosion over the network and destroys the pulse.
 */
using UnityEngine;

public class PulseCollision: MonoBehaviour{
	
	public Detonator pulseExplosion;
	public int pulseDamage = 400;
	public int pulseForce = 1000000;
	public string shipType;
	public int pulseOwner;
	
	public void OnCollisionEnter(Collision collision){
		// Only do stuff on server
		if(Network.isServer){
			Transform contactTransform = collision.collider.transform.root;
			if(contactTransform != null && contactTransform.GetComponent(typeof(ShipInfo)) != null){
				((ShipInfo)(contactTransform.GetComponent(typeof(ShipInfo)))).ApplyDamage(pulseDamage,pulseOwner,shipType,collision.contacts[0].point,collision.contacts[0].normal,false,false,false,-1);
				ContactPoint contact = collision.contacts[0];
				// Points from the pulse centre to the ship's root, and normalizing makes the
				// impulse size exactly pulseForce.
				Vector3 forceDirection = contactTransform.transform.position - transform.position;
				contactTransform.rigidbody.AddForceAtPosition(forceDirection.normalized*pulseForce,contact.point,ForceMode.Impulse);
			}
			Network.Instantiate(pulseExplosion, transform.position, transform.rotation, 0);
			Network.RemoveRPCs(this.networkView.viewID);
			Network.Destroy(this.networkView.viewID);
		}
	}
}
