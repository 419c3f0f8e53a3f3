/*
 * Every pollTime seconds, asks TeamUI for the local player's place in the queue, by RPC to the
 * server from a client or by a direct call on the server. SetQueueLabel shows the answer.
 */
using UnityEngine;
using System.Collections;

public class LaunchScreen : MonoBehaviour {

	public UILabel label;
	public PlayerManager pManager;
	public TeamUI teamUI;
	public float pollTime;
	private float lastPoll;
	
	public LaunchScreen(){
		pollTime = 1.0f;
	}
	
	public virtual void Update(){
		// lastPoll starts at 0, so the first request goes out once Time.time passes pollTime.
		if(Time.time - lastPoll > pollTime){
			lastPoll = Time.time;
			RequestQueue();
		}
	}
	
	public virtual void RequestQueue(){
		if(!Network.isServer)
			teamUI.networkView.RPC("DeliverQueue", RPCMode.Server, pManager.GetLocalId(), pManager.GetLocalTeam(), pManager.GetLocalPlayer());
		else
			teamUI.DeliverQueue(pManager.GetLocalId(), pManager.GetLocalTeam(), pManager.GetLocalPlayer());
	}
	
	[RPC]
	public virtual void SetQueueLabel(int spotInQueue, int queueSize){
		label.text = "Position in Queue: " + spotInQueue;
	}
}
