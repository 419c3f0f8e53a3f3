/*
 * Connects straight to a host, by IP on port 25001 or by GUID. On success it loads the Assault
 * scene; on failure it passes the error to the connecting window.
 */
using UnityEngine;

public class DirectConnect : MonoBehaviour {
	
	public UIInput input;
	public UICheckbox ipCheck;
	public ConnectingWindow cWindow;

	public virtual void OnClick(){
		Debug.Log("Trying to directly connect to: " + input.text);
		NetworkConnectionError success;
		// ipCheck checked implies input text is IP address
		// otherwise it is a GUID
		if (ipCheck.isChecked)
		{
			Debug.Log("IP Connect");
			success = Network.Connect(input.text, 25001);
		} else {
			Debug.Log("GUID Connect");
			success = Network.Connect(input.text);
		}
		Debug.Log("success: " + success);
		if(success == NetworkConnectionError.NoError)
			Application.LoadLevel("Assault");
		else{
			// The window is put into its connecting state before the error is handed to it.
			cWindow.Connecting();
			cWindow.OnFailedToConnect(success);
		}
	}
}
