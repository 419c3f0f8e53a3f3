/*
 * Serializable damage record with its player and team; pilot starts at -1.
 */
using UnityEngine;
using System;

[Serializable]
public class SavedDamage {
	public int pilot = -1;
	public float damage;
	public int player;
	public int team;
}
