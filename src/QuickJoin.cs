using System;
using UnityEngine;

[Serializable]
public class QuickJoin : MonoBehaviour
{
    public string remoteIP;
    public int remotePort;

    public QuickJoin()
    {
        // Same default port as CreateDedicatedServer's serverPort.
        remoteIP = "192.168.1.105";
        remotePort = 25001;
    }

    public virtual void OnClick() { }

    public virtual void Main() { }
}
