/*
 * Checks repair, sensor and turret structures in a hosted game. A team-1 repair structure must
 * heal a damaged bomber above it and the team-1 base. A teamless repair structure must heal a ship
 * and then remove its beam. After warm-up, the blue sensor station must be in sector B, and its
 * sweep must mark it for a player nearby. A red base turret must pick the blue fighter over the
 * nearer corvette, turn to it and damage only the fighter.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class StructureTests
{
    [Fact]
    public void ARepairStructureHealsItsTeamsShipInItsSectorAndItsBase()
    {
        AssaultScene level = TestServer.Host();
        // Structures exist only once the round is generated, so up to 30 seconds are allowed for
        // one.
        Assert.True(TestGame.RunUntil(() => TestGame.All<RepairStructure>().Any(r => r.info.team == 1), 30f));
        RepairStructure repair = TestGame.All<RepairStructure>().First(r => r.info.team == 1);
        ShipInfo ship = TestServer.Ship(level.teamUI.bomber, 1, repair.transform.position + new Vector3(0f, 200f, 0f), Quaternion.identity);
        ShipInfo home = TestRound.Base(1);
        Host.Step();
        // Both ships are damaged below full, with no player as the source, so any rise in hit
        // points shows healing; the base gets a longer wait of 40 seconds.
        ship.ApplyDamage(200, -1, "test", ship.transform.position, Vector3.up, false, false, false, -1);
        home.ApplyDamage(2000, -1, "test", home.transform.position, Vector3.up, false, false, false, -1);
        float hp = ship.hitPoints, baseHp = home.hitPoints;
        Assert.True(TestGame.RunUntil(() => ship.hitPoints > hp, 10f), "the ship healed");
        Assert.True(TestGame.RunUntil(() => home.hitPoints > baseHp, 40f), "the base healed");
    }

    // A repair structure and a ship of no team, which has no base, far from the map.
    [Fact]
    public void ARepairStructureWithoutABaseTakesItsBeamOffAHealedShip()
    {
        AssaultScene level = TestServer.Host();
        // Team 0 gives the repair structure no base, which is the case under test.
        TestServer.Ship(level.rules.repairPrefab, 0, GunneryTests.Far, Quaternion.identity);
        ShipInfo ship = TestServer.Ship(level.teamUI.bomber, 0, GunneryTests.Far + new Vector3(0f, 200f, 0f), Quaternion.identity);
        Host.Step();
        ship.ApplyDamage(5, -1, "test", ship.transform.position, Vector3.up, false, false, false, -1);
        Assert.True(TestGame.RunUntil(() => TestGame.All<RepairEffect>().Length > 0, 5f), "a beam");
        // Both conditions must hold together: full hit points and no RepairEffect left anywhere.
        Assert.True(TestGame.RunUntil(() => ship.hitPoints >= ship.maxHitpoints && TestGame.All<RepairEffect>().Length == 0, 20f), "healed, the beam went");
    }

    // The host on the blue team with bots: the warm-up ends and the round resets; then the host boards a ship at the blue base.
    [Fact]
    public void AfterTheRoundsResetTheBlueSensorStructuresSweepMarksTheShipsAtTheNewBlueBase()
    {
        AssaultScene level = TestServer.Host();
        UnityEngine.Random.seed = 1; // the new stations meet the old base sector's trigger after the new one's, when both are there
        level.pManager.JoinTeam(1);
        level.botMaster.SetBots(4);
        Assert.True(TestGame.RunUntil(() => level.rules.warmUpLabel.gameObject.activeSelf, 5f));
        Assert.True(TestGame.RunUntil(() => TestRound.GameOn(level) && level.rules.GetBase(1) != null, 30f));
        SensorStructure sensor = TestGame.All<SensorStructure>().Single(s => s.info.team == 1);
        // After the reset the blue station must stand in sector B.
        Assert.Same(TestGame.All<SectorControl>().Single(c => c.sectorName == "B"), sensor.pilotControls.currentSector);

        // The player boards an interceptor at seat 0 and is moved 200 units above the station.
        ShipInfo ship = GunneryTests.Aboard(level, level.teamUI.interceptor, 0);
        ship.transform.position = sensor.transform.position + new Vector3(0f, 200f, 0f);
        Assert.True(TestGame.RunUntil(() => level.targetInfo.otherTargets.Values.Any(d => d.target == sensor.transform), 12f), "the sweep marked the station");
    }

    // A red turret with a blue corvette and a blue fighter beside it, both off its rest line.
    [Fact]
    public void ABaseTurretTurnsToTheEnemyItRanksFirstAndHitsIt()
    {
        AssaultScene level = TestServer.Host();
        Assert.True(TestGame.RunUntil(() => TestGame.All<FlagshipTurret>().Any(t => t.GetComponent<ShipInfo>().team == 2), 30f));
        Transform turret = TestGame.All<FlagshipTurret>().First(t => t.GetComponent<ShipInfo>().team == 2).transform;
        BotGunner gunner = turret.GetComponentInChildren<BotGunner>();
        // Outward points from the red base through the turret, so both ships lie beyond it: the
        // corvette is 300 out, and the fighter is 400 out and 100 up.
        Vector3 outward = (turret.position - TestRound.Base(2).transform.position).normalized;
        ShipInfo corvette = TestServer.Ship(level.teamUI.lightCorv, 1, turret.position + outward * 300f, Quaternion.identity);
        ShipInfo fighter = TestServer.Ship(level.teamUI.interceptor, 1, turret.position + outward * 400f + turret.up * 100f, Quaternion.identity);
        Assert.True(TestGame.RunUntil(() => gunner.target == fighter.transform, 10f), "it took the fighter");
        Assert.True(TestGame.RunUntil(() => fighter.hitPoints < fighter.maxHitpoints, 10f), "the fighter was hit");
        // The gunner must face within 10 degrees of the fighter.
        Assert.True(Vector3.Angle(gunner.transform.forward, fighter.transform.position - gunner.transform.position) < 10f, "it turned to it");
        // The nearer corvette must stay at full hit points.
        Assert.Equal(corvette.maxHitpoints, corvette.hitPoints);
    }
}
