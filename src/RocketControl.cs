/*
 * On the server, pushes the rocket forward every physics step and destroys it after lifeTime
 * seconds; the Detach RPC unparents it.
 */
using UnityEngine;

public class RocketControl: MonoBehaviour{
	
	public int lifeTime = 10;
	private float spawnTime;
	private float parentDelay = 1;
	private float rocketAccel = 1;
	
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
			
			// The force is applied in the rocket's local frame, so it follows the heading.
			rigidbody.AddRelativeForce(Vector3.forward*rocketAccel);
		}
	}
	
	[RPC]
	public void Detach(){
		transform.parent = null;
	}
}
