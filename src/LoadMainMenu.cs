using UnityEngine;

public class LoadMainMenu : MonoBehaviour {

	public virtual void OnClick () {
		Network.Disconnect();
		if(Network.isServer)
			MasterServer.UnregisterHost();
		Application.LoadLevel("MainMenu");
	}
}
