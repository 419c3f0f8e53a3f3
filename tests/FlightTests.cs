/*
 * Builds two sectors far from anything else and flies an interceptor from one to the other under
 * full thrust. It checks that each sector's ship list and the pilot's current sector follow the
 * ship, with outsideSector set in the gap.
 */
using GameHost;
using UnityEngine;
using Xunit;

public class FlightTests
{
    static SectorControl Sector(AssaultScene level, Vector3 position)
    {
        // The prefab's child named SectorTrigger carries the SectorControl, so the caller gets the
        // trigger, not the root.
        Transform sector = (Transform)Network.Instantiate(level.rules.sectorPrefab, position, Quaternion.identity, 0);
        return sector.Find("SectorTrigger").GetComponent<SectorControl>();
    }

    [Fact]
    public void AShipFlownOutOfOneSectorIntoAnotherIsCountedByEachInTurn()
    {
        AssaultScene level = TestServer.Host();
        Vector3 far = new Vector3(60000f, 0f, 0f);
        SectorControl from = Sector(level, far);
        float radius = from.GetComponent<SphereCollider>().radius;
        // With centres 2r + 600 apart, the two spheres have a 600-unit gap between them.
        SectorControl to = Sector(level, far + Vector3.forward * (2 * radius + 600f));
        ShipInfo ship = TestServer.Ship(level.teamUI.interceptor, 1, far + Vector3.forward * (radius - 200f), Quaternion.identity);
        PilotControls pilot = ship.GetComponent<PilotControls>();
        Assert.True(TestGame.RunUntil(() => from.ships.Contains(ship.transform), 1f));
        Assert.Same(from, pilot.currentSector);

        pilot.controls.thrustInput = 1f;
        Assert.True(TestGame.RunUntil(() => !from.ships.Contains(ship.transform), 60f), "left the first sector");
        Assert.True(pilot.outsideSector);
        Assert.True(TestGame.RunUntil(() => to.ships.Contains(ship.transform), 60f), "entered the second sector");
        Assert.Same(to, pilot.currentSector);
        Assert.False(pilot.outsideSector);
    }
}
