/*
 * Each physics tick, re-registers a structure through its HyperInhibitor in the sector's inhibit
 * list for its team whenever its transform is missing from that list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class HyperStructure : MonoBehaviour  {
	
	public HyperInhibitor inhib;
	public PilotControls pilotControls;
	public ShipInfo info;

	public void FixedUpdate(){
		if ( pilotControls.currentSector ){
			List<Transform> inhibited;
			if ( info.team == 1 )
				inhibited = pilotControls.currentSector.inhibitTeam2;
			else
				inhibited = pilotControls.currentSector.inhibitTeam1;
			if ( inhibited.Contains( transform ) == false )
				inhib.Inhibit();
		}
	}
}
