/*
 * Pairs a connected player with the network view ID of its transform.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PlayerInfo
{
	public NetworkViewID transformViewID;

	public NetworkPlayer player;
}
