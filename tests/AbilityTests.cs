/*
 * Checks, for each ability a light corvette can carry, that pressing the Ability key in flight has
 * the effect the ability names. Each case seats the local player as pilot, spawns a team-2
 * interceptor 80 units above the shared test point, aims a guided missile at the ship, damages it
 * and spends some rounds. It then presses Ability and, after two seconds, checks one observable
 * result for that ability.
 */
using System;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    // A light corvette's pilot with the ability bought presses the Ability key beside an enemy.
    [Theory]
    [InlineData("Cloaking"), InlineData("Flares"), InlineData("Repairbots"), InlineData("HyperInhibitor")]
    [InlineData("SensorJammer"), InlineData("HyperDisruptor"), InlineData("WeaponReloader")]
    public void TheAbilityKeyDoesWhatTheAbilitySays(string ability)
    {
        AssaultScene level = TestServer.Host();
        // The ability index is looked up by position in teamUI.abilities, so each InlineData name
        // must match an entry there exactly, or IndexOf gives -1.
        ShipInfo ship = GunneryTests.Aboard(level, level.teamUI.lightCorv, 0, Array.IndexOf(level.teamUI.abilities, ability));
        ShipInfo enemy = TestServer.Ship(level.teamUI.interceptor, 2, GunneryTests.Far + new Vector3(0f, 80f, 0f), Quaternion.identity);
        Host.Run(1f);
        SectorControl sector = ship.GetComponent<PilotControls>().currentSector;
        PilotControls enemyPilot = enemy.GetComponent<PilotControls>();
        // The enemy's hyper charge starts at zero, so HyperDisruptor passes only if the ability
        // raises it above zero.
        enemyPilot.SetHyperCharge(0f);
        MissileControl missile = ((Transform)Network.Instantiate(level.teamUI.interceptor.Find("Weapon 2").GetComponent<GuidedMissiles>().missile,
            GunneryTests.Far + new Vector3(0f, 0f, -900f), Quaternion.identity, 0)).GetComponent<MissileControl>();
        missile.missileTarget = ship.transform;
        ProjectileLauncher guns = ship.GetComponent<ProjectileLauncher>();
        // Damage of 300 leaves room for Repairbots to raise hitPoints, and one second of Fire
        // spends rounds so WeaponReloader has something to add back.
        ship.ApplyDamage(300, enemy.GetPlayerInSeat(0), "test", ship.transform.position, Vector3.up, false, false, false, -1);
        TestGame.Press("Fire", 1f);
        float hp = ship.hitPoints;
        int rounds = guns.GetProjectiles();

        TestGame.Press("Ability", 0.1f);
        Host.Run(2f);
        Assert.True(ability switch
        {
            "Cloaking" => ship.GetComponent<Cloaking>().GetCloaking(),
            "Flares" => missile.missileTarget == null,
            "Repairbots" => ship.hitPoints > hp,
            "HyperInhibitor" => sector.inhibitTeam2.Contains(ship.transform),
            "SensorJammer" => sector.sensorJamTeam2.Contains(ship.transform),
            "HyperDisruptor" => enemyPilot.GetHyperCharge() > 0,
            _ => guns.GetProjectiles() > rounds,
        });
    }
}
