/*
 * Sets the panel's starting visibility from the network role and hides the panel when the Menu key
 * is pressed.
 */
using UnityEngine;

[System.Serializable]
public class TeamPanel : MonoBehaviour {
	public bool startActiveOnServer;
	public bool useStart;
	
	public TeamPanel ()
	{
		useStart = true;
	}
	
	public virtual void Start ()
	{
		// With useStart set, the server shows the panel only if startActiveOnServer is true, and
		// other peers get the opposite.
		if (useStart) {
			if (Network.isServer) {
				gameObject.SetActive (startActiveOnServer);
			} else {
				gameObject.SetActive (!startActiveOnServer);
			} 
		} 
	}
	
	public virtual void Update ()
	{
		if (cInput.GetKeyDown ("Menu")) {
			gameObject.SetActive (false);
		} 
	}
	
	public virtual void Main ()
	{
	}
}
