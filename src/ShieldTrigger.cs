/*
 * On the server, when an object whose root is tagged Ship enters or leaves this trigger, each
 * ProjectileLauncher under that root is told it is inside or outside shipShield. Clients do
 * nothing.
 */
using UnityEngine;

public class ShieldTrigger : MonoBehaviour {
	public ShipShield shipShield;
	
	public virtual void OnTriggerEnter (Collider other) {
		//Projectiles are tagged as ship!
		if(Network.isServer && other.transform.root.tag == "Ship") {
			ProjectileLauncher[] launchers = other.transform.root.GetComponentsInChildren<ProjectileLauncher>();
			foreach(ProjectileLauncher launcher in launchers) {
				launcher.InsideShield(shipShield);
			}
		}
	}
	
	public virtual void OnTriggerExit (Collider other) {
		//Projectiles are tagged as ship!
		if(Network.isServer && other.transform.root.tag == "Ship") {
			ProjectileLauncher[] launchers = other.transform.root.GetComponentsInChildren<ProjectileLauncher>();
			foreach(ProjectileLauncher launcher in launchers) {
				launcher.OutOfShield(shipShield);
			}
		}
	}
}
