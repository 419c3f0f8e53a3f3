/*
 * Serializable per-player record of network identity, team, name, score counters, bot flag and
 * ping.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData
{
	public NetworkViewID transformViewID;

	public int playerId;

	public NetworkPlayer player;

	public int team;

	public string name;

	public int kills;

	public int score;

	public int deaths;

	public bool bot;

	public int res;

	public int ping;
}
