/*
 * Switches a connection UI between a server browser panel and a connecting/message panel.
 * Connecting shows progress text with a Cancel button. GenericError, which Unity's disconnect and
 * connect-failure callbacks also trigger, shows the message with an OK button, hides the target
 * panel and frees the cursor. CloseWindow disconnects, returns to the browser and can load the
 * scene.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectingWindow : MonoBehaviour
{
    public string scene;
    public UILabel label;
    public GameObject browserPanel;
    public UILabel buttonLabel;
    public GameObject connectingPanel;
    public GameObject targetPanel;
    string connectingMsg;

    public ConnectingWindow()
    {
        connectingMsg = "Connecting....";
    }

    /// <summary>
    /// Start overwrites any inspector value, so once started the scene loaded is MainMenu.
    /// </summary>
    public virtual void Start() { scene = "MainMenu"; }

    public virtual void Connecting()
    {
        Debug.Log("Connecting");
        label.text = connectingMsg;
        connectingPanel.SetActive(true);
        browserPanel.SetActive(false);
        buttonLabel.text = "Cancel";
    }

    public virtual void LoadScene()
    {
        Debug.Log("LoadScene");
        Application.LoadLevel(scene);
    }
    
    public virtual void GenericError(string msg)
    {
        Debug.Log(msg);
        label.text = msg;
        buttonLabel.text = "OK";
        connectingPanel.SetActive(true);
        browserPanel.SetActive(false);
        targetPanel.SetActive(false);
        Screen.lockCursor = false;
    }

    public virtual void OnDisconnectedFromServer(NetworkDisconnection info) { GenericError("Disconnected from server: " + info); }

    public virtual void OnFailedToConnect(NetworkConnectionError error) { GenericError("Could not connect to server: " + error); }

    public virtual void CloseWindow(bool load)
    {
        // Disconnect runs first, so the same button cancels a pending connection or ends an open
        // one.
        Network.Disconnect();
        browserPanel.SetActive(true);
        connectingPanel.SetActive(false);
        if (load)
            LoadScene();
    }

    public virtual void SuccessClose() { connectingPanel.SetActive(false); }

    public virtual void Main() { }
}
