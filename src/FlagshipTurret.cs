/*
 * Maps a target's ship class to one of five priority values set on the component, and on Start
 * detaches the turret from its parent so it no longer follows that transform.
 */
using UnityEngine;

public class FlagshipTurret : MonoBehaviour {
	public int fighterPriority;
	public int corvPriority;
	public int frigatePriority;
	public int capPriority;
	public int flagPriority;
	
	public virtual void Start () {
		transform.parent = null;
	}
	
	public virtual int GetPriorityForClass (ShipClass targetClass) {
		// Any class not matched below yields priority 0.
		int priority = 0;
		if(targetClass == ShipClass.CAPITAL) {
			priority = capPriority;
		}
		else if(targetClass == ShipClass.FRIGATE) {
			priority = frigatePriority;
		}
		else if(targetClass == ShipClass.MOTHER) {
			priority = flagPriority;
		}
		else if(targetClass == ShipClass.CORVETTE) {
			priority = corvPriority;
		}
		else if(targetClass == ShipClass.FIGHTER) {
			priority = fighterPriority;
		}
		return priority;
	}
}
