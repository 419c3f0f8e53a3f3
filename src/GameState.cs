/*
 * Lists the match phases, from waiting for players to round over.
 */
using UnityEngine;

[System.Serializable]
public enum GameState {
	WAITING_FOR_PLAYERS,
	WARM_UP,
	GAME_ON,
	ROUND_OVER
}
