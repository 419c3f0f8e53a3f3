/*
 * Checks sector capture and resource collection in a hosted game. Two team-1 bombers and one
 * team-2 bomber inside a sector spawned far out must end with team 1 owning it at capture level
 * 100. A team-1 collector must raise the local player's resources. A collector with a tiny load
 * gathered within one fixed step must be credited exactly once.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class SectorTests
{
    [Fact]
    public void ASectorIsCapturedByTheTeamWhoseShipsHoldIt()
    {
        AssaultScene level = TestServer.Host();
        Vector3 far = new Vector3(60000f, 0f, 0f);
        // The sector is spawned at 60000 on x, and the three bombers sit 300 units from its
        // centre.
        Transform sector = (Transform)Network.Instantiate(level.rules.sectorPrefab, far, Quaternion.identity, 0);
        SectorControl control = sector.Find("SectorTrigger").GetComponent<SectorControl>();
        TestServer.Ship(level.teamUI.bomber, 1, far + new Vector3(300f, 0f, 0f), Quaternion.identity);
        TestServer.Ship(level.teamUI.bomber, 1, far + new Vector3(-300f, 0f, 0f), Quaternion.identity);
        TestServer.Ship(level.teamUI.bomber, 2, far + new Vector3(0f, 300f, 0f), Quaternion.identity);
        Assert.True(TestGame.RunUntil(() => control.ships.Count == 3, 1f));
        // Just after the ships are counted in, no team owns the sector yet.
        Assert.Equal(0, control.GetOwner());

        // Capture takes time, so up to 120 simulated seconds are allowed before the owner changes.
        Assert.True(TestGame.RunUntil(() => control.GetOwner() != 0, 120f));
        Assert.Equal(1, control.GetOwner());
        Assert.Equal(100f, control.captureLevel);
    }

    [Fact]
    public void CollectorsBringTheResourcesOfTheirTeamsSectorsHome()
    {
        AssaultScene level = TestServer.Host();
        PlayerManager players = level.pManager;
        players.JoinTeam(1);
        Host.Step();
        PlayerData me = players.LookupPlayerWithoutTeam(players.GetLocalId());
        Assert.Equal(1, me.team);
        int start = me.res;

        Assert.True(TestGame.RunUntil(() => TestGame.All<BotCollectorPilot>().Any(c => c.GetComponent<ShipInfo>().team == 1), 60f), "a collector set out");
        // Up to 600 simulated seconds are allowed for a trip out and back.
        Assert.True(TestGame.RunUntil(() => me.res > start, 600f), "its load arrived");
    }

    [Fact]
    public void ACollectorsLoadIsCreditedOnceWhenSeveralPhysicsStepsRunInAFrame()
    {
        AssaultScene level = TestServer.Host();
        level.pManager.JoinTeam(1);
        Host.Step();
        PlayerData me = level.pManager.LookupPlayerWithoutTeam(level.pManager.GetLocalId());
        int start = me.res;
        Transform home = TestRound.Base(1).transform;
        Vector3 from = home.position + new Vector3(0f, 0f, -700f);
        ShipInfo ship = TestServer.Ship(home.GetComponent<CollectorGenerator>().collectorPrefab, 1, from, Quaternion.LookRotation(Vector3.forward));
        BotCollectorPilot collector = ship.GetComponent<BotCollectorPilot>();
        // A load of 2 gathered within one fixed step means a double credit would show as start + 4
        // instead of start + 2.
        collector.maxResources = 2f;
        collector.resourceCollectingTime = Time.fixedDeltaTime;
        Waypoint resource = new Waypoint { location = from + new Vector3(0f, 0f, 50f), type = WaypointType.RESOURCE };
        collector.waypoints = new System.Collections.ArrayList { resource, new Waypoint { location = home.position } };
        collector.target = resource;

        // Each 0.1-second step holds several fixed physics steps; the loop stops early once the
        // ship object is gone after docking, with at most 200 steps.
        for (int i = 0; i < 200 && ship; i++) Host.Step(0.1f);
        Host.Step();
        Assert.False(ship, "the collector docked");
        Assert.Equal(start + 2, me.res);
    }
}
