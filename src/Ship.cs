/*
 * Serializable enumerations naming ship size classes and individual ship types.
 */
using System;
using UnityEngine;

[Serializable]
public enum ShipClass
{
    FIGHTER,
    CORVETTE,
    FRIGATE,
    CAPITAL,
    MOTHER
}

[Serializable]
public enum ShipType
{
    INTERCEPTOR,
    BOMBER,
    LIGHT_CORV,
    HEAVY_CORV,
    MISSILE_FRIG,
    FLAK_FRIG,
    BEAM_FRIG,
    DESTROYER,
    CRUISER,
    CARRIER,
    MOTHER,
    /// <summary>
    /// MINE_CORV has value 11; inserting members above it shifts stored values.
    /// </summary>
    MINE_CORV,
    COLLECTOR,
    TURRET
}
