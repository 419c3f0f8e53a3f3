/*
 * Each frame shows the local player's resources on this label and copies them into res for cost
 * checks. The player is looked up once in Start, so if none was found the label shows "?" and res
 * stays unchanged.
 */
using UnityEngine;

[System.Serializable]
public class PollResources : MonoBehaviour 
{
	private PlayerData myPlayer;
	private PlayerManager pManager;
	private UILabel myLabel;
	public string labelPrefix;
	public int res;

	public PollResources()
	{
		labelPrefix = "Resources: ";
	}

	public void Start()
	{
		pManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
		myPlayer = pManager.LookupPlayerWithoutTeam(pManager.GetLocalId());
		myLabel = GetComponent<UILabel>();
	}

	public void Update()
	{
		if(myPlayer != null)
		{
			myLabel.text = labelPrefix + myPlayer.res;
			res = myPlayer.res;
		} else
		{
			myLabel.text = labelPrefix + "?";
		}
	}
}
