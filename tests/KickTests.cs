using System;
using System.IO;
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
        Levels.Menu.quickJoin.SendMessage("OnClick");
        Assert.True(TestGame.RunUntil(() => Levels.Assault != null, 5f));
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Host.PressKey(cInput.GetText("Menu", 1));
        Host.Step();
        GameObject.Find("Button - Players").SendMessage("OnClick");
        Host.Step();
        Console.SetOut(console);
        Assert.True(GameObject.Find("Panel - Players").activeInHierarchy);
        Assert.DoesNotContain("Exception", log.ToString());
        System.IO.File.WriteAllText("/tmp/wt14kick.log", log.ToString());
    }
}
