/*
 * On click, asks the spectator camera to move to the given team's mothership.
 */
using UnityEngine;

[System.Serializable]
public class MoveMainCam : MonoBehaviour {
	public SpectatorCamera mainCam;
	public int team;
	
	public virtual void OnClick ()
	{
		mainCam.MoveToMothership (team);
	}
	
	public virtual void Main ()
	{
	}
}
