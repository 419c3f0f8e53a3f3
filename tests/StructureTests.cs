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
        Assert.True(TestGame.RunUntil(() => TestGame.All<RepairStructure>().Any(r => r.info.team == 1), 30f));
        RepairStructure repair = TestGame.All<RepairStructure>().First(r => r.info.team == 1);
        ShipInfo ship = TestServer.Ship(level.teamUI.bomber, 1, repair.transform.position + new Vector3(0f, 200f, 0f), Quaternion.identity);
        ShipInfo home = TestRound.Base(1);
        Host.Step();
        ship.ApplyDamage(200, -1, "test", ship.transform.position, Vector3.up, false, false, false, -1);
        home.ApplyDamage(2000, -1, "test", home.transform.position, Vector3.up, false, false, false, -1);
        float hp = ship.hitPoints, baseHp = home.hitPoints;
        Assert.True(TestGame.RunUntil(() => ship.hitPoints > hp, 10f), "the ship healed");
        Assert.True(TestGame.RunUntil(() => home.hitPoints > baseHp, 40f), "the base healed");
    }
}
