using UnityEngine;

/// <summary>
/// Once per refreshRate seconds (1 by default), copies PlayerManager's kill list into the fixed
/// rows of grid. Rows beyond the end of the list are hidden. Each row's KillRecord gets the killer,
/// the victim and the weapon text, and the two names are colored by the team numbers stored in each
/// kill.
/// </summary>
public class KillUpdater : MonoBehaviour {
	
	public GameObject[] grid;
	
	private float refreshRate;
	private float lastRefresh;
	public PlayerManager pManager;
	
	private Color team1Color;
	private Color team2Color;
	private Color crewColor;
	
	public KillUpdater(){
		refreshRate = 1;
	}
	
	public virtual void Start(){
		// The PlayerManager is found by object name, which replaces any value set in the
		// inspector.
		pManager = GameObject.Find("PlayerManager").GetComponent(typeof(PlayerManager)) as PlayerManager;
		// Setting lastRefresh one interval back makes the first Update refresh at once.
		lastRefresh = Time.time - refreshRate;
		team1Color = pManager.localPlayerBox.normal.textColor;
		team2Color = pManager.enemyBox.normal.textColor;
		crewColor = pManager.crewMateBox.normal.textColor;
	}

	public virtual void Update(){
		if(Time.time - lastRefresh >= refreshRate)
			RefreshList();
	}
	
	public virtual void RefreshList(){
		UpdateGrid();
		lastRefresh = Time.time;
	}
	
	public virtual void UpdateGrid(){
		int index = 0;
		KillRecord kRecord;
		foreach(KillData kData in pManager.kills){
			// Kills beyond the number of rows are not shown. Example: 8 kills and 5 rows show the
			// first 5 in list order.
			if(index >= grid.Length)
				break;
			kRecord = grid[index].GetComponent(typeof(KillRecord)) as KillRecord;
			UpdateKill(kRecord, kData);
			index++;
		}
		// Rows past the last kill are switched off, for example rows 3 and 4 when there are 3
		// kills. UpdateKill switches a row back on when it is used.
		for(; index < grid.Length; index++){
			GameObject emptyGrid = grid[index];
			emptyGrid.SetActive(false);
		}
	}
	
	public virtual Color GetTeamColor(PlayerData player){
		if(pManager.GetLocalId() == player.playerId || pManager.IsPlayerInCrew(player))
			return crewColor;
		else if(player.team == 1)
			return team1Color;
		else if(player.team == 2)
			return team2Color;
		else
			return Color.white;
	}
	
	public virtual Color GetColor(int team){
		// In kill data, team 3 means crew. Team 0 or any other value gives white.
		if(team == 3)
			return crewColor;
		else if(team == 1)
			return team1Color;
		else if(team == 2)
			return team2Color;
		else
			return Color.white;
	}
	
	public virtual void UpdateKill(KillRecord record, KillData data){
		record.gameObject.SetActive(true);
		record.killer.text = data.killer;
		record.killer.color = GetColor(data.killerTeam);
		record.killed.text = data.killed;
		record.killed.color = GetColor(data.killedTeam);
		record.weapon.text = data.killedBy;
	}
}
