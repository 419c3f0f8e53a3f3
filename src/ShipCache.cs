/*
 * Keeps one list of ship transforms each for teams 1 and 2; other team numbers are ignored,
 * GetShips returns null for them, and otherwise it returns the live list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipCache : MonoBehaviour {

	public List<Transform> team1Ships = new List<Transform>();
	public List<Transform> team2Ships = new List<Transform>();

	public virtual void CacheShip (Transform ship, int team) {
		if (team == 1)
			team1Ships.Add (ship);
		else if (team == 2)
			team2Ships.Add (ship);
	}

	public virtual List<Transform> GetShips (int team) {
		List<Transform> ships = null;
		if (team == 1)
			ships = team1Ships;
		else if (team == 2)
			ships = team2Ships;
		
		return ships;
	}

	public virtual void RemoveShip (Transform ship, int team) {
		if (team == 1)
			team1Ships.Remove (ship);
		else if (team == 2)
			team2Ships.Remove (ship);
	}
	
	/// <summary>
	/// Replaces the lists rather than emptying them, so lists already returned by GetShips keep
	/// their old entries.
	/// </summary>
	public virtual void Clear() {
		team1Ships = new List<Transform>();
		team2Ships = new List<Transform>();
	}
}
