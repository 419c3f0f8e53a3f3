/*
 * Turns on this button's collider only on the server, so only the server can click it.
 */
using UnityEngine;

public class InitServerControlButton : MonoBehaviour {

	public virtual void OnEnable () {
		if(Network.isServer)
			gameObject.collider.enabled = true;
		else
			gameObject.collider.enabled = false;
	}
}
