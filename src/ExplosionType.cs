/*
 * Lists explosion kinds: ship classes, their SUB_ variants, bullets, missiles and mines.
 */
using UnityEngine;

[System.Serializable]
public enum ExplosionType {
	FIGHTER,
	CORVETTE,
	FRIGATE,
	CAPITAL,
	MOTHER,
	BULLET,
	L_MISSILE,
	H_MISSILE,
	SUB_FIGHTER,
	SUB_CORVETTE,
	SUB_FRIGATE,
	SUB_CAPITAL,
	SUB_MOTHER,
	BULLET_MEDIUM,
	BULLET_HEAVY,
	BULLET_SUPER,
	MINE_TRACK,
	MINE_PROXY
}
