using System;
using UnityEngine;

/// <summary>
/// Seat keys of ShipInfo.GetPlayers(); the pilot sits in seat 0.
/// </summary>
[Serializable]
public enum PlayerTypes
{
    PILOT
}
