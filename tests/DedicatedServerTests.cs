/*
 * Starts the game from the main menu as a dedicated server, once with a properties file for six
 * bots and four sectors and once without one. The first run checks that the settings reach
 * PlayerPrefs, that the host is listed with the master server, and that the Assault round has both
 * bases, owned sectors and the bots. The second run checks that no server starts and that the
 * reason is printed.
 */
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class DedicatedServerTests
{
    [Fact]
    public void ServerPropertiesStartARoundWithBasesSectorsAndBots()
    {
        TestGame.MainMenu(true, port => TestGame.Properties(port, bots: 6, sectors: 4));
        Assert.True(TestGame.RunUntil(() => Application.loadedLevelName == "Assault", 10f));

        Assert.Equal(4, PlayerPrefs.GetInt("ServerSectors"));
        Assert.Equal(6, PlayerPrefs.GetInt("DefaultBots"));
        // Starting resources of 15 are expected even though no value for them is passed to
        // Properties.
        Assert.Equal(15, PlayerPrefs.GetInt("ServerStartingRes"));
        Assert.True(Network.isServer);
        Assert.True(MasterServer.dedicatedServer);
        // The host list is requested under the game name joined with Levels.Version, so the
        // listing must carry the same version string.
        MasterServer.RequestHostList("BattleOfTauCeti-" + Levels.Version);
        HostData listed = Assert.Single(MasterServer.PollHostList());
        Assert.Equal("Test server", listed.gameName);
        Assert.Equal(TestGame.Port, listed.port);

        AssaultScene level = Levels.Assault;
        // Waits until the warm-up label is active, then one more second before counting sectors,
        // bases and bots.
        Assert.True(TestGame.RunUntil(() => level.rules.warmUpLabel.gameObject.activeSelf, 30f));
        Host.Run(1f);
        Assert.Equal(4, TestGame.All<SectorObjects>().Length);
        ShipInfo[] bases = TestGame.All<ShipInfo>().Where(s => s.shipClass == ShipClass.MOTHER).ToArray();
        Assert.Equal(new[] { 1, 2 }, bases.Select(b => b.team).OrderBy(t => t));
        // Only capturable sectors are checked, and each team must own at least one of them.
        SectorControl[] sectors = GameObject.FindGameObjectsWithTag("Sector").Select(g => g.GetComponent<SectorControl>()).Where(s => s.capturable).ToArray();
        Assert.Contains(sectors, s => s.GetOwner() == 1);
        Assert.Contains(sectors, s => s.GetOwner() == 2);
        PlayerManager players = level.pManager;
        Assert.Equal(6, players.teamOnePlayerInfo.Concat(players.teamTwoPlayerInfo).Count(p => p.bot));
    }

    [Fact]
    public void WithoutServerPropertiesNoServerStartsAndTheReasonIsLogged()
    {
        TestGame.MainMenu(true);
        StringWriter log = new StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        // The console is restored in finally even if Run throws, so later tests keep their output.
        try { Host.Run(8f); }
        finally { System.Console.SetOut(console); }

        Assert.False(Network.isServer);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Contains("serverProperties.txt not found or not readable", log.ToString());
    }
}
