/*
 * Tests damage along several paths: rounds fired through a ProjectileLauncher, a bot's ship
 * destroyed by ApplyDamage that scores a kill and respawns, a crewed ship without a death camera
 * being removed, a beam on a weak point against the hull, and a missile striking a shield. Ships
 * are placed at offsets from a fixed far point so only the intended ships are in range of each
 * other.
 */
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
        // The guns must be armed before firing, or no rounds would leave and the health check
        // would time out.
        Assert.True(guns.armed);
        int health = target.GetHealthPercent(), shields = target.GetShieldPercent();

        guns.controls.fire1 = true;
        // A drop in either health or shield counts, since the bomber's shield can take the hit
        // before its hull.
        Assert.True(TestGame.RunUntil(() => target.GetHealthPercent() < health || target.GetShieldPercent() < shields, 5f));
        guns.controls.fire1 = false;
        Host.Run(3f);
        // After three seconds without firing, no object tagged Bullet is left, so spent rounds are
        // cleaned up.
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
        // The lambda stores the first bot ship found into ship as a side effect.
        Assert.True(TestGame.RunUntil(() => (ship = TestRound.BotShips().FirstOrDefault()) != null, 30f));
        int botId = ship.GetPlayers()[0];
        PlayerData victim = level.pManager.LookupPlayerWithoutTeam(botId);
        PlayerData attacker = level.pManager.GetAllPlayers().First(p => p.team != ship.team);

        // Damage equal to the hit points rounded up is credited to a player on the other team, so
        // that player should get the kill.
        ship.ApplyDamage(Mathf.CeilToInt(ship.hitPoints), attacker.playerId, "test", ship.transform.position, Vector3.up, false, false, false, attacker.playerId);
        // A destroyed Unity object compares equal to null, so ship == null turns true once the
        // ship is gone.
        Assert.True(TestGame.RunUntil(() => ship == null, 15f), "the ship exploded");
        Assert.Equal(1, attacker.kills);
        Assert.Equal(1, victim.deaths);
        Assert.True(attacker.score > 0);
        Assert.Contains(level.pManager.kills, k => k.killedTeam == victim.team);
        // The bot's id must show up again among the seat players of some bot ship within 60
        // seconds.
        Assert.True(TestGame.RunUntil(() => TestRound.BotShips().Any(s => s.GetPlayers().ContainsValue(botId)), 60f), "the bot flies again");
    }

    [Fact]
    public void ACrewedShipWithoutADeathCameraIsRemovedWhenDestroyed()
    {
        AssaultScene level = TestServer.Host();
        ShipInfo ship = GunneryTests.Aboard(level, level.teamUI.interceptor, 0);
        // Clearing deathCamPrefab makes the destroyed crewed ship take the path without a death
        // camera.
        ship.deathCamPrefab = null;
        ship.ApplyDamage(Mathf.CeilToInt(ship.hitPoints), -1, "test", ship.transform.position, Vector3.up, false, false, false, -1);
        Assert.True(TestGame.RunUntil(() => ship == null, 15f), "the ship exploded");
    }
}

public class WeakPointAndShieldTests
{
    // Damage that a beam frigate's pilot deals in half a second of Fire on a light corvette
    // straight ahead, its side this far off the beam; then the beam drains and recharges.
    static float BeamDamage(AssaultScene level, float across)
    {
        ShipInfo target = TestServer.Ship(level.teamUI.lightCorv, 2, GunneryTests.Far + new Vector3(across, 0f, 400f), Quaternion.identity);
        Host.Step();
        TestGame.Press("Fire", 0.5f);
        // Damage is read as lost hit points; after the target is destroyed, twelve seconds let the
        // beam drain and recharge so the next call starts from the same state.
        float damage = target.maxHitpoints - target.hitPoints;
        Network.Destroy(target.gameObject);
        Host.Run(12f);
        return damage;
    }

    [Fact]
    public void ABeamOnAWeakPointDoesMoreThanOnTheHull()
    {
        AssaultScene level = TestServer.Host();
        GunneryTests.Aboard(level, level.teamUI.beamFrig, 0);
        float hull = BeamDamage(level, 0f);
        Assert.True(hull > 0);
        // An offset of 25 × 0.35, 8.75 units sideways, aims at a weak point off the corvette's
        // centre line, which must take more than three times the hull damage.
        Assert.True(BeamDamage(level, 25f * 0.35f) > 3 * hull);
    }

    [Fact]
    public void AMissileIntoAShieldTakesDownTheShieldFirst()
    {
        AssaultScene level = TestServer.Host();
        GunneryTests.Aboard(level, level.teamUI.destroyer, 3);
        // The frigate sits 800 units to the side of the shared test point, where the destroyer is
        // placed.
        ShipInfo frigate = TestServer.Ship(level.teamUI.missileFrig, 2, GunneryTests.Far + new Vector3(-800f, 0f, 0f), Quaternion.identity);
        Host.Step();
        Host.PressKey(cInput.GetText("Fire", 1));
        Assert.True(TestGame.RunUntil(() => frigate.GetShieldPercent() < 100, 10f), "the shield took the hit");
        // Hit points must still be at maximum, so the shield absorbed the whole missile.
        Assert.Equal(frigate.maxHitpoints, frigate.hitPoints);
    }
}
