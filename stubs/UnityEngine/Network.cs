/*
 * Stand-in for Unity's legacy networking: a server and its clients over TCP on 127.0.0.1, one line
 * a message. Everything that arrives is handled on the main thread in the frame (PlayerLoop), as
 * Unity does. An RPC goes to the NetworkView with the same viewID on the receiving side and calls
 * the [RPC] methods of that name on the view's GameObject, with a NetworkMessageInfo appended when
 * the method takes one. A client's RPC to Others reaches the server and, relayed, the other
 * clients, with the original sender. The connection messages (OnServerInitialized,
 * OnPlayerConnected, OnPlayerDisconnected, OnConnectedToServer, OnFailedToConnect) go to every
 * script of the scene.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class RPC : System.Attribute { }

    /// <summary>
    /// Unity's RPCMode also has All, OthersBuffered and AllBuffered; this stub offers only Server
    /// and Others.
    /// </summary>
    public enum RPCMode {
        Server,
        Others
    }

    public enum NetworkConnectionError {
        NoError = 0,
        CreateSocketOrThreadFailure = -1,
        ConnectionFailed = 15,
        TooManyConnectedPlayers = 18
    }

    /// <summary>The server is player 0; clients are numbered from 1 as they connect.</summary>
    public struct NetworkPlayer {
        internal int index;

        internal NetworkPlayer(int index) {
            this.index = index;
        }

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object other) { return other is NetworkPlayer && ((NetworkPlayer)other).index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(CultureInfo.InvariantCulture); }
    }

    public struct NetworkViewID {
        internal int id;

        /// <summary>Stand-in only: the scene's fixed view numbers, the same in every process.</summary>
        public NetworkViewID(int id) {
            this.id = id;
        }
    }

    /// <summary>
    /// Unity's NetworkMessageInfo also carries timestamp and networkView; here only sender is set.
    /// </summary>
    public struct NetworkMessageInfo {
        public NetworkPlayer sender { get; internal set; }
    }

    public class NetworkView : Behaviour {
        public NetworkViewID viewID;

        public void RPC(string name, RPCMode mode, params object[] args) {
            Network.Send(viewID.id, name, mode == RPCMode.Server ? "server" : "others", args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args) {
            Network.Send(viewID.id, name, "to:" + target.index, args);
        }
    }

    /// <summary>
    /// Unity's HostData also has fields such as gameName, gameType, comment, connectedPlayers,
    /// playerLimit, useNat and guid; here only ip and port are filled.
    /// </summary>
    public class HostData {
        public string[] ip;
        public int port;
    }

    public static class Network {
        class Peer {
            public int index;
            public TcpClient tcp;
            public StreamWriter writer;
        }

        static readonly ConcurrentQueue<System.Action> events = new ConcurrentQueue<System.Action>();
        static readonly SortedDictionary<int, Peer> clients = new SortedDictionary<int, Peer>();
        static TcpListener listener;
        static Peer server;
        static bool connected;
        static int generation;
        static int maxConnections;
        static int nextPlayer = 1;
        static int nextViewID = 1000;
        internal static int port;

        public static bool isServer { get { return listener != null; } }

        public static NetworkPlayer[] connections {
            get {
                var list = new List<NetworkPlayer>();
                if (isServer)
                    foreach (int index in clients.Keys)
                        list.Add(new NetworkPlayer(index));
                else if (connected)
                    list.Add(new NetworkPlayer(0));
                return list.ToArray();
            }
        }

        /// <summary>
        /// useNat is ignored here, whereas Unity sets up NAT punchthrough when it is true.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
            try {
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            } catch (SocketException e) {
                listener = null;
                Debug.LogError("Failed to initialize network interface: " + e.Message);
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            maxConnections = connections;
            port = listenPort;
            TcpListener l = listener;
            int gen = generation;
            Background(() => {
                while (true) {
                    TcpClient tcp = l.AcceptTcpClient();
                    Queue(gen, () => Accept(tcp));
                }
            });
            Queue(gen, () => PlayerLoop.Broadcast("OnServerInitialized", null));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(HostData hostData) {
            var tcp = new TcpClient();
            int gen = generation;
            Background(() => {
                try {
                    tcp.Connect(hostData.ip[0], hostData.port);
                } catch (SocketException) {
                    Queue(gen, () => PlayerLoop.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
                    return;
                }
                Queue(gen, () => {
                    server = Open(tcp, 0);
                    Listen(server);
                });
            });
            return NetworkConnectionError.NoError;
        }

        /// <summary>
        /// Unity's Disconnect also takes a timeout and sends OnDisconnectedFromServer to the
        /// scripts once done; this stub closes everything at once and broadcasts no message.
        /// </summary>
        public static void Disconnect() {
            Shutdown();
        }

        public static NetworkViewID AllocateViewID() {
            return new NetworkViewID(nextViewID++);
        }

        /// <summary>Closes every connection and forgets what was still to be handled.</summary>
        internal static void Shutdown() {
            MasterServer.UnregisterHost();
            generation++;
            if (listener != null)
                listener.Stop();
            listener = null;
            foreach (Peer p in clients.Values)
                p.tcp.Close();
            clients.Clear();
            if (server != null)
                server.tcp.Close();
            server = null;
            connected = false;
            nextPlayer = 1;
        }

        /// <summary>Handles, on the main thread, what has arrived since the last frame.</summary>
        internal static void Update() {
            System.Action action;
            while (events.TryDequeue(out action))
                action();
        }

        internal static void Queue(int gen, System.Action action) {
            events.Enqueue(() => {
                if (gen == generation)
                    action();
            });
        }

        static void Background(System.Action work) {
            var thread = new Thread(() => {
                try {
                    work();
                } catch (System.Exception) {
                    // the socket was closed
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        static Peer Open(TcpClient tcp, int index) {
            tcp.NoDelay = true;
            var writer = new StreamWriter(tcp.GetStream());
            writer.AutoFlush = true;
            return new Peer { index = index, tcp = tcp, writer = writer };
        }

        static void Accept(TcpClient tcp) {
            Peer peer = Open(tcp, nextPlayer);
            if (clients.Count >= maxConnections) {
                Write(peer, "full");
                tcp.Close();
                return;
            }
            nextPlayer++;
            clients[peer.index] = peer;
            Write(peer, "welcome");
            Listen(peer);
            PlayerLoop.Broadcast("OnPlayerConnected", new NetworkPlayer(peer.index));
        }

        static void Listen(Peer peer) {
            int gen = generation;
            var reader = new StreamReader(peer.tcp.GetStream());
            Background(() => {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    string received = line;
                    Queue(gen, () => Receive(peer, received));
                }
                Queue(gen, () => Lost(peer));
            });
        }

        static void Lost(Peer peer) {
            if (isServer && clients.Remove(peer.index))
                PlayerLoop.Broadcast("OnPlayerDisconnected", new NetworkPlayer(peer.index));
            else if (peer == server) {
                // A client that loses its server gets no OnDisconnectedFromServer here, unlike in
                // Unity.
                server = null;
                connected = false;
            }
        }

        static void Write(Peer peer, string line) {
            try {
                peer.writer.WriteLine(line);
            } catch (System.Exception) {
                // the peer is gone; its reader reports it
            }
        }

        // An RPC line: "rpc", view id, method, sender, route ("server", "others" or "to:N"), then
        // the arguments as i:, f:, b: or s: values.
        static string Line(int view, string name, int sender, string route, string[] values) {
            var fields = new List<string> { "rpc", view.ToString(CultureInfo.InvariantCulture), name, sender.ToString(CultureInfo.InvariantCulture), route };
            fields.AddRange(values);
            return string.Join("\t", fields);
        }

        internal static void Send(int view, string name, string route, object[] args) {
            string[] values = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = Encode(args[i]);
            if (isServer)
                Route(view, name, 0, route, values);
            else if (connected)
                Write(server, Line(view, name, -1, route, values));
            else
                Debug.LogError("Can't send RPC function since no connection was started");
        }

        static void Route(int view, string name, int sender, string route, string[] values) {
            string line = Line(view, name, sender, route, values);
            if (route == "server") {
                Execute(view, name, sender, values);
            } else if (route == "others") {
                if (sender != 0)
                    Execute(view, name, sender, values);
                foreach (Peer p in clients.Values)
                    if (p.index != sender)
                        Write(p, line);
            } else {
                int target = int.Parse(route.Substring(3), CultureInfo.InvariantCulture);
                Peer p;
                if (target == 0)
                    Execute(view, name, sender, values);
                else if (clients.TryGetValue(target, out p))
                    Write(p, line);
                else
                    Debug.LogError("Can't send RPC function to player " + target + ": not connected");
            }
        }

        static void Receive(Peer peer, string line) {
            string[] parts = line.Split('\t');
            if (parts[0] == "welcome" && peer == server) {
                connected = true;
                PlayerLoop.Broadcast("OnConnectedToServer", null);
            } else if (parts[0] == "full" && peer == server) {
                Lost(peer);
                PlayerLoop.Broadcast("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers);
            } else if (parts[0] == "rpc") {
                int view = int.Parse(parts[1], CultureInfo.InvariantCulture);
                string[] values = new string[parts.Length - 5];
                System.Array.Copy(parts, 5, values, 0, values.Length);
                if (isServer) {
                    Route(view, parts[2], peer.index, parts[4], values);
                } else {
                    Execute(view, parts[2], int.Parse(parts[3], CultureInfo.InvariantCulture), values);
                }
            }
        }

        static void Execute(int view, string name, int sender, string[] values) {
            NetworkView target = null;
            foreach (GameObject go in PlayerLoop.Live(false)) {
                NetworkView v = go.GetComponent<NetworkView>();
                if (v != null && v.viewID.id == view) {
                    target = v;
                    break;
                }
            }
            if (target == null) {
                Debug.LogError("View ID " + view + " not found during lookup. Strange behaviour may occur");
                return;
            }
            bool found = false;
            foreach (Component c in target.gameObject.components.ToArray()) {
                if (!(c is MonoBehaviour))
                    continue;
                MethodInfo m = PlayerLoop.Method(c.GetType(), name);
                if (m == null || !m.IsDefined(typeof(RPC)))
                    continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) {
                    if (ps[i].ParameterType == typeof(NetworkMessageInfo))
                        args[i] = new NetworkMessageInfo { sender = new NetworkPlayer(sender) };
                    else
                        args[i] = Decode(values[i]);
                }
                PlayerLoop.Call(c, m, args);
            }
            if (!found)
                Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + target.name + "'");
        }

        static string Encode(object value) {
            if (value is int)
                return "i:" + ((int)value).ToString(CultureInfo.InvariantCulture);
            if (value is float)
                return "f:" + ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is bool)
                return "b:" + ((bool)value ? "1" : "0");
            return "s:" + System.Uri.EscapeDataString((string)value);
        }

        static object Decode(string value) {
            string v = value.Substring(2);
            switch (value[0]) {
                case 'i': return int.Parse(v, CultureInfo.InvariantCulture);
                case 'f': return float.Parse(v, CultureInfo.InvariantCulture);
                case 'b': return v == "1";
                default: return System.Uri.UnescapeDataString(v);
            }
        }
    }

    /// <summary>
    /// Unity's MasterServerEvent also has HostListReceived and more registration-failure values;
    /// this stub has only these two.
    /// </summary>
    public enum MasterServerEvent {
        RegistrationFailedNoServer,
        RegistrationSucceeded
    }

    /// <summary>
    /// Unity's hosted master server, played by a folder that the processes of this machine share:
    /// UNITY_MASTER_SERVER_DIR, or unity-master-server under the temp folder. A registered server
    /// is a file there until it unregisters or shuts its network down; the address it hands out
    /// is this machine's.
    /// </summary>
    public static class MasterServer {
        static HostData[] hostList = new HostData[0];
        static string registered;

        static string folder {
            get {
                string dir = System.Environment.GetEnvironmentVariable("UNITY_MASTER_SERVER_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "unity-master-server") : dir;
            }
        }

        /// <summary>
        /// Unity's RegisterHost also takes an optional comment and gets its answer asynchronously
        /// from the master server; here the file is written and the result decided during the call.
        /// </summary>
        public static void RegisterHost(string gameTypeName, string gameName) {
            MasterServerEvent result = MasterServerEvent.RegistrationFailedNoServer;
            if (Network.isServer) {
                Directory.CreateDirectory(folder);
                registered = Path.Combine(folder, System.Uri.EscapeDataString(gameTypeName) + "-" + Network.port + ".host");
                File.WriteAllLines(registered, new[] { gameTypeName, gameName, "127.0.0.1", Network.port.ToString(CultureInfo.InvariantCulture) });
                result = MasterServerEvent.RegistrationSucceeded;
            }
            PlayerLoop.Broadcast("OnMasterServerEvent", result);
        }

        public static void UnregisterHost() {
            if (registered != null)
                File.Delete(registered);
            registered = null;
        }

        /// <summary>
        /// Unity fetches the list asynchronously and raises OnMasterServerEvent with
        /// HostListReceived; here the folder is read during the call and no event is sent.
        /// </summary>
        public static void RequestHostList(string gameTypeName) {
            var list = new List<HostData>();
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.host")) {
                    string[] lines;
                    try {
                        lines = File.ReadAllLines(file);
                    } catch (IOException) {
                        continue;
                    }
                    if (lines.Length == 4 && lines[0] == gameTypeName)
                        list.Add(new HostData { ip = new[] { lines[2] }, port = int.Parse(lines[3], CultureInfo.InvariantCulture) });
                }
            hostList = list.ToArray();
        }

        public static HostData[] PollHostList() {
            return hostList;
        }
    }
}
