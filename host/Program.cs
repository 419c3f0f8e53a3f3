// The host: does the engine's part for the game's scripts. It points the engine stand-in at its
// Data folder, registers the level builders, loads MainMenu and runs frames with a fixed step,
// turning its arguments into what a player or a server operator would do.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            float seconds = 60f;
            bool dedicated = false;
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--dedicated": dedicated = true; break;
                    case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--data": data = Path.GetFullPath(args[++i]); break;
                    case "--seed": UnityEngine.Random.seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    default:
                        Console.Error.WriteLine("usage: host [--dedicated] [--seconds N] [--seed N] [--data DIR]");
                        return 2;
                }
            }
            Host.DataPath = data;
            Host.PrefsFile = Path.Combine(Host.DataPath, "PlayerPrefs.txt");
            Levels.Register(dedicated);
            Host.LoadLevel("MainMenu");
            Host.Run(seconds);
            Debug.Log("Host: stopped after " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
            return 0;
        }
    }
}
