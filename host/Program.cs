// The host: does the engine's part for the game's scripts. It points the engine stand-in at its
// Data folder, registers the level builders, loads MainMenu and runs frames with a fixed step,
// turning its arguments and the lines typed on its standard input (Typed) into what a player or a
// server operator would do.
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 60f;
            bool dedicated = false, browse = false, fast = false;
            string connect = null, level = "MainMenu";
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--dedicated": dedicated = true; break;
                    case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--connect": connect = args[++i]; break;
                    case "--browse": browse = true; break;
                    case "--fast": fast = true; break;
                    case "--data": data = Path.GetFullPath(args[++i]); break;
                    case "--seed": UnityEngine.Random.seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--level": level = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: host [--dedicated | --connect 127.0.0.1[:port] | --browse] [--level NAME] [--seconds N] [--fast] [--seed N] [--data DIR]");
                        return 2;
                }
            }
            Host.DataPath = data;
            Host.PrefsFile = Path.Combine(Host.DataPath, "PlayerPrefs.txt");
            Levels.Register(dedicated);
            Host.LoadLevel(level);
            if (connect != null) Connect(connect);
            if (browse) { Browse(); return 0; }
            Typed.Start();
            Run(seconds, fast);
            Debug.Log("Host: stopped after " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
            return 0;
        }

        // Frames of a fixed step; unless fast, paced to the clock so that other processes can play along.
        static void Run(float seconds, bool fast)
        {
            Stopwatch clock = Stopwatch.StartNew();
            float nextStatus = 10f;
            while (Time.time < seconds - 1e-4f && !Host.QuitRequested && !Typed.Quit)
            {
                Typed.Apply();
                Host.Step(Time.fixedDeltaTime);
                if (Time.time >= nextStatus) { Status(); nextStatus += 10f; }
                double ahead = Time.time - clock.Elapsed.TotalSeconds;
                if (!fast && ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        // Every ten seconds of a round: the ships in flight, who owns the sectors, scores, resources, kills.
        static void Status()
        {
            AssaultScene level = Levels.Assault;
            if (level == null || level.pManager == null) return;
            ShipInfo[] ships = UnityEngine.Object.FindObjectsOfType(typeof(ShipInfo)).Cast<ShipInfo>()
                .Where(s => s.shipClass != ShipClass.MOTHER && s.shipType != ShipType.TURRET && s.shipType != ShipType.MOTHER).ToArray();
            string owners = string.Join(" ", GameObject.FindGameObjectsWithTag("Sector").Select(g => g.GetComponent<SectorControl>())
                .Where(c => c.capturable).Select(c => c.sectorName + ":" + c.GetOwner()));
            PlayerManager p = level.pManager;
            int Res(int team) => (team == 1 ? p.teamOnePlayerInfo : p.teamTwoPlayerInfo).Sum(d => d.res);
            int Score(int team) => (team == 1 ? p.teamOnePlayerInfo : p.teamTwoPlayerInfo).Sum(d => d.score);
            Debug.Log("Status " + Time.time.ToString("0", CultureInfo.InvariantCulture) + "s: ships " + ships.Count(s => s.team == 1) + "/" + ships.Count(s => s.team == 2)
                + ", sectors " + owners + ", scores " + Score(1) + "/" + Score(2) + ", resources " + Res(1) + "/" + Res(2)
                + ", kills " + p.kills.Count + ", rounds won " + p.team1Score + "/" + p.team2Score);
        }

        // As a player joins: the address typed into direct connect and clicked, or, with a port of
        // its own, quick join pointed there. In a networked sample's level, its companion joins.
        static void Connect(string address)
        {
            if (Levels.Sample != null) { Levels.Sample.connectTo = address; return; }
            Host.Step();
            string[] parts = address.Split(':');
            if (parts.Length == 1)
            {
                Levels.Menu.directConnect.input.text = address;
                Levels.Menu.directConnect.ipCheck.isChecked = true;
                Levels.Menu.directConnect.SendMessage("OnClick");
            }
            else
            {
                Levels.Menu.quickJoin.remoteIP = parts[0];
                Levels.Menu.quickJoin.remotePort = int.Parse(parts[1], CultureInfo.InvariantCulture);
                Levels.Menu.quickJoin.SendMessage("OnClick");
            }
        }

        // Opens the server list and prints its rows once the browser has refreshed.
        static void Browse()
        {
            Run(2f, false);
            ServerElement[] rows = Levels.Menu.browser.grid.GetComponentsInChildren<ServerElement>();
            Debug.Log("Servers: " + rows.Length);
            foreach (ServerElement row in rows)
                Debug.Log(row.nameLabel.text + " | " + row.playersLabel.text + " | " + row.addressLabel.text + " | " + row.modeLabel.text + " | ping " + row.pingLabel.text);
        }
    }
}
