/*
 * Serializable enumeration naming the kinds of projectile.
 */
using System;
using UnityEngine;

[Serializable]
public enum ProjectileType
{
    LIGHT_BULLET,
    MEDIUM_BULLET,
    HEAVY_BULLET,
    ROCKET,
    BEAM,
    BEAM_ORIGIN,
    BEAM_COLLECTOR,
    SUPER_BULLET,
    LIGHTER_ROCKET
}
