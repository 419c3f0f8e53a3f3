/*
 * Plain serializable data for one waypoint: a world position and a WaypointType, NORMAL by
 * default.
 */
using System;
using UnityEngine;

[Serializable]
public class Waypoint
{
	public Vector3 location;
	public WaypointType type;
	public Waypoint()
	{
		this.type = WaypointType.NORMAL;
	}
}
