/*
 * Marks this instance as a dedicated server at Start and, while acting as network server, shows an
 * on-screen label saying so.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class AuthServerNetworkLogic : MonoBehaviour
{
	public virtual void Start()
	{
		MasterServer.dedicatedServer = true;
	}

	public virtual void OnGUI()
	{
		if ( Network.isServer )
		{
			GUI.Label(new Rect(20, Screen.height - 50, 200, 20), "Running as a dedicated server");
		}
	}
}
