/*
 * Holds one player's number, colour, name and NetworkPlayer. ToString joins the name, number,
 * colour and player with single spaces.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class CastlePlayer
{
	public int number;

	public Color color;

	public string name;

	public NetworkPlayer player;

	public override string ToString()
	{
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(name, " "), (object)number), " "), (object)color), " "), (object)this.player);
	}
}
