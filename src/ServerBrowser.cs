/*
 * Fills a UI grid with one clickable button per game host listed by Unity's master server. Awake
 * waits one second and then calls Refresh. Refresh asks for hosts of gameName plus the version
 * text, destroys the grid's old buttons and builds new ones from PollHostList. PollHostList
 * returns the last list received, so a request just sent may not be reflected yet. Each button's
 * ServerElement gets the host's details, and keyboard navigation is chained from the up control
 * through every button to the down control.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class ServerBrowser : MonoBehaviour
{
	public GameObject serverButtonPrefab;

	public UIGrid grid;

	public string gameName;

	public UILabel versionLabel;

	public GameObject connectingWindow;

	public UIButtonKeys upButtonKeys;

	public UIButtonKeys downButtonKeys;

	public ServerBrowser()
	{
		// Refresh requests the type "BattleOfTauCeti-" followed by the version label text.
		gameName = "BattleOfTauCeti";
	}

	public virtual void Start()
	{
	}

	public virtual void Awake()
	{
		StartCoroutine(WaitRefresh());
	}

	public virtual IEnumerator WaitRefresh()
	{
		yield return new WaitForSeconds(1f);
		Refresh();
	}

	public virtual void Refresh()
	{
		MasterServer.RequestHostList(RuntimeServices.op_Addition(RuntimeServices.op_Addition(gameName, "-"), versionLabel.text));
		// Destroy is deferred to the end of the frame, so the old buttons are still children of
		// the grid for the rest of this call.
		IEnumerator enumerator = (UnityRuntimeServices.GetEnumerator(grid.transform));
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			Transform child = current as Transform;
			UnityRuntimeServices.Update(enumerator, current);
			UnityEngine.Object.Destroy(child.gameObject);
		}
		HostData[] hostList = MasterServer.PollHostList();
		int buttonIndex = 0;
		// Keeps each button's keys so the next button can link back to the previous one.
		UIButtonKeys[] createdKeys = new UIButtonKeys[hostList.Length];
		HostData[] hosts = hostList;
		int hostCount = hosts.Length;
		int hostIndex = 0;
		while (hostIndex < hostCount)
		{
			HostData hostData = hosts[hostIndex];
			string buttonText = null;
			// For one address A, port 25000 and guid G, this builds "[ A:25000 / G]".
			string addressText = "[ ";
			int index = 0;
			int ipCount = hostData.ip.Length;
			while (index < ipCount)
			{
				addressText = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(addressText, hostData.ip[index]), ":"), (object)hostData.port), " ");
				index++;
			}
			addressText = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(addressText, "/ "), hostData.guid), "]");
			buttonText = RuntimeServices.op_Addition(buttonText, addressText);
			// The label is the address text followed directly by the host comment, with no
			// separator.
			buttonText = RuntimeServices.op_Addition(buttonText, hostData.comment);
			GameObject buttonObject = (GameObject)UnityEngine.Object.Instantiate(serverButtonPrefab, grid.transform.position, grid.transform.rotation);
			buttonObject.transform.parent = grid.transform;
			buttonObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// Prefixes the clone's name with its index, so the fourth button starts with "3-".
			buttonObject.name = RuntimeServices.op_Addition(RuntimeServices.op_Addition((object)buttonIndex, "-"), buttonObject.name);
			grid.Reposition();
			UILabel label = ((UILabel)buttonObject.transform.GetComponentInChildren(typeof(UILabel)));
			label.text = buttonText;
			UIButtonKeys keys = ((UIButtonKeys)buttonObject.GetComponentInChildren(typeof(UIButtonKeys)));
			keys.selectOnDown = downButtonKeys;
			// The down control always points up to the newest button, so after the loop it leads
			// back to the last one.
			downButtonKeys.selectOnUp = keys;
			if (buttonIndex == 0)
			{
				keys.selectOnUp = upButtonKeys;
				upButtonKeys.selectOnDown = keys;
			}
			else
			{
				keys.selectOnUp = createdKeys[buttonIndex - 1];
				createdKeys[buttonIndex - 1].selectOnDown = keys;
			}
			ServerElement serverElement = (ServerElement)buttonObject.GetComponentInChildren(typeof(ServerElement));
			serverElement.SetConnectionData(hostData);
			serverElement.nameLabel.text = hostData.gameName;
			serverElement.playersLabel.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition((object)hostData.connectedPlayers, " / "), (object)hostData.playerLimit);
			// A host showing 8 / 8 counts as full, and ServerElement.OnClick then ignores clicks.
			serverElement.full = hostData.connectedPlayers >= hostData.playerLimit;
			serverElement.addressLabel.text = addressText;
			serverElement.modeLabel.text = hostData.comment;
			serverElement.pingLabel.text = "?";
			// Only the first address is pinged, so each host needs at least one IP; the "?" label
			// is replaced once the ping completes.
			serverElement.ip = hostData.ip[0];
			serverElement.SetPing();
			serverElement.connectingWindow = connectingWindow;
			createdKeys[buttonIndex] = keys;
			buttonIndex++;
			hostIndex++;
		}
	}
}
