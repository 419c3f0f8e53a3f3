// Stand-in for the engine's networking: Network, NetworkView, NetworkPlayer, NetworkViewID,
// NetworkMessageInfo and the connection test. A server listens on 127.0.0.1 and is player 0; each
// client that connects gets the next number. RPCs travel by name with their arguments; the server
// relays between clients and keeps buffered RPCs and Network.Instantiate calls, which reach a joining
// client once its level has loaded. A view's observed transform goes from its owner to the others
// whenever it changes. The transport and Ping are in NetworkTransport.cs, the master
// server in MasterServer.cs.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's legacy networking over local TCP links. The listener thread, connect task
    /// and receive callbacks do not touch the session directly: each queues an action tagged with
    /// the current session generation. Poll runs those actions on the main thread, and Shutdown
    /// raises the generation, so actions from an ended session are discarded and their sockets
    /// disposed. A message for a view that cannot be found yet waits up to ten seconds, and later
    /// messages for that view queue behind it so their order is kept. EndFrame sends the changed
    /// observed transforms and then flushes each link's batched frame.
    /// </summary>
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
        public string guid { get { return Network.GuidOf(index); } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
    }

    // A level's own views get scene IDs; Network.AllocateViewID gives IDs that carry their player's number.
    public struct NetworkViewID
    {
        internal int id;
        internal int player;    // who allocated it
        internal bool scene;
        public static NetworkViewID unassigned { get { return default(NetworkViewID); } }
        public bool isMine { get { return scene ? !Network.isClient : player == Network.player.index; } }
        public NetworkPlayer owner { get { return new NetworkPlayer(scene ? 0 : player); } }
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.player == b.player && a.scene == b.scene; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
        public override bool Equals(object o) { return o is NetworkViewID v && v == this; }
        public override int GetHashCode() { return id * 31 + player; }
        public override string ToString() { return id == 0 ? "Unassigned" : (scene ? "SceneID: " : "AllocatedID: ") + id + (scene ? "" : " (player " + player + ")"); }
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

        void Awake() { if (id == NetworkViewID.unassigned && Runtime.loadingLevel) AssignSceneIDs(); }
        internal static void LevelStarting() { sceneIds = 0; }
        // Numbers the level's views in the order their objects were made (inactive ones too), so every
        // peer that builds the same level gives them the same IDs.
        internal static void AssignSceneIDs()
        {
            foreach (NetworkView v in Network.SceneViews().ToList())
                if (v.id == NetworkViewID.unassigned) v.viewID = new NetworkViewID { id = ++sceneIds, scene = true };
        }

        public NetworkViewID viewID { get { return id; } set { id = value; Network.viewsChanged = true; } }
        public bool isMine { get { return id.isMine; } }
        public NetworkPlayer owner { get { return id.owner; } }
        public static NetworkView Find(NetworkViewID viewID) { return Network.FindView(viewID); }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, (int)mode, 0, args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, -1, target.index, args); }
    }

    public static class Network
    {
        // A call the server keeps for players who join later; views are the RPC's view or the spawned copy's views.
        sealed class Buffered { internal byte[] frame; internal int sender, group; internal NetworkViewID[] views; }
        // A message for a view that does not exist (yet); it runs when the view appears, or is dropped.
        sealed class Held { internal NetworkViewID view; internal Action<NetworkView> run; internal double since; internal string what; }
        const double HoldSeconds = 10;

        internal static NetworkPlayer self;
        internal static int listenPort;
        internal static bool useNat;
        internal static readonly string guid = Guid.NewGuid().ToString("N").Substring(0, 16);
        internal static bool viewsChanged = true;
        static int nextViewId, testFrames, generation, nextPlayer = 1;
        static TcpListener listener;
        static Socket connecting;
        static Connection server;                                          // a client's link to its server
        static readonly List<Connection> clients = new List<Connection>(); // a server's links, joined or not yet
        static readonly ConcurrentQueue<(int gen, Action run, IDisposable orphan)> inbox = new ConcurrentQueue<(int, Action, IDisposable)>();
        static readonly List<Buffered> buffer = new List<Buffered>();
        static readonly List<Held> held = new List<Held>();
        static readonly Dictionary<int, string> guids = new Dictionary<int, string>();
        static readonly Dictionary<NetworkViewID, NetworkView> views = new Dictionary<NetworkViewID, NetworkView>();
        // The last state of each observed transform, sent by its owner or passed on by the server.
        static readonly Dictionary<NetworkViewID, (NetworkView view, byte[] frame)> states = new Dictionary<NetworkViewID, (NetworkView, byte[])>();
        static readonly Dictionary<(Type, string, int), MethodInfo> rpcMethods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextPing;
        static bool readySent;

        static Network() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Exit(); }

        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
        public static NetworkPlayer player { get { return self; } }
        public static NetworkPlayer[] connections
        {
            get
            {
                if (isServer) return Joined().Select(c => new NetworkPlayer(c.index)).ToArray();
                return isClient ? new[] { new NetworkPlayer(0) } : new NetworkPlayer[0];
            }
        }
        public static int maxConnections { get; set; }
        public static bool isMessageQueueRunning { get; set; } = true;

        static IEnumerable<Connection> Joined() { return clients.Where(c => c.index > 0 && !c.closed); }
        static IEnumerable<Connection> Links() { return isServer ? Joined() : isClient && server != null ? new[] { server } : Enumerable.Empty<Connection>(); }
        internal static string GuidOf(int index) { return guids.TryGetValue(index, out string g) ? g : index == self.index ? guid : ""; }

        // ---- the frame's part: what the background threads received runs here, on the main thread ----
        internal static void Poll()
        {
            if (!isMessageQueueRunning) return;
            for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out var e); n--)
            {
                if (e.gen != generation) { e.orphan?.Dispose(); continue; }
                try { e.run(); }
                catch (Exception ex) { Runtime.LogException(ex); }
            }
            RetryHeld();
            if (isClient && !readySent && Runtime.pendingLevel == null) SendReady();
            if (clock.Elapsed.TotalSeconds >= nextPing)
            {
                nextPing = clock.Elapsed.TotalSeconds + 1;
                foreach (Connection c in Links()) c.Send(PingFrame());
            }
        }
        // The frame's end: the observed transforms that changed are sent, then what each link was sent
        // this frame goes out as one message.
        internal static void EndFrame()
        {
            SendStates();
            foreach (Connection c in clients) c.EndFrame();
            server?.EndFrame();
        }
        // A client's level is built: the server may now send it the buffered calls.
        internal static void LevelLoaded()
        {
            if (isClient && !readySent) SendReady();
            RetryHeld();
        }

        static void Post(int gen, Action run, IDisposable orphan = null) { inbox.Enqueue((gen, run, orphan)); }
        static Action<Connection, byte[]> Receiver()
        {
            int gen = generation;
            return (c, data) => Post(gen, () => { if (data == null) Ended(c, false); else Receive(c, data); });
        }
        static byte[] PingFrame() { return Wire.Frame(Msg.Ping, w => w.Write(clock.Elapsed.Ticks)); }
        static void SendReady() { readySent = true; server.Send(Wire.Frame(Msg.Ready, null)); }

        // ---- starting, connecting, ending ----
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) { Debug.LogError("Failed to initialize the server: the network is already in use"); return NetworkConnectionError.AlreadyConnectedToServer; }
            // Only the loopback address is bound, so only peers on this machine can join. Unity's
            // server accepts connections from other machines.
            TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
            try
            {
                l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                l.Start();
            }
            catch (SocketException e)
            {
                l.Stop();
                Debug.LogError("Failed to initialize network interface. Is the listen port already in use? (" + e.Message + ")");
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            listener = l;
            Network.listenPort = ((IPEndPoint)l.LocalEndpoint).Port;
            // useNat is only stored and no NAT facilitator is contacted. Unity uses NAT
            // punchthrough for the server when it is true.
            Network.useNat = useNat;
            maxConnections = connections;
            self = new NetworkPlayer(0);
            guids[0] = guid;
            peerType = NetworkPeerType.Server;
            int gen = generation;
            new Thread(() =>
            {
                try { while (true) { Socket s = l.AcceptSocket(); Post(gen, () => Accepted(s), s); } }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }) { IsBackground = true, Name = "Network listener" }.Start();
            Debug.Log("Server initialized on port " + Network.listenPort + " for " + connections + " players");
            Runtime.SendToAll("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }

        // Returns NoError when the attempt starts; OnConnectedToServer or OnFailedToConnect follows.
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            if (string.IsNullOrWhiteSpace(IP)) return NetworkConnectionError.EmptyConnectTarget;
            peerType = NetworkPeerType.Connecting;
            int gen = generation;
            // Any target that is not a loopback address fails with ConnectionFailed on the next
            // Poll. Unity tries to reach that host.
            if (!Wire.IsLoopback(IP) || remotePort <= 0 || remotePort > 65535)
            {
                Post(gen, () => Failed(NetworkConnectionError.ConnectionFailed));
                return NetworkConnectionError.NoError;
            }
            Socket s = connecting = Wire.NewSocket();
            Task.Run(async () =>
            {
                try
                {
                    using (CancellationTokenSource timeout = new CancellationTokenSource(5000))
                        await s.ConnectAsync(new IPEndPoint(IPAddress.Loopback, remotePort), timeout.Token);
                    Post(gen, () => Opened(s), s);
                }
                catch (Exception)
                {
                    s.Dispose();
                    Post(gen, () => Failed(NetworkConnectionError.ConnectionFailed));
                }
            });
            return NetworkConnectionError.NoError;
        }
        // The GUID is looked up in the master-server registry.
        public static NetworkConnectionError Connect(string GUID)
        {
            HostData host = string.IsNullOrWhiteSpace(GUID) ? null : MasterServer.Find(GUID.Trim());
            if (host != null) return Connect(host.ip[0], host.port);
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            if (string.IsNullOrWhiteSpace(GUID)) return NetworkConnectionError.EmptyConnectTarget;
            peerType = NetworkPeerType.Connecting;
            // A GUID that is not in the master-server registry fails with NATTargetNotConnected on
            // the next Poll. Unity attempts a NAT punchthrough connection to it instead.
            Post(generation, () => Failed(NetworkConnectionError.NATTargetNotConnected));
            return NetworkConnectionError.NoError;
        }
        public static NetworkConnectionError Connect(HostData hostData) { return Connect(hostData.ip[0], hostData.port); }

        public static void Disconnect() { Disconnect(200); }
        /// <summary>
        /// The timeout is ignored and every link closes at once. In Unity, connections are given up
        /// to that many milliseconds to disconnect before the interface shuts down.
        /// </summary>
        public static void Disconnect(int timeout)
        {
            if (peerType == NetworkPeerType.Disconnected) return;
            bool connected = peerType != NetworkPeerType.Connecting;
            Shutdown();
            if (connected) Runtime.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            if (isClient && target.index == 0) { Disconnect(); return; }
            Connection c = isServer ? Joined().FirstOrDefault(x => x.index == target.index) : null;
            if (c == null) return;
            c.Close(sendDisconnectionNotification);
            Drop(c);
        }

        static void Accepted(Socket s)
        {
            if (isServer) clients.Add(new Connection(s, Receiver()));
            else s.Dispose();
        }
        static void Opened(Socket s)
        {
            if (peerType != NetworkPeerType.Connecting || s != connecting) { s.Dispose(); return; }
            connecting = null;
            server = new Connection(s, Receiver()) { index = 0 };
            server.Send(Wire.Frame(Msg.Hello, w => w.Write(guid)));
        }
        static void Failed(NetworkConnectionError error)
        {
            if (peerType != NetworkPeerType.Connecting) return;
            Shutdown();
            Runtime.SendToAll("OnFailedToConnect", error);
        }
        // Server: a client said hello; it gets its number, or is turned away when the server is full.
        static void Join(Connection c, string clientGuid)
        {
            if (Joined().Count() >= maxConnections)
            {
                c.Send(Wire.Frame(Msg.Refused, w => w.Write((int)NetworkConnectionError.TooManyConnectedPlayers)));
                c.Close(false);
                clients.Remove(c);
                return;
            }
            c.index = nextPlayer++;
            guids[c.index] = clientGuid;
            c.Send(Wire.Frame(Msg.Welcome, w => { w.Write(c.index); w.Write(guid); }));
            c.Send(PingFrame());
            MasterServer.PlayersChanged();
            Runtime.SendToAll("OnPlayerConnected", new NetworkPlayer(c.index));
        }
        static void Welcomed(int index, string serverGuid)
        {
            self = new NetworkPlayer(index);
            guids[0] = serverGuid;
            guids[index] = guid;
            peerType = NetworkPeerType.Client;
            readySent = false;
            server.Send(PingFrame());
            Runtime.SendToAll("OnConnectedToServer");
        }
        // Server: the client's level has loaded; the calls buffered before it joined go first, then
        // what was sent to it since, in the order sent, then the observed transforms' last states.
        static void Ready(Connection c)
        {
            c.ready = true;
            foreach (Buffered b in buffer) if (b.sender != c.index && !c.held.Contains(b.frame)) c.Send(b.frame);
            foreach (byte[] frame in c.held) c.Send(frame);
            c.held.Clear();
            foreach (KeyValuePair<NetworkViewID, (NetworkView view, byte[] frame)> s in states.ToList())
                if (s.Value.view != null && s.Value.view.viewID == s.Key) c.Send(s.Value.frame);
                else states.Remove(s.Key);
        }
        static void Ended(Connection c, bool bye)
        {
            if (c.closed) return;
            if (c != server) { Drop(c); return; }
            if (peerType == NetworkPeerType.Connecting) { Failed(NetworkConnectionError.ConnectionFailed); return; }
            Shutdown();
            Runtime.SendToAll("OnDisconnectedFromServer", bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
        }
        static void Drop(Connection c)
        {
            c.Close(false);
            clients.Remove(c);
            if (c.index <= 0) return;
            MasterServer.PlayersChanged();
            Runtime.SendToAll("OnPlayerDisconnected", new NetworkPlayer(c.index));
        }

        // Closes every link (with a goodbye) and forgets the session; events still queued are dropped.
        static void Shutdown()
        {
            generation++;
            foreach (Connection c in clients) c.Close(true);
            server?.Close(true);
            connecting?.Dispose();
            listener?.Stop();
            clients.Clear();
            server = null; connecting = null; listener = null;
            peerType = NetworkPeerType.Disconnected;
            self = default(NetworkPlayer);
            nextPlayer = 1;
            readySent = false;
            buffer.Clear(); held.Clear(); guids.Clear(); states.Clear();
            while (inbox.TryDequeue(out var e)) e.orphan?.Dispose();
            MasterServer.UnregisterHost();
        }
        internal static void Reset()
        {
            Shutdown();
            MasterServer.Reset();
            nextViewId = 0; testFrames = 0; maxConnections = 0; listenPort = 0; useNat = false;
            isMessageQueueRunning = true;
            views.Clear();
            viewsChanged = true;
        }
        // At process exit the peers get their goodbye.
        static void Exit()
        {
            List<Connection> links = clients.ToList();
            if (server != null) links.Add(server);
            foreach (Connection c in links) c.Close(true);
            Stopwatch wait = Stopwatch.StartNew();
            foreach (Connection c in links) c.Flush(Math.Max(0, 300 - (int)wait.ElapsedMilliseconds));
        }

        // ---- messages from a peer ----
        static void Receive(Connection c, byte[] data)
        {
            if (c.closed) return;
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            Msg kind = (Msg)r.ReadByte();
            if (isServer && c.index < 0 && kind != Msg.Hello && kind != Msg.Batch) return;
            try
            {
                switch (kind)
                {
                    case Msg.Hello: if (isServer && c.index < 0) Join(c, r.ReadString()); break;
                    case Msg.Welcome: if (c == server && peerType == NetworkPeerType.Connecting) Welcomed(r.ReadInt32(), r.ReadString()); break;
                    case Msg.Refused: if (c == server) Failed((NetworkConnectionError)r.ReadInt32()); break;
                    case Msg.Ready: if (isServer && !c.ready) Ready(c); break;
                    case Msg.Rpc:
                        RpcCall call = RpcCall.Read(r);
                        if (isServer) { call.sender = c.index; Route(call, c); }
                        else Run(call);
                        break;
                    case Msg.Instantiate:
                        Spawn spawn = Spawn.Read(r);
                        if (isServer) { spawn.sender = c.index; RouteSpawn(spawn, c); }
                        else Create(spawn);
                        break;
                    case Msg.Destroy:
                        NetworkViewID id = Wire.ReadID(r);
                        OnView(id, v => Object.Destroy(v.gameObject), null);
                        if (isServer) Destroyed(id, c);
                        break;
                    case Msg.DestroyPlayer:
                        int owner = r.ReadInt32();
                        DestroyOwned(owner);
                        if (isServer) PlayerObjectsDestroyed(owner, c);
                        break;
                    case Msg.State:
                        State state = State.Read(r);
                        OnView(state.view, v => Observe(v, state, c), null);
                        break;
                    case Msg.RemoveRpcs: if (isServer) Unbuffer(r.ReadByte(), Wire.ReadID(r), r.ReadInt32(), r.ReadInt32()); break;
                    case Msg.Ping: long sent = r.ReadInt64(); c.Send(Wire.Frame(Msg.Pong, w => w.Write(sent))); break;
                    case Msg.Pong: c.lastPing = (int)Math.Round(TimeSpan.FromTicks(clock.Elapsed.Ticks - r.ReadInt64()).TotalMilliseconds); break;
                    case Msg.Bye: Ended(c, true); break;
                    // One frame's messages, each whole with its length, applied in order.
                    case Msg.Batch: while (r.BaseStream.Position < data.Length) Receive(c, r.ReadBytes(r.ReadInt32())); break;
                }
            }
            catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException || e is IOException)
            {
                Debug.LogError("Network: a malformed " + kind + " message was dropped");
            }
        }

        // ---- RPCs ----
        internal static void Send(NetworkView view, string name, int mode, int target, object[] args)
        {
            args = args ?? new object[0];
            bool toSelf = mode < 0 && target == self.index;
            byte[] frame = null;
            RpcCall call = new RpcCall { view = view.viewID, name = name, sender = self.index, mode = mode, target = target, group = view.group, args = args };
            if ((isServer || isClient) && !toSelf)
            {
                if (view.viewID == NetworkViewID.unassigned) Debug.LogError("RPC " + name + " was not sent: the view on '" + view.name + "' has no view ID");
                else
                {
                    try { frame = call.Frame(); }
                    catch (ArgumentException e) { Debug.LogError("RPC " + name + " was not sent: " + e.Message); return; }
                }
            }
            // Sent on before it runs here, so the RPCs that its run sends reach the others after it.
            if (frame != null && isServer) Route(call, null, frame);
            else if (frame != null) server.Send(frame);
            bool here = mode < 0 ? toSelf : mode == (int)RPCMode.All || mode == (int)RPCMode.AllBuffered || (mode == (int)RPCMode.Server && !isClient);
            if (here) Deliver(view, name, args, self);
        }
        // Server: passes a client's call on, keeps it if buffered, then runs it here if it is addressed to the server.
        static void Route(RpcCall call, Connection from, byte[] frame = null)
        {
            frame = frame ?? call.Frame();
            bool everyone = call.mode >= 0 && call.mode != (int)RPCMode.Server;
            foreach (Connection c in Joined().ToList())
                if (c.index != call.sender && (everyone || (call.mode < 0 && call.target == c.index))) Forward(c, frame);
            if (call.buffered) buffer.Add(new Buffered { frame = frame, sender = call.sender, group = call.group, views = new[] { call.view } });
            if (from != null && (call.mode >= 0 || call.target == 0)) Run(call);
        }
        // A call to a client that is still loading waits for it.
        static void Forward(Connection c, byte[] frame)
        {
            if (c.ready) c.Send(frame);
            else c.held.Add(frame);
        }
        static void Run(RpcCall call)
        {
            OnView(call.view, v => Deliver(v, call.name, call.args, new NetworkPlayer(call.sender)), "RPC " + call.name);
        }

        // Runs the named [RPC] method on each script of the view's object, with NetworkMessageInfo
        // appended when the method takes it; a method that returns IEnumerator runs as a coroutine.
        internal static void Deliver(NetworkView view, string name, object[] args, NetworkPlayer sender)
        {
            bool found = false;
            foreach (Component c in view.gameObject.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo m = RpcMethod(c.GetType(), name, args.Length);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] call = new object[ps.Length];
                bool fits = true;
                for (int i = 0; i < args.Length; i++) fits &= Fit(args[i], ps[i].ParameterType, out call[i]);
                if (!fits) { Debug.LogError("RPC " + name + " on '" + view.name + "': the arguments do not match " + c.GetType().Name + "." + name); continue; }
                // timestamp is the receiver's Time.time at the moment the method runs. In Unity it
                // is the time the message was sent.
                if (ps.Length > args.Length) call[args.Length] = new NetworkMessageInfo { sender = sender, timestamp = Time.time, networkView = view };
                if (Runtime.Invoke(c, m, call) is IEnumerator routine) Runtime.StartCoroutine(mb, routine);
            }
            if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.name + "'");
        }
        static MethodInfo RpcMethod(Type type, string name, int count)
        {
            if (rpcMethods.TryGetValue((type, name, count), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !Attribute.IsDefined(m, typeof(RPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == count || (ps.Length == count + 1 && ps[count].ParameterType == typeof(NetworkMessageInfo))) { found = m; break; }
                }
            return rpcMethods[(type, name, count)] = found;
        }
        static bool Fit(object value, Type type, out object result)
        {
            result = value;
            if (value == null) return !type.IsValueType;
            if (type.IsInstanceOfType(value)) return true;
            try
            {
                result = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException) { return false; }
        }

        // ---- views ----
        internal static IEnumerable<NetworkView> SceneViews()
        {
            return Runtime.SceneObjects().SelectMany(go => go.components.OfType<NetworkView>()).Where(v => !v.destroyed);
        }
        internal static NetworkView FindView(NetworkViewID id)
        {
            if (id == NetworkViewID.unassigned) return null;
            if (views.TryGetValue(id, out NetworkView v) && v != null && v.viewID == id) return v;
            if (!viewsChanged) return null;
            Reindex();
            return views.TryGetValue(id, out v) ? v : null;
        }
        static void Reindex()
        {
            views.Clear();
            viewsChanged = false;
            foreach (NetworkView x in SceneViews())
                if (x.viewID != NetworkViewID.unassigned) views.TryAdd(x.viewID, x);
        }

        // ---- observed transforms ----
        // Each of this peer's views whose observed transform changed since it was last sent sends it on.
        static void SendStates()
        {
            if (!isServer && !isClient) return;
            if (viewsChanged) Reindex();
            foreach (KeyValuePair<NetworkViewID, NetworkView> p in views)
            {
                NetworkView v = p.Value;
                // Only an observed Transform is synchronized, and Unreliable is handled like
                // ReliableDeltaCompressed, with state sent only when it changes. Unity also syncs
                // an observed Rigidbody or script, the latter through OnSerializeNetworkView, and
                // sends Unreliable state on every update.
                if (v == null || v.viewID != p.Key || !v.isMine || !(v.observed is Transform t) || !v.enabled || !v.gameObject.activeInHierarchy
                    || v.stateSynchronization == NetworkStateSynchronization.Off) continue;
                byte[] frame = new State { view = p.Key, position = t.localPosition, rotation = t.localRotation, scale = t.localScale }.Frame();
                if (states.TryGetValue(p.Key, out var last) && last.view == v && last.frame.AsSpan().SequenceEqual(frame)) continue;
                Pass(v, frame, null);
            }
        }
        // A peer's state is set on the view's observed transform here; the server passes it on.
        static void Observe(NetworkView v, State state, Connection from)
        {
            if (v.isMine || !(v.observed is Transform t)) return;
            t.localPosition = state.position;
            t.localRotation = state.rotation;
            t.localScale = state.scale;
            if (isServer) Pass(v, state.Frame(), from);
        }
        // Keeps the view's last state and sends it: a client's to the server, the server's to each loaded client but `from`.
        static void Pass(NetworkView v, byte[] frame, Connection from)
        {
            states[v.viewID] = (v, frame);
            if (isClient) server.Send(frame);
            else foreach (Connection c in Joined()) if (c != from && c.ready) c.Send(frame);
        }
        // Runs `run` on the view now, or once it exists (keeping the order of messages for that view).
        static void OnView(NetworkViewID id, Action<NetworkView> run, string what)
        {
            NetworkView v = held.Exists(h => h.view == id) ? null : FindView(id);
            if (v != null) run(v);
            else held.Add(new Held { view = id, run = run, since = clock.Elapsed.TotalSeconds, what = what });
        }
        static void RetryHeld()
        {
            if (held.Count == 0) return;
            int gen = generation;
            HashSet<NetworkViewID> waiting = new HashSet<NetworkViewID>();
            foreach (Held h in held.ToList())
            {
                if (gen != generation) return;
                if (waiting.Contains(h.view)) continue;
                NetworkView v = FindView(h.view);
                if (v != null) { held.Remove(h); h.run(v); }
                else if (clock.Elapsed.TotalSeconds - h.since > HoldSeconds)
                {
                    held.Remove(h);
                    if (h.what != null) Debug.LogWarning("Could not find target object with " + h.view + " for " + h.what);
                }
                else waiting.Add(h.view);
            }
        }

        public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = ++nextViewId, player = self.index }; }

        // ---- Network.Instantiate and Destroy ----
        static GameObject RootOf(Object o) { return o as GameObject ?? (o as Component)?.gameObject; }
        // Copies the prefab and gives its views (in GetComponentsInChildren order) the given IDs, or new ones.
        static Object Make(Object prefab, Vector3 position, Quaternion rotation, int group, NetworkViewID[] given, NetworkPlayer sender, out NetworkViewID[] ids)
        {
            Object copy = null;
            List<NetworkViewID> used = new List<NetworkViewID>();
            Runtime.Build(() =>
            {
                copy = Object.Instantiate(prefab, position, rotation);
                NetworkView[] vs = RootOf(copy)?.GetComponentsInChildren<NetworkView>(true) ?? new NetworkView[0];
                for (int i = 0; i < vs.Length; i++)
                {
                    vs[i].viewID = given == null ? AllocateViewID() : i < given.Length ? given[i] : NetworkViewID.unassigned;
                    vs[i].group = group;
                    used.Add(vs[i].viewID);
                }
            });
            ids = used.ToArray();
            GameObject root = RootOf(copy);
            if (root != null)
                Runtime.SendMessage(root, "OnNetworkInstantiate", new NetworkMessageInfo { sender = sender, timestamp = Time.time, networkView = root.GetComponent<NetworkView>() }, false);
            return copy;
        }
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object copy = Make(prefab, position, rotation, group, null, self, out NetworkViewID[] ids);
            if (!isServer && !isClient) return copy;
            Spawn spawn = new Spawn { sender = self.index, prefab = (RootOf(prefab) ?? prefab).name, position = position, rotation = rotation, group = group, ids = ids };
            if (isServer) RouteSpawn(spawn, null);
            else server.Send(spawn.Frame());
            return copy;
        }
        static void Create(Spawn spawn)
        {
            if (!Runtime.prefabs.TryGetValue(spawn.prefab, out GameObject prefab)) { Debug.LogError("Network.Instantiate: there is no prefab named '" + spawn.prefab + "'"); return; }
            Make(prefab, spawn.position, spawn.rotation, spawn.group, spawn.ids, new NetworkPlayer(spawn.sender), out _);
        }
        static void RouteSpawn(Spawn spawn, Connection from)
        {
            if (from != null) Create(spawn);
            byte[] frame = spawn.Frame();
            foreach (Connection c in Joined().ToList()) if (c.index != spawn.sender) Forward(c, frame);
            buffer.Add(new Buffered { frame = frame, sender = spawn.sender, group = spawn.group, views = spawn.ids });
        }

        public static void Destroy(NetworkViewID viewID)
        {
            NetworkView v = FindView(viewID);
            if (v != null) Object.Destroy(v.gameObject);
            else Debug.LogWarning("Couldn't destroy object because the associated network view " + viewID + " was not found");
            Destroyed(viewID, null);
        }
        public static void Destroy(GameObject gameObject)
        {
            if (gameObject == null) return;
            NetworkView v = gameObject.GetComponent<NetworkView>() ?? gameObject.GetComponentsInChildren<NetworkView>(true).FirstOrDefault();
            Object.Destroy(gameObject);
            if (v != null && v.viewID != NetworkViewID.unassigned) Destroyed(v.viewID, null);
        }
        // Tells the others; the server also drops the object's buffered Instantiate and RPCs.
        static void Destroyed(NetworkViewID id, Connection from)
        {
            byte[] frame = Wire.Frame(Msg.Destroy, w => Wire.Write(w, id));
            if (isClient && from == null) { server.Send(frame); return; }
            if (!isServer) return;
            HashSet<NetworkViewID> ids = new HashSet<NetworkViewID> { id };
            NetworkView v = FindView(id);
            if (v != null) foreach (NetworkView x in v.gameObject.GetComponentsInChildren<NetworkView>(true)) ids.Add(x.viewID);
            foreach (Buffered b in buffer.Where(b => b.views.Contains(id)).ToList()) ids.UnionWith(b.views);
            buffer.RemoveAll(b => b.views.Any(ids.Contains));
            foreach (Connection c in Joined().ToList()) if (c != from) Forward(c, frame);
        }
        public static void DestroyPlayerObjects(NetworkPlayer playerID)
        {
            DestroyOwned(playerID.index);
            if (isClient) server.Send(Wire.Frame(Msg.DestroyPlayer, w => w.Write(playerID.index)));
            else if (isServer) PlayerObjectsDestroyed(playerID.index, null);
        }
        static bool OwnedBy(NetworkViewID id, int owner) { return !id.scene && id.id != 0 && id.player == owner; }
        static void DestroyOwned(int owner)
        {
            foreach (NetworkView v in SceneViews().Where(v => OwnedBy(v.viewID, owner)).ToList()) Object.Destroy(v.gameObject);
        }
        static void PlayerObjectsDestroyed(int owner, Connection from)
        {
            buffer.RemoveAll(b => b.views.Any(id => OwnedBy(id, owner)));
            byte[] frame = Wire.Frame(Msg.DestroyPlayer, w => w.Write(owner));
            foreach (Connection c in Joined().ToList()) if (c != from) Forward(c, frame);
        }

        // Buffered calls are kept on the server; a client's request goes there.
        public static void RemoveRPCs(NetworkViewID viewID) { Unbuffer(0, viewID, 0, 0); }
        public static void RemoveRPCs(NetworkPlayer playerID) { Unbuffer(1, NetworkViewID.unassigned, playerID.index, 0); }
        public static void RemoveRPCs(NetworkPlayer playerID, int group) { Unbuffer(2, NetworkViewID.unassigned, playerID.index, group); }
        static void Unbuffer(byte kind, NetworkViewID view, int sender, int group)
        {
            if (isClient) server.Send(Wire.Frame(Msg.RemoveRpcs, w => { w.Write(kind); Wire.Write(w, view); w.Write(sender); w.Write(group); }));
            else buffer.RemoveAll(b => kind == 0 ? b.views.Contains(view) : b.sender == sender && (kind == 1 || b.group == group));
        }

        public static int GetLastPing(NetworkPlayer player)
        {
            if (player == self && peerType != NetworkPeerType.Disconnected) return 0;
            Connection c = isServer ? Joined().FirstOrDefault(x => x.index == player.index) : isClient && player.index == 0 ? server : null;
            return c == null ? -1 : c.lastPing;
        }

        // This machine's own addresses decide the answer; the test takes some frames, as the engine's does.
        public static bool HavePublicAddress()
        {
            return LocalAddresses().Any(a => !IsPrivate(a));
        }
        public static ConnectionTesterStatus TestConnection() { return TestConnection(false); }
        public static ConnectionTesterStatus TestConnection(bool forceTest)
        {
            if (forceTest) testFrames = 0;
            // Answers are fixed after ten calls, where Unity runs a real test against its
            // connection tester server. For example, the tenth call on a machine with only private
            // addresses gives NATpunchthroughFullCone. With a public address, the answer depends
            // only on whether this peer is the server.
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
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254) || b[0] == 100
                || (b[0] == 192 && b[1] == 0 && b[2] == 2) || (b[0] == 198 && b[1] == 51 && b[2] == 100) || (b[0] == 203 && b[1] == 0 && b[2] == 113);
        }
    }
}
