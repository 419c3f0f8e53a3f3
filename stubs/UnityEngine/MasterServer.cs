// Stand-in for the engine's master server (MasterServer, HostData): a plain registry file on this
// machine that all processes share, one tab-separated line per registered server: game type, name,
// comment, address, port, guid, connected players, player limit, useNat, process id. Lines of dead
// processes are skipped and dropped. MASTER_SERVER_REGISTRY names another file (tests isolate it).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public sealed class HostData
    {
        public bool useNat;
        public string gameType;
        public string gameName;
        public int connectedPlayers;
        public int playerLimit;
        public string[] ip;
        public int port;
        public bool passwordProtected;
        public string comment;
        public string guid;
    }

    public static class MasterServer
    {
        public static bool dedicatedServer;
        public static string ipAddress = "127.0.0.1";
        public static int port = 23466;
        public static int updateRate = 60;
        static HostData registration;
        static HostData[] hosts = new HostData[0];
        static bool exitHook;

        internal static string RegistryPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("MASTER_SERVER_REGISTRY");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "masterserver-registry.txt") : path;
            }
        }

        public static void RegisterHost(string gameTypeName, string gameName, string comment = "")
        {
            if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
            registration = new HostData { gameType = gameTypeName, gameName = gameName, comment = comment ?? "" };
            if (!exitHook) { exitHook = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => { registration = null; Refresh(); }; }
            Refresh();
            Debug.Log("Registered with the master server as " + gameTypeName + " / " + gameName);
        }
        public static void UnregisterHost()
        {
            if (registration == null) return;
            registration = null;
            Refresh();
        }
        // The registry is a local file, so the answer is there at once.
        public static void RequestHostList(string gameTypeName) { hosts = Read().Where(h => h.gameType == gameTypeName).ToArray(); }
        public static HostData[] PollHostList() { return hosts; }
        public static void ClearHostList() { hosts = new HostData[0]; }

        internal static void PlayersChanged() { if (registration != null) Refresh(); }
        internal static HostData Find(string guid) { return Read().FirstOrDefault(h => h.guid == guid); }
        internal static void Reset() { UnregisterHost(); hosts = new HostData[0]; dedicatedServer = false; }

        // Rewrites this process's line with the current player count, or drops it when not registered.
        internal static void Refresh()
        {
            Edit(lines =>
            {
                lines.RemoveAll(l => { string[] f = l.Split('\t'); return f.Length != 10 || f[5] == Network.guid || !Alive(f[9]); });
                if (registration == null || !Network.isServer) return;
                int self = dedicatedServer ? 0 : 1;
                lines.Add(string.Join("\t", new object[]
                {
                    Clean(registration.gameType), Clean(registration.gameName), Clean(registration.comment), "127.0.0.1", Network.listenPort,
                    Network.guid, Network.connections.Length + self, Network.maxConnections + self, Network.useNat, Environment.ProcessId,
                }));
            });
        }

        static string Clean(string s) { return (s ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '); }
        static bool Alive(string pid)
        {
            if (!int.TryParse(pid, out int id)) return false;
            if (id == Environment.ProcessId) return true;
            try { using (Process p = Process.GetProcessById(id)) return !p.HasExited; }
            catch (ArgumentException) { return false; }
            catch (InvalidOperationException) { return false; }
        }

        static List<HostData> Read()
        {
            List<HostData> found = new List<HostData>();
            Edit(lines =>
            {
                foreach (string line in lines)
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 10 || !Alive(f[9]) || !int.TryParse(f[4], out int hostPort)) continue;
                    int.TryParse(f[6], out int players);
                    int.TryParse(f[7], out int limit);
                    // passwordProtected is never filled here and stays false. In Unity it shows
                    // whether the host set an incoming password.
                    found.Add(new HostData
                    {
                        gameType = f[0], gameName = f[1], comment = f[2], ip = new[] { f[3] }, port = hostPort, guid = f[5],
                        connectedPlayers = players, playerLimit = limit, useNat = f[8] == "True",
                    });
                }
            }, false);
            return found;
        }

        // Opens the registry with a lock (other processes wait a little), lets `change` edit its lines, writes them back.
        static void Edit(Action<List<string>> change, bool write = true)
        {
            string path = RegistryPath;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    if (!write && !File.Exists(path)) { change(new List<string>()); return; }
                    string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                    if (write) Directory.CreateDirectory(dir);
                    using (FileStream file = new FileStream(path, write ? FileMode.OpenOrCreate : FileMode.Open,
                        write ? FileAccess.ReadWrite : FileAccess.Read, write ? FileShare.None : FileShare.Read))
                    {
                        List<string> lines = new StreamReader(file).ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
                        change(lines);
                        if (!write) return;
                        file.SetLength(0);
                        file.Position = 0;
                        StreamWriter w = new StreamWriter(file);
                        foreach (string line in lines) w.Write(line + "\n");
                        w.Flush();
                    }
                    return;
                }
                catch (IOException) when (attempt < 100) { Thread.Sleep(10); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Debug.LogWarning("The master-server registry " + path + " could not be used: " + e.Message);
                    return;
                }
            }
        }
    }
}
