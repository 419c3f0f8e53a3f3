using UnityEngine;

/// <summary>
/// Unregisters a hosted game, disconnects from the network, then quits the application.
/// </summary>
public class QuitButton : MonoBehaviour {
	public void OnClick() {
		if(Network.isServer) {
			MasterServer.UnregisterHost();
		}
		Network.Disconnect();
		Application.Quit();
	}
}
