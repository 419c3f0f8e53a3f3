using UnityEngine;

// Receives SyncAnimation from the person's animation script: the owner sends each new clip's name
// to the other peers, whose copy plays the same clip instead of choosing its own.
[RequireComponent(typeof(NetworkView))]
public class NetworkSyncAnimation : MonoBehaviour
{
	private string lastClip = "";

	public void SyncAnimation (string clip)
	{
		if (clip != lastClip && networkView.isMine) {
			lastClip = clip;
			networkView.RPC("PlaySyncedAnimation", RPCMode.Others, clip);
		}
	}

	// A player who joins gets the clip playing now.
	public void OnPlayerConnected (NetworkPlayer player)
	{
		lastClip = "";
	}

	[RPC]
	public void PlaySyncedAnimation (string clip)
	{
		GetComponent<AuthServerPersonAnimation>().enabled = false;
		animation.CrossFade(clip);
	}
}
