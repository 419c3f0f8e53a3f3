using UnityEngine;

[System.Serializable]
public class Guidable : MonoBehaviour
{
	// whether or not the object is a homing target
	public bool fighter;
	public bool corvette;
	public bool frigate;
	public bool capital;
	public bool collector;
	public bool missile;
	
	// the team # of this object
	public int team = 0;
	
}
