using System;
using UnityEngine;

[Serializable]
public class HyperSpawn : MonoBehaviour {
	
	// Seconds until ShipQueue may launch here again; counts down to exactly 0 and stays there.
	public float spawnDelay;
	
	public virtual void Update() {
		if(spawnDelay > 0) spawnDelay = Mathf.Max(spawnDelay - Time.deltaTime, 0);
	}
}
