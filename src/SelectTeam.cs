/*
 * On click, joins the chosen team. In random mode it joins the smaller team, or team 1 or 2 at
 * random on a tie, and then hides the team panel.
 */
using UnityEngine;

[System.Serializable]
public class SelectTeam : MonoBehaviour {
	public int team;
	public bool random;
	public PlayerManager pManager;
	public GameObject teamPanel;
	public SpectatorCamera mainCam;
	
	public virtual void OnClick ()
	{
		if (random) {
			// If team one is larger, for example 3 against 2, the player goes to team two.
			if (pManager.teamOnePlayerInfo.Count > pManager.teamTwoPlayerInfo.Count) {
				pManager.JoinTeam (2);
			} else if (pManager.teamTwoPlayerInfo.Count > pManager.teamOnePlayerInfo.Count) {
				pManager.JoinTeam (1);
			} else {
				// Range with int bounds excludes the max, so this yields 1 or 2.
				int randTeam = Random.Range (1, 3);
				pManager.JoinTeam (randTeam);
			}
		} else {
			pManager.JoinTeam (team);
		}
		
		teamPanel.SetActive (false);
	}
	
	public virtual void Main ()
	{
	}
}
