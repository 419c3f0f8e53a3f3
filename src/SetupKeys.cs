using UnityEngine;

[System.Serializable]
public class SetupKeys : MonoBehaviour
{
	//sets up the default key bindings
	public void Start () 
	{
		// Runs at start, so any earlier binding for these actions is overwritten.
		cInput.SetKey("YawLeft","A");
		cInput.SetKey("YawRight","D");
		cInput.SetKey("ThrustForward","W");
		cInput.SetKey("ThrustBack","S");
		cInput.SetKey("RollRight","RightArrow");
		cInput.SetKey("RollLeft","LeftArrow");
	}
}
