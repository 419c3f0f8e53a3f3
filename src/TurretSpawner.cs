/*
 * Network-instantiates a turret at this spawner's pose, sets its team on every machine through a
 * buffered RPC, and stores the given sector in its PilotControls.
 */
using UnityEngine;

public class TurretSpawner : MonoBehaviour {
	
	public Transform turretPrefab;
	
	public virtual void SpawnTurret (int team, SectorControl sector) {
		Transform turret = (Transform)Network.Instantiate(turretPrefab, transform.position, transform.rotation, 0);
		NetworkView view = (NetworkView)turret.GetComponent(typeof(NetworkView));
		view.RPC("SetShipTeam", RPCMode.AllBuffered, team);
		((PilotControls)turret.GetComponent(typeof(PilotControls))).currentSector = sector;

	}
}
