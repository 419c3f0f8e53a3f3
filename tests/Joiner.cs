using System;
using System.Diagnostics;
using System.IO;
using GameHost;
using UnityEngine;

// Two players: this process hosts from the menu; the second joins it by quick join in a host process
// of its own, driven by the lines typed on its standard input, its log read from its output.
public sealed class Joiner : IDisposable
{
    readonly Process process;
    readonly StringWriter log = new StringWriter();
    public PlayerData player;

    public Joiner(out AssaultScene level)
    {
        TestGame.MainMenu(false);
        CreateDedicatedServer create = Levels.Menu.createServer;
        create.serverPort = TestGame.Port;
        TestGame.RunUntil(() => create.collider.enabled, 10f);
        create.SendMessage("OnClick");
        TestGame.RunUntil(() => Levels.Assault != null, 1f);
        level = Levels.Assault;
        PlayerManager p = level.pManager;

        string data = Directory.CreateDirectory(Path.Combine(TestGame.Folder, "joiner")).FullName;
        process = TestGame.Peer(log, "--connect", "127.0.0.1:" + TestGame.Port, "--seconds", "120", "--data", data);
        Xunit.Assert.True(TestGame.RunPaced(() => (player = p.specPlayerInfo.Find(d => d.playerId != p.GetLocalId() && d.name != "Unknown Player")) != null, 60f), "joined");
    }

    public void Type(params string[] lines)
    {
        foreach (string line in lines) process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    public string Log { get { lock (log) return log.ToString(); } }

    public void Dispose() { process.Kill(); process.WaitForExit(); }
}
