/*
 * Lists three chat message kinds as a serializable enum.
 */
using UnityEngine;

[System.Serializable]
public enum ChatMessageType {
	ALL,
	TEAM,
	CREW
}
