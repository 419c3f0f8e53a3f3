/*
 * Runs a second game process as a dedicated server and joins it from this process. The menu's
 * server browser must list it, and a direct connect by its GUID must initialise this player. The
 * buffered game state, both bases and this player's spectator entry must then arrive. A second
 * test connects where no server listens and reads the connecting window's error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class JoinTests
{
    [Fact]
    public void AClientFindsTheServerJoinsItAndReceivesTheGame()
    {
        TestGame.MainMenu(false);
        // The server peer reads this properties file from the shared data folder: two bots and
        // three sectors.
        File.WriteAllText(Path.Combine(TestGame.Folder, "serverProperties.txt"), TestGame.Properties(TestGame.Port, bots: 2, sectors: 3));
        StringWriter serverLog = new StringWriter();
        using Process server = TestGame.Peer(serverLog, "--dedicated", "--seconds", "120", "--data", TestGame.Folder);
        TextWriter console = System.Console.Out;
        try
        {
            Levels.MainMenuScene menu = Levels.Menu;
            Assert.True(TestGame.RunPaced(() =>
            {
                // After two seconds the browser is refreshed on every paced step until a row
                // appears.
                if (Time.time > 2f) { menu.browser.Refresh(); Host.Step(); }
                return menu.browser.grid.GetComponentsInChildren<ServerElement>().Any();
            }, 60f), "the server is listed");
            ServerElement row = menu.browser.grid.GetComponentsInChildren<ServerElement>().Single();
            Assert.Equal("Test server", row.nameLabel.text);

            StringWriter clientLog = new StringWriter();
            System.Console.SetOut(clientLog);
            // With ipCheck cleared, the input carries the listed row's GUID rather than an
            // address.
            menu.directConnect.ipCheck.isChecked = false;
            menu.directConnect.input.text = row.connectionData.guid;
            menu.directConnect.SendMessage("OnClick");
            Assert.True(TestGame.RunPaced(() => Levels.Assault != null && Levels.Assault.pManager.GetLocalId() > 0, 30f), "the server initialized this player");

            AssaultScene level = Levels.Assault;
            // The client's console is captured so that the game-state RPC names can be searched
            // for in it.
            Assert.True(TestGame.RunPaced(() => clientLog.ToString().Contains("StartWarmUp") || clientLog.ToString().Contains("StartGameOn"), 30f), "the game state arrived");
            // Buffered before this client joined: the bases' teams and the sectors they captured.
            ShipInfo[] bases = TestGame.All<ShipInfo>().Where(s => s.shipClass == ShipClass.MOTHER).ToArray();
            Assert.Equal(new[] { 1, 2 }, bases.Select(b => b.team).OrderBy(t => t));
            Assert.Contains(level.pManager.specPlayerInfo, p => p.playerId == level.pManager.GetLocalId());
            // serverLog is read under a lock on itself, since the peer's output is written to it
            // while this runs.
            Assert.True(TestGame.RunPaced(() => { lock (serverLog) return serverLog.ToString().Contains("ServerInitPlayer"); }, 10f));
        }
        finally
        {
            System.Console.SetOut(console);
            server.Kill();
            server.WaitForExit();
        }
    }

    [Fact]
    public void ConnectingWhereNothingListensEndsInTheConnectingWindowsError()
    {
        TestGame.MainMenu(false);
        Levels.Menu.quickJoin.remotePort = TestGame.Port;
        Levels.Menu.quickJoin.SendMessage("OnClick");
        Assert.True(TestGame.RunPaced(() => Levels.Assault != null && Levels.Assault.pManager.connectingWindow.label.text.StartsWith("Could not connect"), 30f));
        Assert.Equal("Could not connect to server: ConnectionFailed", Levels.Assault.pManager.connectingWindow.label.text);
    }
}
