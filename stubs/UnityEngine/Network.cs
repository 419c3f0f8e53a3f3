// Stand-in for the engine's networking: Network, NetworkView and their identities, RPCs by name,
// Network.Instantiate/Destroy, the master-server registry, Ping and the connection test.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkConnectionError
    {
        NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
        IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71, NATPunchthroughFailed = 73,
    }
    public enum ConnectionTesterStatus
    {
        Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchthrough = 1,
        PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6,
        NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8,
    }
    public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }

    public struct NetworkPlayer
    {
        internal int index;
        internal NetworkPlayer(int index) { this.index = index; }
        public string ipAddress { get { return Network.peerType == NetworkPeerType.Disconnected && index == 0 ? "0.0.0.0" : "127.0.0.1"; } }
        public int port { get { return Network.listenPort; } }
        public string guid { get { return Network.guid + "-" + index; } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
    }

    public struct NetworkViewID
    {
        internal int id;
        internal int owner;
        internal bool scene;
        public static NetworkViewID unassigned { get { return default(NetworkViewID); } }
        public bool isMine { get { return !scene ? owner == Network.player.index : Network.isServer; } }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.owner == b.owner && a.scene == b.scene; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
        public override bool Equals(object o) { return o is NetworkViewID v && v == this; }
        public override int GetHashCode() { return id * 31 + owner; }
        public override string ToString() { return id == 0 ? "Unassigned" : (scene ? "SceneID: " : "AllocatedID: ") + id; }
    }

    public struct NetworkMessageInfo
    {
        public NetworkPlayer sender;
        public double timestamp;
        public NetworkView networkView;
    }

    public sealed class NetworkView : Behaviour
    {
        [NonSerialized] NetworkViewID id;
        public Component observed;
        public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
        public int group;
        static int sceneIds;

        void Awake()
        {
            if (id == NetworkViewID.unassigned && Runtime.loadingLevel) id = new NetworkViewID { id = ++sceneIds, scene = true };
        }
        internal static void LevelStarting() { sceneIds = 0; }

        public NetworkViewID viewID { get { return id; } set { id = value; } }
        public bool isMine { get { return id.isMine; } }
        public NetworkPlayer owner { get { return new NetworkPlayer(id.scene ? 0 : id.owner); } }
        public static NetworkView Find(NetworkViewID viewID)
        {
            return viewID == NetworkViewID.unassigned ? null
                : (NetworkView)FindObjectsOfType(typeof(NetworkView)).FirstOrDefault(v => ((NetworkView)v).id == viewID);
        }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            bool here = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.peerType != NetworkPeerType.Client);
            if (here) Network.Deliver(this, name, args, Network.player);
        }
        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (target == Network.player) Network.Deliver(this, name, args, Network.player);
        }
    }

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
        internal static HostData registered;
        public static void RegisterHost(string gameTypeName, string gameName, string comment = "")
        {
            registered = new HostData
            {
                gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { "127.0.0.1" },
                port = Network.listenPort, guid = Network.guid, playerLimit = Network.maxConnections,
            };
            Debug.Log("Registered with the master server as " + gameTypeName + " / " + gameName);
        }
        public static void UnregisterHost() { registered = null; }
        public static void RequestHostList(string gameTypeName) { }
        public static HostData[] PollHostList() { return new HostData[0]; }
        public static void ClearHostList() { }
    }

    public sealed class Ping
    {
        public readonly string ip;
        public Ping(string address) { ip = address; }
        public bool isDone { get { return false; } }
        public int time { get { return -1; } }
    }

    public static class Network
    {
        internal static NetworkPlayer self;
        internal static int listenPort;
        internal static string guid = Guid.NewGuid().ToString("N").Substring(0, 16);
        static int nextViewId;
        static int testFrames;

        public static NetworkPeerType peerType { get; internal set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
        public static NetworkPlayer player { get { return self; } }
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        public static int maxConnections { get; set; }
        public static bool isMessageQueueRunning { get; set; } = true;

        // Called at the start of each frame, and once a level has loaded.
        internal static void Poll() { }
        internal static void LevelLoaded() { }

        internal static void Reset() { peerType = NetworkPeerType.Disconnected; self = default(NetworkPlayer); nextViewId = 0; testFrames = 0; }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            maxConnections = connections;
            Network.listenPort = listenPort;
            self = new NetworkPlayer(0);
            peerType = NetworkPeerType.Server;
            Debug.Log("Server initialized on port " + listenPort + " for " + connections + " players");
            Runtime.SendToAll("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }
        public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkConnectionError.ConnectionFailed; }
        public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.ConnectionFailed; }
        public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData.ip[0], hostData.port); }
        public static void Disconnect()
        {
            if (peerType == NetworkPeerType.Disconnected) return;
            peerType = NetworkPeerType.Disconnected;
            Runtime.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
        public static int GetLastPing(NetworkPlayer player) { return 0; }

        public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = ++nextViewId, owner = self.index }; }
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object copy = Object.Instantiate(prefab, position, rotation);
            GameObject go = copy as GameObject ?? ((Component)copy).gameObject;
            foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>(true)) { v.viewID = AllocateViewID(); v.group = group; }
            return copy;
        }
        public static void Destroy(NetworkViewID viewID)
        {
            NetworkView v = NetworkView.Find(viewID);
            if (v != null) Object.Destroy(v.gameObject);
        }
        public static void Destroy(GameObject gameObject) { if (gameObject != null) Object.Destroy(gameObject); }
        public static void DestroyPlayerObjects(NetworkPlayer playerID)
        {
            foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView)).Cast<NetworkView>().Where(v => !v.viewID.scene && v.viewID.owner == playerID.index && v.viewID.id != 0))
                Object.Destroy(v.gameObject);
        }
        public static void RemoveRPCs(NetworkViewID viewID) { }
        public static void RemoveRPCs(NetworkPlayer playerID) { }
        public static void RemoveRPCs(NetworkPlayer playerID, int group) { }

        // This machine's own addresses decide the answer; the test takes some frames, as the engine's does.
        public static bool HavePublicAddress()
        {
            return LocalAddresses().Any(a => !IsPrivate(a));
        }
        public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
        public static ConnectionTesterStatus TestConnection(bool forceTest)
        {
            if (forceTest) testFrames = 0;
            if (++testFrames < 10) return ConnectionTesterStatus.Undetermined;
            if (!HavePublicAddress()) return ConnectionTesterStatus.NATpunchthroughFullCone;
            return isServer ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.PublicIPNoServerStarted;
        }
        public static ConnectionTesterStatus TestConnectionNAT() { return TestConnection(true); }
        static IEnumerable<IPAddress> LocalAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address).Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
        }
        static bool IsPrivate(IPAddress a)
        {
            byte[] b = a.GetAddressBytes();
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254) || b[0] == 100;
        }

        // Runs the named [RPC] method on each script of the view's object, as the engine does on arrival.
        internal static void Deliver(NetworkView view, string name, object[] args, NetworkPlayer sender)
        {
            bool found = false;
            foreach (Component c in view.gameObject.components.ToList())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo);
                    if (ps.Length != args.Length && !withInfo) continue;
                    object[] call = new object[ps.Length];
                    Array.Copy(args, call, args.Length);
                    if (withInfo) call[args.Length] = new NetworkMessageInfo { sender = sender, timestamp = Time.time, networkView = view };
                    found = true;
                    Runtime.Invoke(c, m, call);
                    break;
                }
            }
            if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.name + "'");
        }
    }
}
