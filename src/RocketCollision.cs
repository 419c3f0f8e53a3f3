/*
 * On the server, a rocket hitting a ship whose root carries ShipInfo deals rocketDamage credited
 * to rocketOwner. On any collision it then asks every peer, through ParticleStore's RPC, to play
 * rocketExplosion at its pose, and destroys itself.
 */
using UnityEngine;

public class RocketCollision: MonoBehaviour{
	
	public ExplosionType rocketExplosion;
	public int rocketDamage = 500;
	public string shipType;
	public int rocketOwner;
	
	public void OnCollisionEnter(Collision collision){
		// Only do stuff on server
		if(Network.isServer){
			Transform contactTransform = collision.collider.transform.root;
			if(contactTransform != null && contactTransform.GetComponent(typeof(ShipInfo)) != null){
				((ShipInfo)(contactTransform.GetComponent(typeof(ShipInfo)))).ApplyDamage(rocketDamage,rocketOwner,shipType,collision.contacts[0].point,collision.contacts[0].normal,false,false,false,-1);
			}
			// The enum travels through the RPC as an int.
			int explosionInt = (int)rocketExplosion;
			GameObject pStore = GameObject.Find("ParticleStore");
			pStore.networkView.RPC("ClientExplosion",RPCMode.All,explosionInt,transform.position,transform.rotation);
			Network.RemoveRPCs(this.networkView.viewID);
			Network.Destroy(this.networkView.viewID);
		}
	}
}
