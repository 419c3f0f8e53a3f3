/*
 * Returns a projectile prefab chosen by team and ProjectileType from two arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponSelector : MonoBehaviour {
	
	// Projectile prefabs per team, indexed by ProjectileType.
	public Transform[] team1Weapons;
	public Transform[] team2Weapons;
	
	public virtual Transform GetWeaponPrefab (int team, ProjectileType type) {
		// Any team other than 1, such as 0 or 3, gets team2Weapons.
		Transform[] weapons = team == 1 ? team1Weapons : team2Weapons;
		return weapons[(int)type];
	}
}
