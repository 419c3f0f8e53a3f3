/*
 * On the server, destroys the networked pulse once lifeTime seconds have passed since Awake,
 * clearing its buffered RPCs first.
 */
using UnityEngine;

public class PulseControl: MonoBehaviour{
	
	public int lifeTime = 10;
	private float spawnTime;
	
	public void Awake () {
		spawnTime = Time.time;
	}
	
	public void FixedUpdate () {
		// Only do stuff on server
		if(Network.isServer){
			if((Time.time - spawnTime)>=lifeTime){
				Network.RemoveRPCs(this.networkView.viewID);
				Network.Destroy(this.networkView.viewID);
			}
		}
	}
}
