/*
 * Fills the scoreboard: a fixed array of row objects per team, team win labels, a spectator line
 * and server info. The server redraws from PlayerManager's lists whenever refreshRate seconds have
 * passed. A client only asks PlayerManager to update its client data and redraws when scoreUpdates
 * is set, then clears that flag. Start reads colors from the first row and from PlayerManager's
 * styles; a client requests server info by RPC, while the host sets it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ScoreUpdater : MonoBehaviour
{
	public GameObject[] team1Grid;
	public GameObject[] team2Grid;
	public UILabel team1Wins;
	public UILabel team2Wins;
	public UILabel specLabel;
	public UILabel serverLabel;
	private float refreshRate = 1;
	private float lastRefresh;
	public PlayerManager pManager;
	private Color backgroundColor;
	private Color crewColor;
	private Color textColor;
	private Color team1Color;
	private Color team2Color;
	private bool serverInfoSet;

	public void Start()
	{
		// Backdating lastRefresh by one refreshRate makes the first Update refresh immediately.
		lastRefresh = Time.time - refreshRate;
		UIWidget background = team1Grid[0].transform.Find("Background").GetComponent<UISlicedSprite>();
		backgroundColor = background.color;
		UIWidget text = team1Grid[0].transform.Find("Score").GetComponent<UILabel>();
		textColor = text.color;
		team1Color = pManager.localPlayerBox.normal.textColor;
		team2Color = pManager.enemyBox.normal.textColor;
		crewColor = pManager.crewMateBox.normal.textColor;
		if(!Network.isServer)
			pManager.networkView.RPC("RequestServerInfo", RPCMode.Server, pManager.GetLocalPlayer());
		else
		{
			// The description appends the host's IP address and GUID to the saved ServerDesc text,
			// and the size is the connection limit.
			string desc = PlayerPrefs.GetString("ServerDesc") +  "\n [ " + Network.player.ipAddress + " / " + Network.player.guid + " ]";
			int size = Network.maxConnections;
			pManager.SetServerInfo(desc, size);
		}
	}

	public void OnEnable()
	{
	    RefreshList();
	}

	public void Update ()
	{
		if(Time.time - lastRefresh >= refreshRate)
			RefreshList();

		if(pManager.scoreUpdates)
		{
			UpdateTeamGrid(team1Grid, pManager.teamOnePlayerInfo, 1);
			UpdateTeamGrid(team2Grid, pManager.teamTwoPlayerInfo, 2);
			UpdateSpectators();
			UpdateTeamScore(1, pManager.team1Score);
			UpdateTeamScore(2, pManager.team2Score);

			// Clearing the flag after drawing means each batch of changes is drawn only once,
			// until something sets it again.
			pManager.scoreUpdates = false;
		}
	}

	public void RefreshList()
	{
		if(!Network.isServer)
			pManager.UpdateClientPlayerData();
		else
		{
			UpdateTeamGrid(team1Grid, pManager.teamOnePlayerInfo, 1);
			UpdateTeamGrid(team2Grid, pManager.teamTwoPlayerInfo, 2);
			UpdateSpectators();
			UpdateTeamScore(1, pManager.team1Score);
			UpdateTeamScore(2, pManager.team2Score);
		}
		lastRefresh = Time.time;
	}

	/// <summary>
	/// Team numbers other than 1 or 2 are ignored.
	/// </summary>
	public void UpdateTeamScore(int team, int score)
	{
		UILabel team_label;
		if(team == 1)
			team_label = team1Wins;
		else if (team == 2)
			team_label = team2Wins;
		else
			return;

		team_label.text = score + "";
	}

	public void UpdateSpectators()
	{
		string text = "Spectators: ";
		bool firstString = true;

		foreach(PlayerData player in pManager.specPlayerInfo)
		{
			if(!firstString)
				text += ", ";
			else
				firstString = false;
			text += player.name;
		}
		specLabel.text = text;
	}

	public void UpdateTeamGrid(GameObject[] grid, List<PlayerData> playerList, int team)
	{
		Color color = team1Color;
		if(team == 2)
			color = team2Color;
		// List.Sort reorders PlayerManager's own list in place.
		playerList.Sort(sortScore);

		int i = 0;
		foreach (PlayerData player in playerList) {
			// Players beyond the number of rows are not shown.
			if(i >= grid.Length)
			{
				break;
			}
			// The local player and crewmates get the crew color whatever their team.
			if(pManager.GetLocalId() == player.playerId || pManager.IsPlayerInCrew(player))
				ColorPlayerText(grid[i].transform, crewColor);
			else
				ColorPlayerText(grid[i].transform, color);
			PlayerScore entry = grid[i].GetComponent<PlayerScore>();
			UpdatePlayerScores(entry, player);
			i++;
		}
		// Unused rows are hidden, and UpdatePlayerScores reactivates a row whenever it is filled
		// again.
		for (; i < grid.Length; i++)
		{
			GameObject go = grid[i];
			go.SetActive(false);
		}
	}

	public void ColorPlayerText(Transform record, Color col)
	{
		PlayerScore player_score = record.GetComponent<PlayerScore>();
		player_score.playerName.color = col;
		player_score.score.color = col;
		player_score.kills.color = col;
		player_score.deaths.color = col;
		player_score.res.color = col;
		player_score.ping.color = col;

	}

	public void UpdatePlayerScores(PlayerScore entry, PlayerData player)
	{
		entry.gameObject.SetActive(true);
		entry.playerName.text = player.name;
		entry.score.text = "" + player.score;
		entry.kills.text = "" + player.kills;
		entry.deaths.text = "" + player.deaths;
		// Resources are shown only for players on the local team; everyone else gets "-".
		if(pManager.GetLocalTeam() == player.team)
			entry.res.text = "" + player.res;
		else
			entry.res.text = "-";
		if(!player.bot)
			entry.ping.text = "" + Mathf.Max(0, player.ping);
		else
			entry.ping.text = "-";
	}

	/// <summary>
	/// Acts as the Sort comparison, where a negative result puts player1 first: scores 10 and 7
	/// give 7 - 10 = -3, so the 10-point player leads. Ties then fall to kills, then deaths, then
	/// the reversed name comparison, which puts "Zed" before "Amy".
	/// </summary>
	public int sortScore(PlayerData player1, PlayerData player2)
	{
		int result = player2.score - player1.score;	// player with more score comes first
		if(result == 0)
		{
			result = player2.kills - (player1.kills);		// player with more kills comes second
			if(result == 0)
			{
				result = player1.deaths - player2.deaths;		// player with less deaths comes third
				if(result == 0)
					result = player2.name.CompareTo(player1.name);	// higher alphabetical order comes fourth
			}
		}
		return result;
	}

	[RPC]
	public void AddTeamWin(int team)
	{
		UILabel team_label;
		if(team == 1)
			team_label = team1Wins;
		else if (team == 2)
			team_label = team2Wins;
		else
			return;
		// The label must hold an integer, as UpdateTeamScore writes; otherwise int.Parse throws a
		// FormatException.
		int score = int.Parse(team_label.text);
		score += 1;
		team_label.text = score + "";
	}
}
