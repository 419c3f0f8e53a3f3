using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;

// Starts the game as the host does, in a folder of its own: its data (serverProperties.txt),
// PlayerPrefs and master-server registry.
public static class TestGame
{
    static int nextPort = 26000 + Environment.ProcessId % 1000 * 10;

    public static string Folder { get; private set; }
    public static int Port { get; private set; }

    public static string Properties(int port, int bots = 8, int sectors = 5, int maxPlayers = 16) =>
        $"servername=Test server\nmaxPlayers={maxPlayers}\nsectorGenerator={sectors}\nasteroidGenerator=25\n" +
        $"cloudGenerator=25\nignored=25\nstartingResources=15\nport={port}\ndefaultBots={bots}\n";

    // A fresh engine with the MainMenu loaded; with serverProperties given, as a dedicated server.
    public static void MainMenu(bool dedicated, Func<int, string> serverProperties = null)
    {
        Host.Reset();
        Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Port = nextPort++;
        if (serverProperties != null) File.WriteAllText(Path.Combine(Folder, "serverProperties.txt"), serverProperties(Port));
        Environment.SetEnvironmentVariable("MASTER_SERVER_REGISTRY", Path.Combine(Folder, "registry.txt"));
        Host.DataPath = Folder;
        Host.PrefsFile = Path.Combine(Folder, "PlayerPrefs.txt");
        UnityEngine.Random.seed = 12345;
        Levels.Menu = null;
        Levels.Assault = null;
        Levels.Register(dedicated);
        Host.LoadLevel("MainMenu");
    }

    // Runs frames until the condition holds, at most for the given simulated seconds.
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (!condition() && Time.time < end) Host.Step();
        return condition();
    }

    // A player's key for an action (its binding in cInput) held for a while, then released.
    public static void Press(string action, float seconds = 0.02f)
    {
        Host.PressKey(cInput.GetText(action, 1));
        Host.Run(seconds);
        Host.ReleaseKey(cInput.GetText(action, 1));
        Host.Step();
    }

    // Frames paced to the clock, as another process runs in real time.
    public static bool RunPaced(Func<bool> condition, float seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        float start = Time.time;
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            if (Time.time - start < clock.Elapsed.TotalSeconds) Host.Step();
            else System.Threading.Thread.Sleep(5);
        }
        return condition();
    }

    // The host in a process of its own with these arguments and this test's registry, its output kept in log.
    public static Process Peer(StringWriter log, params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(typeof(Program).Assembly.Location);
        foreach (string arg in args) start.ArgumentList.Add(arg);
        start.Environment["MASTER_SERVER_REGISTRY"] = Path.Combine(Folder, "registry.txt");
        Process peer = Process.Start(start);
        peer.OutputDataReceived += (_, e) => { lock (log) log.WriteLine(e.Data); };
        peer.BeginOutputReadLine();
        return peer;
    }

    public static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
}

public static class TestServer
{
    // A player hosting a game from the menu, as CreateDedicatedServer.OnClick does: Assault loaded
    // on a running server.
    public static GameHost.AssaultScene Host()
    {
        TestGame.MainMenu(false);
        CreateDedicatedServer create = GameHost.Levels.Menu.createServer;
        TestGame.RunUntil(() => create.collider.enabled, 10f);
        create.SendMessage("OnClick");
        TestGame.RunUntil(() => GameHost.Levels.Assault != null, 1f);
        UnityEngine.Host.Run(0.5f);
        return GameHost.Levels.Assault;
    }

    // A ship of a team, as the server creates one (its launch is not part of it).
    public static ShipInfo Ship(UnityEngine.Transform prefab, int team, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
    {
        UnityEngine.Transform ship = (UnityEngine.Transform)UnityEngine.Network.Instantiate(prefab, position, rotation, 0);
        ShipInfo info = ship.GetComponent<ShipInfo>();
        info.networkView.RPC("SetShipTeam", UnityEngine.RPCMode.AllBuffered, team);
        return info;
    }
}

public static class TestRound
{
    // A dedicated server from serverProperties.txt with this many bots, its round generated.
    public static GameHost.AssaultScene Dedicated(int bots, int sectors = 3)
    {
        TestGame.MainMenu(true, port => TestGame.Properties(port, bots: bots, sectors: sectors));
        TestGame.RunUntil(() => GameHost.Levels.Assault != null, 10f);
        return GameHost.Levels.Assault;
    }

    public static ShipInfo Base(int team) =>
        TestGame.All<ShipInfo>().FirstOrDefault(s => s.shipClass == ShipClass.MOTHER && s.team == team);

    // Ships that bots fly: not bases, structures, turrets or collectors.
    public static ShipInfo[] BotShips() =>
        TestGame.All<ShipInfo>().Where(s => s.seats > 0 && s.shipType != ShipType.COLLECTOR && s.GetPlayers().Count > 0 && s.hitPoints > 0).ToArray();

    // The battle is on once the warm-up's reset has generated the round again.
    public static bool GameOn(GameHost.AssaultScene level) =>
        !level.rules.warmUpLabel.gameObject.activeSelf && !level.rules.waitingLabel.gameObject.activeSelf;
}
