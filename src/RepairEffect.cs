/*
 * On each peer, matches both view IDs against every "Ship"-tagged object, aiming the bolt at the
 * target and parenting this effect to the structure.
 */
using System;
using UnityEngine;

[Serializable]
public class RepairEffect : MonoBehaviour {
	public LightningBolt bolt;

	[RPC]
	public void InitRepairEffect (NetworkViewID targetView, NetworkViewID structureView){
		Transform t = null;
		foreach ( GameObject ship in GameObject.FindGameObjectsWithTag( "Ship" )){
			if ( ship.networkView.viewID == targetView )
				t = ship.transform;
			if ( ship.networkView.viewID == structureView )
				transform.parent = ship.transform;
		}
		if ( t )
			bolt.target = t;
	}
}
