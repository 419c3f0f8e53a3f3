/*
 * Tests bot waypoint routing, bots idling with nothing to attack, and how a bot's ship is bought
 * and launched. The waypoint test calls DataUtils.SetWaypoint directly, with and without an
 * asteroid in the way. The idle test attaches each bot pilot type to a seated ship and watches the
 * console for exceptions. The launch test runs a dedicated round with two bots and checks the
 * first bot ship it finds.
 */
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class BotTests
{
    /// <summary>
    /// True when every hit of the ray from from to to, on every layer except 8, has ignoreA or
    /// ignoreB as its root; a ray that hits nothing is clear.
    /// </summary>
    static bool Clear(Vector3 from, Vector3 to, Transform ignoreA, Transform ignoreB)
    {
        return Physics.RaycastAll(from, to - from, (to - from).magnitude, ~(1 << 8))
            .All(h => h.transform.root == ignoreA || h.transform.root == ignoreB);
    }

    /// <summary>
    /// Runs once far out along x with a height offset and once far out along z, so routing is
    /// checked at two positions.
    /// </summary>
    [Theory]
    [InlineData(60000f, 5000f, 0f)]
    [InlineData(0f, 0f, 60000f)]
    public void AWaypointLeadsAroundAnObstacleAndNoneIsGivenWhenTheWayIsClear(float x, float y, float z)
    {
        AssaultScene level = TestServer.Host();
        Vector3 far = new Vector3(x, y, z);
        ShipInfo self = TestServer.Ship(level.teamUI.interceptor, 1, far, Quaternion.identity);
        ShipInfo target = TestServer.Ship(level.teamUI.interceptor, 2, far + new Vector3(0f, 0f, 3000f), Quaternion.identity);
        Host.Step();
        int mask = ~(1 << 8);
        // With nothing between the two ships, SetWaypoint returns null; the mask leaves out layer
        // 8, as Clear does.
        Assert.Null(DataUtils.SetWaypoint(null, self.transform, target.transform, 300f, mask, 20));

        // The asteroid sits 40 units off the line between the ships and halfway along it (1500 of
        // 3000), so a waypoint must now be given; the Step lets the asteroid register before the
        // next query.
        Transform rock = (Transform)Network.Instantiate(level.rules.asteroidPrefabs[2], far + new Vector3(40f, 0f, 1500f), Quaternion.identity, 0);
        Host.Step();
        Waypoint way = DataUtils.SetWaypoint(null, self.transform, target.transform, 300f, mask, 20);
        Assert.NotNull(way);
        Assert.True(Clear(self.transform.position, way.location, self.transform, null), "the first leg is clear");
        Assert.True(Clear(way.location, target.transform.position, target.transform, null), "the second leg is clear");
        // Passing the current waypoint back in returns that same object, so a route that still
        // works is kept instead of being replaced by a new Waypoint.
        Assert.Same(way, DataUtils.SetWaypoint(way, self.transform, target.transform, 300f, mask, 20));
    }

    [Fact]
    public void PilotsWithNoSectorOrEnemyLeftToTakeWaitWithoutFaultsAndThenTakeTheNextEnemy()
    {
        AssaultScene level = TestServer.Host();
        // Every sector and every ship already in the scene is given to team 1, so the team-1 bots
        // find no sector to take and no enemy.
        foreach (SectorControl sector in TestGame.All<SectorControl>()) sector.owner = 1;
        foreach (ShipInfo other in TestGame.All<ShipInfo>()) other.team = 1;
        TeamUI ui = level.teamUI;
        (Transform prefab, System.Type pilot)[] bots = { (ui.interceptor, typeof(BotInterceptorPilot)), (ui.bomber, typeof(BotBomberPilot)),
            (ui.lightCorv, typeof(BotLightCorvPilot)), (ui.mineCorv, typeof(BotMinelayerPilot)), (ui.missileFrig, typeof(BotFrigatePilot)) };
        Component[] pilots = new Component[bots.Length];
        // Console output is captured so that exception text printed by the bots during the idle
        // run can be searched for; the original writer is put back before the asserts.
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        for (int i = 0; i < bots.Length; i++)
        {
            Transform seat = TestServer.Ship(bots[i].prefab, 1, new Vector3(60000f, 0f, 2000f * i), Quaternion.identity).GetSeatObject(0);
            pilots[i] = seat.gameObject.AddComponent(bots[i].pilot);
            // The pilot component is only known as a Component here, so its targetControls field
            // is set by reflection to link the bot to the seat's PlayerControls.
            bots[i].pilot.GetField("targetControls").SetValue(pilots[i], seat.GetComponent<PlayerControls>());
        }
        // The bots idle for eight seconds, then a team-2 bomber appears 500 units above the third
        // bot, the light corvette at z 4000.
        Host.Run(8f);
        ShipInfo enemy = TestServer.Ship(ui.bomber, 2, new Vector3(60000f, 500f, 4000f), Quaternion.identity);
        BotLightCorvPilot corvette = (BotLightCorvPilot)pilots[2];
        bool taken = TestGame.RunUntil(() => corvette.target == enemy.transform, 5f);
        System.Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.True(taken, "the enemy that turned up is taken");
    }
}

public class BotLaunchTests
{
    /// <summary>
    /// Maps a ship's type to the bot pilot class expected on its pilot seat; every type not listed,
    /// such as a frigate, maps to BotFrigatePilot.
    /// </summary>
    static System.Type PilotFor(ShipInfo ship) => ship.shipType switch
    {
        ShipType.INTERCEPTOR => typeof(BotInterceptorPilot),
        ShipType.BOMBER => typeof(BotBomberPilot),
        ShipType.LIGHT_CORV => typeof(BotLightCorvPilot),
        ShipType.MINE_CORV => typeof(BotMinelayerPilot),
        _ => typeof(BotFrigatePilot),
    };

    [Fact]
    public void ABotBuysAShipThatLaunchesFromItsBasesHyperspacePointWithThePilotForItsType()
    {
        AssaultScene level = TestRound.Dedicated(bots: 2);
        ShipInfo ship = null;
        // The lambda assigns ship as a side effect, so once RunUntil succeeds, ship holds the
        // first bot ship found.
        Assert.True(TestGame.RunUntil(() => (ship = TestRound.BotShips().FirstOrDefault()) != null, 30f));

        HyperSpawn[] spawns = TestRound.Base(ship.team).GetComponentsInChildren<HyperSpawn>();
        // The launch position must lie within 20 units of one of the team base's HyperSpawn
        // points.
        Assert.Contains(spawns, s => Vector3.Distance(s.transform.position, ship.transform.position) < 20f);
        Assert.NotNull(ship.GetSeatObject(0).GetComponent(PilotFor(ship)));
        // The id stored under key 0 of GetPlayers must belong to a player flagged as a bot and on
        // the ship's team.
        PlayerData bot = level.pManager.LookupPlayerWithoutTeam(ship.GetPlayers()[0]);
        Assert.True(bot.bot);
        Assert.Equal(ship.team, bot.team);
    }
}
