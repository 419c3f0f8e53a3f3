/*
 * Opens the ship display on click, but only while the local team isn't 0 and the player manager
 * reports the player as not alive.
 */
using UnityEngine;

[System.Serializable]
public class ShowShipMenu : MonoBehaviour {
	TeamUI teamUI;
	
	public virtual void Start ()
	{
		teamUI = (TeamUI)GameObject.Find ("TeamUI").GetComponent (typeof(TeamUI));
	}
	
	public virtual void OnClick ()
	{
		if (collider.enabled) {
			teamUI.DisplayShips ();
		} 
	}
	
	public virtual void OnEnable ()
	{
		// OnEnable can run before Start, so TeamUI is looked up here if it is still missing.
		if (!teamUI) {
			Start ();
		} 
		
		// A disabled collider both blocks clicks and makes OnClick skip the display.
		if (teamUI.GetLocalTeam () == 0 || teamUI.pManager.GetAlive ()) {
			gameObject.collider.enabled = false;
		} else {
			gameObject.collider.enabled = true;
		} 
	}
	
	public virtual void Main ()
	{
	}
}
