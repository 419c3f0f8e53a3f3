/*
 * Holds the three labels of one kill-feed row, which KillUpdater fills in.
 */
using UnityEngine;

public class KillRecord : MonoBehaviour {
	public UILabel killer;
	public UILabel killed;
	public UILabel weapon;
}
