/*
 * Lets a living player who is on a team abandon their ship from the escape menu, and closes the
 * menu afterward.
 */
using UnityEngine;

public class AbandonShip : MonoBehaviour {

	public PlayerManager pManager;
	public TeamUI teamUI;
	public GameObject escapeMenu;

	public virtual void OnEnable () {
		// On team 0, or when the local player is dead, the collider is turned off, and OnClick
		// checks that same collider.
		if(teamUI.GetLocalTeam() == 0 || !teamUI.pManager.GetAlive())
			gameObject.collider.enabled = false;
		else
			gameObject.collider.enabled = true;
	}
	
	public virtual	void OnClick(){
		if(collider.enabled){
			pManager.TryAbandonShip();
			escapeMenu.SetActive(false);
		}
	}
}
