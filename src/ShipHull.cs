using UnityEngine;

public class ShipHull : MonoBehaviour {

	public ShipInfo info;
	
	/// <summary>
	/// Hull hits deal plain projectile damage, with no weak point or shake handling and pilot id
	/// -1.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision) {
		Debug.Log("OnCollisionEnter HULL");
		if(Network.isServer) {
			//Hitting a projectile since this is the only collider which doesn't have a isTrigger & not hitting the terrain
			Transform trans = collision.collider.transform.root;
			Projectile projectile = (Projectile)trans.GetComponent(typeof(Projectile));
			if(projectile) {
				info.ApplyDamage(projectile.damage, projectile.owner, projectile.shipType, collision.contacts[0].point, collision.contacts[0].normal, false, false, false, -1);
				projectile.Explode();
			}
			
		}
	}
}
