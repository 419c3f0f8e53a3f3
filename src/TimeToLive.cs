/*
 * Once lifeTime seconds have passed since Start, removes the networked object's buffered RPCs and
 * then destroys it across the network. By default only the server does this.
 */
using UnityEngine;

[System.Serializable]
public class TimeToLive : MonoBehaviour
{
	public float lifeTime;
	public bool serverOnly = true;
	
	private float spawnTime;
	
	public void Start ()
	{
		spawnTime = Time.time;
	}

	public void FixedUpdate ()
	{
		if (!serverOnly || serverOnly && Network.isServer) {
			if ((Time.time - spawnTime) > lifeTime) {
				Network.RemoveRPCs (this.networkView.viewID);
				Network.Destroy (this.networkView.viewID);
			}
		}
	}
}
