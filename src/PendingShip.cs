/*
 * Holds a ship awaiting launch: its id, owning squad, prefab to spawn, and a seat-to-player-id
 * map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PendingShip
{
        public int id;
        public SquadInfo squad;
        public Transform shipPrefab;
        public Dictionary<int,int> players;
        public PendingShip()
        {
                players = new Dictionary<int,int>();
        }
}
