using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class ServerElement : MonoBehaviour
{
	public HostData connectionData;

	public UILabel nameLabel;

	public UILabel playersLabel;

	public UILabel addressLabel;

	public UILabel modeLabel;

	public UILabel pingLabel;

	public GameObject connectingWindow;

	public string ip;

	public bool full;

	private Ping serverPing;

	private bool pingSet;

	public virtual void SetConnectionData(HostData data)
	{
		connectionData = data;
	}

	/// <summary>
	/// Does nothing until SetConnectionData has run, or for a full server. The comment field is used both as the mode
	/// label and as the level to load.
	/// </summary>
	public virtual void OnClick()
	{
		if (connectionData != null && !full)
		{
			Debug.Log(RuntimeServices.op_Addition("Trying to connect to: ", connectionData.gameName));
			Network.Connect(connectionData);
			Application.LoadLevel(connectionData.comment);
		}
	}

	public virtual void SetPing()
	{
		serverPing = new Ping(ip);
	}

	public virtual void Update()
	{
		// The ping result is written once; pingSet stops later frames from overwriting it.
		if (!pingSet && serverPing != null && serverPing.isDone)
		{
			pingLabel.text = serverPing.time.ToString();
			pingSet = true;
		}
	}
}
