/*
 * On click connects to the inspector-set address and port, and loads Assault only when
 * Network.Connect reports no immediate error.
 */
using System;
using UnityEngine;

[Serializable]
public class QuickJoin : MonoBehaviour
{
    public string remoteIP;
    public int remotePort;

    public QuickJoin()
    {
        remoteIP = "192.168.1.105";
        remotePort = 25001;
    }

    public virtual void OnClick()
    {
        if (Network.Connect(remoteIP, remotePort) == NetworkConnectionError.NoError)
            Application.LoadLevel("Assault");
    }

    public virtual void Main() { }
}
