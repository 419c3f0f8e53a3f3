/*
 * Holds four serialized Transform arrays, editable in the inspector: to-node and to-base lists for
 * each of two teams, with no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class Waypoints : MonoBehaviour
{
	public Transform[] team1WaypointsToNode;
	public Transform[] team1WaypointsToBase;
	public Transform[] team2WaypointsToNode;
	public Transform[] team2WaypointsToBase;
	public Waypoints()
	{
	}
}
