/*
 * Spawns the explosion, makes following missiles lose their target on the server, removes this
 * view's buffered RPCs and destroys the ship.
 */
using UnityEngine;

public class ShipDestruction : MonoBehaviour {
	public Transform explosionPrefab;
	
	public virtual void ShipExplode() {
		Instantiate(explosionPrefab, transform.position, transform.rotation);
		if(Network.isServer) {
			foreach(Transform missile in ((ShipInfo)GetComponent(typeof(ShipInfo))).GetFollowingMissiles()) {
				((MissileControl)missile.GetComponent(typeof(MissileControl))).TargetLost();
			}
		}
		Network.RemoveRPCs(networkView.viewID);
		Destroy(gameObject);
	}
}
