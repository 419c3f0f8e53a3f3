/*
 * Tests the in-game players list. The list must open without errors before this client's player is
 * known, and a reopened list puts its single row at the top. Kicking a second player must send
 * that player's process back to the main menu.
 */
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

public class KickTests
{
    [Fact]
    public void ThePlayersListOpensWithNoRowsBeforeThePlayerIsKnown()
    {
        TestGame.MainMenu(false);
        Levels.Menu.quickJoin.remotePort = TestGame.Port;
        // Quick join to a port with no server loads the assault level while this player stays
        // unknown.
        Levels.Menu.quickJoin.SendMessage("OnClick");
        Assert.True(TestGame.RunUntil(() => Levels.Assault != null, 5f));
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        TestGame.Press("Menu");
        GameObject.Find("Button - Players").SendMessage("OnClick");
        Host.Step();
        Console.SetOut(console);
        Assert.True(GameObject.Find("Panel - Players").activeInHierarchy);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void AReopenedPlayersListPutsItsRowAtTheTop()
    {
        TestServer.Host();
        TestGame.Press("Menu");
        GameObject players = GameObject.Find("Button - Players");
        players.SendMessage("OnClick");
        Host.Step();
        GameObject.Find("Panel - Players").transform.Find("Button - Back").SendMessage("OnClick");
        players.SendMessage("OnClick");
        Host.Step();
        // A row at the top sits at local y 0.
        Assert.Equal(0f, TestGame.All<PlayerListPlayer>().Single().transform.localPosition.y);
    }

    [Fact]
    public void AKickedPlayerIsTakenBackToTheMainMenu()
    {
        using Joiner other = new Joiner(out AssaultScene level);
        TestGame.Press("Menu");
        GameObject.Find("Button - Players").SendMessage("OnClick");
        Host.Step();
        TestGame.All<PlayerListPlayer>().Single(r => r.playerId == other.player.playerId).kickButton.SendMessage("OnClick");
        Assert.True(TestGame.RunPaced(() => level.pManager.chatPanel.chatDisplay.myLabel.text.Contains(other.player.name + " has disconnected"), 20f));
        // Each entry holds two lines, so twenty one-second waits are each followed by showing the
        // create panel, whose labels reach the joiner's log.
        other.Type(Enumerable.Repeat("wait 1\nshow Panel - Create", 20).ToArray());
        Assert.True(TestGame.RunPaced(() => other.Log.Contains("Panel - Create/Button - Create/Label: Create"), 30f), "the main menu");
    }
}
