/*
 * Names waypoint kinds; NORMAL is 0, the default for unassigned fields.
 */
using System;
using UnityEngine;

[Serializable]
public enum WaypointType
{
    NORMAL,
    RESOURCE,
    BASE
}
