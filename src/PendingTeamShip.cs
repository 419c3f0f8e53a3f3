/*
 * Holds a team-owned ship awaiting launch: id, prefab, seat-to-player-id map, team, owner, and an
 * ability index with its description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PendingTeamShip
{
        public int id;
        public Transform shipPrefab;
        public Dictionary<int,int> players;
        public int team;
        public int owner;
        public int abilityIndex;
        public String abilityDesc;
        
        public PendingTeamShip()
        {
                players = new Dictionary<int,int>();
        }
}
