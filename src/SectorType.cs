/*
 * Names sector kinds; values are ordinals 0 to 3 in declaration order.
 */
using System;
using UnityEngine;

[Serializable]
public enum SectorType
{
    NORMAL, ASTEROID, DUST_CLOUD, GRAV_WELL
}
