using System;
using UnityEngine;

[Serializable]
public class RefreshBrowser : MonoBehaviour
{
    public ServerBrowser browser;
    float lastRefresh;
    int refreshDelay;

    public RefreshBrowser()
    {
        refreshDelay = 4;
    }

    /// <summary>
    /// Asks the master server once on wake, under the key the browser lists; the reply arrives
    /// asynchronously.
    /// </summary>
    public virtual void Awake() { MasterServer.RequestHostList(browser.gameName + "-" + browser.versionLabel.text); }

    public virtual void OnClick()
    {
        // lastRefresh 0 means never refreshed; clicks within refreshDelay seconds of the last
        // refresh are ignored.
        if (lastRefresh == 0 || Time.time - lastRefresh > refreshDelay)
        {
            browser.Refresh();
            lastRefresh = Time.time;
        }
    }

    public virtual void Main() { }
}
