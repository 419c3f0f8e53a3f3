/*
 * Closes the linked ConnectingWindow on click, which disconnects and, when loadScene is set, loads
 * its scene.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectingButton : MonoBehaviour
{
    public ConnectingWindow connectingWindow;
    public bool loadScene;

    public virtual void OnClick() { connectingWindow.CloseWindow(loadScene); }

    public virtual void Main() { }
}
