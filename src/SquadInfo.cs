/*
 * Holds a squad's id, level and member list, which starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SquadInfo
{
	public int id;
	public int level;
	public List<PlayerData> players;
	
	public SquadInfo()
	{
		players = new List<PlayerData>();
	}
}
