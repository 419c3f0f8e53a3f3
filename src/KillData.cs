/*
 * Serializable record of one kill: both players, their teams, a timestamp.
 */
using System;
using UnityEngine;

[Serializable]
public class KillData
{
	public string killer;

	public int killerTeam;

	public string killed;

	public int killedTeam;

	public string killedBy;

	public float timestamp;
}
