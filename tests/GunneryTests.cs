/*
 * Exercises weapons fired from a seat, a proximity mine, a growing round, missile locks and a bot
 * gunner. Aboard is the shared setup. It joins the host to team 1 and puts a sector at Far. It
 * creates the ship there, sends the buffered InitShip RPC with a seat list naming only the local
 * player, then seats that player locally, stepping the host after the sector and after the seat.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class GunneryTests
{
    public static readonly Vector3 Far = new Vector3(60000f, 0f, 0f);

    // The hosting player of team 1 seated in a new ship, as TeamUI.LaunchShip seats a buyer.
    public static ShipInfo Aboard(AssaultScene level, Transform prefab, int seat, int ability = -1)
    {
        level.pManager.JoinTeam(1);
        Network.Instantiate(level.rules.sectorPrefab, Far, Quaternion.identity, 0);
        Host.Step();
        int me = level.pManager.GetLocalId();
        ShipInfo ship = ((Transform)Network.Instantiate(prefab, Far, Quaternion.identity, 0)).GetComponent<ShipInfo>();
        // Every seat starts at -1 and only the chosen seat holds the local player's id; for three
        // seats and seat 1 that is -1, id, -1.
        int[] players = Enumerable.Repeat(-1, ship.seats).ToArray();
        players[seat] = me;
        ship.networkView.RPC("InitShip", RPCMode.AllBuffered, 1, DataUtils.MakeStringFromIntArray(players), ability, 900);
        ship.InitSeat(seat, 0, me);
        Host.Step();
        return ship;
    }

    [Fact]
    public void AGunnersHeldFireDamagesAnEnemyAndSwitchWeaponsArmsTheOther()
    {
        AssaultScene level = TestServer.Host();
        ShipInfo mine = Aboard(level, level.teamUI.heavyCorv, 1);
        Transform seat = mine.GetSeatObject(1);
        // The bomber is placed 300 units straight ahead of the gunner's seat, along the line that
        // seat fires on.
        ShipInfo enemy = TestServer.Ship(level.teamUI.bomber, 2, seat.position + seat.forward * 300f, Quaternion.identity);
        ProjectileLauncher light = seat.Find("Weapon 1").GetComponent<ProjectileLauncher>(), medium = seat.Find("Weapon 2").GetComponent<ProjectileLauncher>();
        Assert.True(light.armed);

        TestGame.Press("Fire", 2f);
        Assert.True(enemy.hitPoints < enemy.maxHitpoints, "the enemy was hit");
        TestGame.Press("SwitchWeapons", 0.1f);
        Assert.True(medium.armed && !light.armed);
    }

    // A gunner's weapon switch, as the server gets it from a beam frigate's player, twice, on a ship with no third-person camera.
    [Fact]
    public void SwitchingToAndBackFromABeamOnAShipWithoutAThirdPersonCameraRearmsItWithoutAnError()
    {
        AssaultScene level = TestServer.Host();
        // Renaming the prefab's ThirdCam child means the ship created from it has no child by that
        // name.
        level.teamUI.beamFrig.Find("ThirdCam").name = "Other Cam";
        Transform seat = TestServer.Ship(level.teamUI.beamFrig, 1, Far, Quaternion.identity).GetSeatObject(1);
        Host.Step();
        BeamCannon beam = seat.GetComponent<BeamCannon>();
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        // Output is captured only around the two switches and restored in finally, so a failing
        // call cannot leave the console redirected.
        System.Console.SetOut(log);
        try { seat.GetComponent<PlayerController>().SwitchWeapons(); Host.Step(); seat.GetComponent<PlayerController>().SwitchWeapons(); Host.Step(); }
        finally { System.Console.SetOut(console); }
        Assert.True(beam.armed);
        // An error raised from BeamCannon.ToggleArmed would name that method in the captured text.
        Assert.DoesNotContain("BeamCannon.ToggleArmed", log.ToString());
    }

    // A proximity mine of the blue team with a red ship inside its reach, once the mine's delay is over.
    [Fact]
    public void AProximityMineGoesOffOnceAtAnEnemyInItsReach()
    {
        AssaultScene level = TestServer.Host();
        MineCollision mine = ((Transform)Network.Instantiate(level.teamUI.mineCorv.Find("Weapon 2").GetComponent<Minelayer>().minePrefab, Far, Quaternion.identity, 0)).GetComponent<MineCollision>();
        mine.team = 1;
        int damage = mine.damage;
        ShipInfo enemy = TestServer.Ship(level.teamUI.lightCorv, 2, Far + new Vector3(0f, 0f, 60f), Quaternion.identity);
        // Unity's overloaded equality makes a destroyed mine compare equal to null, which is taken
        // as the sign it went off.
        Assert.True(TestGame.RunUntil(() => mine == null, 15f), "the mine went off");
        Host.Run(1f);
        // After one more second the enemy must be alive and have lost no more than one mine's
        // damage, so a second blast fails the test.
        Assert.True(enemy.hitPoints > 0 && enemy.maxHitpoints - enemy.hitPoints <= damage, "one blast");
    }

    // A round that grows by 10 damage a second, less than a point each physics step.
    [Fact]
    public void ADamageModifierGrowsARoundsDamageByItsRate()
    {
        AssaultScene level = TestServer.Host();
        Projectile round = ((Transform)Network.Instantiate(level.weapons.GetWeaponPrefab(1, ProjectileType.HEAVY_BULLET), Far, Quaternion.identity, 0)).GetComponent<Projectile>();
        round.lifeTime = 10;
        DamageModifier modifier = round.gameObject.AddComponent<DamageModifier>();
        modifier.projectile = round;
        modifier.damagePerSec = 10;
        int damage = round.damage;
        Host.Run(1f);
        // Ten per second over one second adds about 10; the range allows one point either way,
        // since damage is an int.
        Assert.InRange(round.damage - damage, 9, 11);
    }
}

public class LockTests
{
    [Fact]
    public void AGuidedMissileLockedOnTheSelectedTargetFollowsAndHitsIt()
    {
        AssaultScene level = TestServer.Host();
        ShipInfo mine = GunneryTests.Aboard(level, level.teamUI.interceptor, 0);
        ShipInfo enemy = TestServer.Ship(level.teamUI.interceptor, 2, GunneryTests.Far + new Vector3(0f, 0f, 400f), Quaternion.identity);
        // The repair ship is a second team-2 object, farther on, that SelectTarget must not choose
        // over the interceptor.
        TestServer.Ship(level.rules.repairPrefab, 2, GunneryTests.Far + new Vector3(0f, 0f, 700f), Quaternion.identity);
        TestGame.Press("SwitchWeapons", 0.1f);
        Assert.True(mine.transform.Find("Weapon 2").GetComponent<GuidedMissiles>().armed);
        TestGame.Press("SelectTarget", 0.1f);
        Assert.Same(enemy.transform, level.targetInfo.myData.target);

        // Fire is held through its primary key rather than a timed press, so it stays down until a
        // missile appears.
        Host.PressKey(cInput.GetText("Fire", 1));
        MissileControl missile = null;
        Assert.True(TestGame.RunUntil(() => (missile = TestGame.All<MissileControl>().FirstOrDefault()) != null, 4f), "fired once locked");
        Host.ReleaseKey(cInput.GetText("Fire", 1));
        Assert.Same(enemy.transform, missile.missileTarget);
        Assert.True(TestGame.RunUntil(() => enemy.hitPoints < enemy.maxHitpoints, 5f), "the missile hit");
    }

    // A locked corvette goes behind the camera; a crewmate shares locks twice.
    [Fact]
    public void ALockBehindTheCameraParksItsWeakPointsAndSharedLocksKeepTheirVolume()
    {
        AssaultScene level = TestServer.Host();
        GunneryTests.Aboard(level, level.teamUI.interceptor, 0);
        ShipInfo enemy = TestServer.Ship(level.teamUI.lightCorv, 2, GunneryTests.Far + new Vector3(0f, 0f, 400f), Quaternion.identity);
        TestGame.Press("SelectTarget", 0.1f);
        TargetData data = level.targetInfo.myData;
        Assert.Same(enemy.transform, data.target);
        Assert.NotEmpty(data.weakPoints);
        // Moving the enemy 400 units behind Far puts it behind the player's ship, which faces +z.
        enemy.transform.position = GunneryTests.Far - new Vector3(0f, 0f, 400f);
        Host.Run(0.1f);
        // Each weak point's x must match the target data's own x to three decimals, which is where
        // they are parked.
        Assert.All(data.weakPoints, w => Assert.Equal(data.transform.position.x, w.transform.position.x, 3));

        float volume = level.targetInfo.targetAudio.volume;
        // The same shared lock, with the same view id and 77, is applied twice; the volume must be
        // unchanged afterwards.
        for (int i = 0; i < 2; i++) level.targetInfo.SetOtherTarget(enemy.networkView.viewID, 77);
        Assert.Equal(volume, level.targetInfo.targetAudio.volume);
    }
}

public class BotGunneryTests
{
    [Fact]
    public void ABotGunnerOnADestroyerPicksTheEnemyInReach()
    {
        AssaultScene level = TestServer.Host();
        Network.Instantiate(level.rules.sectorPrefab, GunneryTests.Far, Quaternion.identity, 0);
        ShipInfo destroyer = TestServer.Ship(level.teamUI.destroyer, 1, GunneryTests.Far, Quaternion.identity);
        ShipInfo enemy = TestServer.Ship(level.teamUI.bomber, 2, GunneryTests.Far + new Vector3(-600f, 0f, 0f), Quaternion.identity);
        Transform seat = destroyer.GetSeatObject(3);
        // The bot gunner is added by hand to seat 3 and given that seat's controls and number
        // before the host runs.
        BotGunner gunner = seat.gameObject.AddComponent<BotGunner>();
        gunner.targetControls = seat.GetComponent<PlayerControls>();
        gunner.mySeat = 3;
        Assert.True(TestGame.RunUntil(() => gunner.target == enemy.transform, 10f));
    }
}
