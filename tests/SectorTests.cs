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
        Transform sector = (Transform)Network.Instantiate(level.rules.sectorPrefab, far, Quaternion.identity, 0);
        SectorControl control = sector.Find("SectorTrigger").GetComponent<SectorControl>();
        TestServer.Ship(level.teamUI.bomber, 1, far + new Vector3(300f, 0f, 0f), Quaternion.identity);
        TestServer.Ship(level.teamUI.bomber, 1, far + new Vector3(-300f, 0f, 0f), Quaternion.identity);
        TestServer.Ship(level.teamUI.bomber, 2, far + new Vector3(0f, 300f, 0f), Quaternion.identity);
        Assert.True(TestGame.RunUntil(() => control.ships.Count == 3, 1f));
        Assert.Equal(0, control.GetOwner());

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
        Assert.True(TestGame.RunUntil(() => me.res > start, 600f), "its load arrived");
    }
}
