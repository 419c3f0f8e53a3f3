/*
 * On click, submits the local player's pending ship to the launch queue with its id, team,
 * seat-to-player array and class. The host calls QueueShip directly, while a client sends the same
 * call to the server as an RPC. Nothing happens if there is no pending ship.
 */
using UnityEngine;

[System.Serializable]
public class LaunchButton : MonoBehaviour 
{
    private TeamUI teamUI;

    public void Start() { teamUI = GameObject.Find("TeamUI").GetComponent<TeamUI>(); }

    public void OnClick() {
        PendingTeamShip pendingShip = teamUI.GetMyPendingShip();
        if(pendingShip != null)
        {
        	int shipClass = (int)pendingShip.shipPrefab.GetComponent<ShipInfo>().shipClass;
            if(Network.isServer)
                teamUI.QueueShip(pendingShip.id, teamUI.GetLocalTeam(), DataUtils.GetIntArrayFromDictionary(pendingShip.players, pendingShip.shipPrefab.GetComponent<ShipInfo>().seats), shipClass);
            else
                teamUI.networkView.RPC("QueueShip", RPCMode.Server, pendingShip.id, teamUI.GetLocalTeam(), DataUtils.GetIntArrayFromDictionary(pendingShip.players, pendingShip.shipPrefab.GetComponent<ShipInfo>().seats), shipClass);
        }
    }
}
