using System;
using UnityEngine;

[Serializable]
public class SpawnData : MonoBehaviour {
	
	public int team;
	// The ShipClass launched here, as int.
	public int shipClass;
	
	public virtual int GetShipClass() {
		return shipClass;
	}
}
