/*
 * Names the weapon sound effects for bullets, rockets, missiles and mines.
 */
using UnityEngine;

[System.Serializable]
public enum AudioEffect {
	BULLET_LIGHT,
	BULLET_MEDIUM,
	BULLET_HEAVY,
	BULLET_SUPER,
	ROCKET_LIGHT,
	ROCKET_HEAVY,
	MISSILE_FIGHTER,
	MISSILE_TV,
	MINE_TRACK,
	MINE_PROXY
}
