/*
 * Leaves the current game, first unregistering from the master server when hosting, and returns to
 * the main menu.
 */
using UnityEngine;

public class LoadMainMenu : MonoBehaviour {

	public virtual void OnClick () {
		if(Network.isServer)
			MasterServer.UnregisterHost();
		Network.Disconnect();
		Application.LoadLevel("MainMenu");
	}
}
