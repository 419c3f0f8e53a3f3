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
