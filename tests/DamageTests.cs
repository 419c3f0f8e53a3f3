using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class DamageTests
{
    [Fact]
    public void RoundsFiredByALauncherDamageTheShipTheyHitThroughItsCollisionHandler()
    {
        AssaultScene level = TestServer.Host();
        Vector3 far = new Vector3(60000f, 0f, 0f);
        ShipInfo shooter = TestServer.Ship(level.teamUI.interceptor, 1, far, Quaternion.identity);
        ShipInfo target = TestServer.Ship(level.teamUI.bomber, 2, far + Vector3.forward * 250f, Quaternion.identity);
        Host.Step();
        ProjectileLauncher guns = shooter.transform.Find("Weapon 1").GetComponent<ProjectileLauncher>();
        Assert.True(guns.armed);
        int health = target.GetHealthPercent(), shields = target.GetShieldPercent();

        guns.controls.fire1 = true;
        Assert.True(TestGame.RunUntil(() => target.GetHealthPercent() < health || target.GetShieldPercent() < shields, 5f));
        guns.controls.fire1 = false;
        Host.Run(3f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Bullet"));
    }
}

public class DeathTests
{
    [Fact]
    public void ADestroyedShipScoresAKillForItsAttackerAndItsBotFliesAgain()
    {
        AssaultScene level = TestRound.Dedicated(bots: 2);
        ShipInfo ship = null;
        Assert.True(TestGame.RunUntil(() => (ship = TestRound.BotShips().FirstOrDefault()) != null, 30f));
        int botId = ship.GetPlayers()[0];
        PlayerData victim = level.pManager.LookupPlayerWithoutTeam(botId);
        PlayerData attacker = level.pManager.GetAllPlayers().First(p => p.team != ship.team);

        ship.ApplyDamage(Mathf.CeilToInt(ship.hitPoints), attacker.playerId, "test", ship.transform.position, Vector3.up, false, false, false, attacker.playerId);
        Assert.True(TestGame.RunUntil(() => ship == null, 15f), "the ship exploded");
        Assert.Equal(1, attacker.kills);
        Assert.Equal(1, victim.deaths);
        Assert.True(attacker.score > 0);
        Assert.Contains(level.pManager.kills, k => k.killedTeam == victim.team);
        Assert.True(TestGame.RunUntil(() => TestRound.BotShips().Any(s => s.GetPlayers().ContainsValue(botId)), 60f), "the bot flies again");
    }
}
