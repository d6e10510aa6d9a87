// Stand-in for Unity's legacy networking (Network, NetworkView, [RPC], NetworkPlayer,
// NetworkMessageInfo and their messages), over TCP on 127.0.0.1 only. Background threads only
// read sockets into a queue; everything received is delivered on the main thread at the start of
// a frame (Host.BeforeFrame). Wire format: each frame is an int32 length then a payload whose first
// byte is its kind: Welcome (int32 player index, server to client), Rpc (sender NetworkPlayer,
// mode, view name, method name, tagged arguments) or Bye (a goodbye before closing).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute { }

    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }

    public enum NetworkConnectionError
    {
        NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1,
        CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5,
        NATTargetNotConnected = 69, NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
    }

    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

    public struct NetworkPlayer
    {
        internal int index;
        internal string ip;
        internal int port_number;
        internal NetworkPlayer(int index, string ip, int port) { this.index = index; this.ip = ip; port_number = port; }
        public string ipAddress { get { return ip; } }
        public int port { get { return port_number; } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
    }

    /// <summary>
    /// The struct is empty, so every NetworkView here has the same default viewID. Unity's
    /// NetworkViewID holds a distinct identity for each networked view.
    /// </summary>
    public struct NetworkViewID { }

    public struct NetworkMessageInfo
    {
        public NetworkPlayer sender { get; internal set; }
        public NetworkView networkView { get; internal set; }
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; internal set; }
        public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(this, name, mode, args ?? new object[] { null }); }
    }

    public static class Network
    {
        const string Loopback = "127.0.0.1";
        const byte KindWelcome = 1, KindRpc = 2, KindBye = 3;
        const byte ArgNull = 0, ArgString = 1, ArgInt = 2, ArgBool = 3, ArgFloat = 4, ArgPlayer = 5;
        static readonly NetworkPlayer Unassigned = new NetworkPlayer(-1, string.Empty, 0);   // not connected

        public static bool isServer { get; internal set; }
        public static bool isClient { get; internal set; }
        public static NetworkPlayer player { get; internal set; } = Unassigned;
        /// <summary>
        /// This always returns false here. Unity checks whether the machine has a public IP
        /// address.
        /// </summary>
        public static bool HavePublicAddress() { return false; }

        /// <summary>Work for the main thread, filled by the socket threads (and by InitializeServer).</summary>
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        static ServerState server;   // set while this process is a server
        static Link client;          // set while connecting or connected to a server

        /// <summary>One TCP connection: on the server one per client, on a client the one to the server.</summary>
        class Link
        {
            public TcpClient tcp;
            public NetworkStream stream;
            public readonly object write_lock = new object();
            public NetworkPlayer player;   // the remote peer (server side) or unused (client side)
            public volatile bool closing;  // we said goodbye (or were told it); the reader just drains

            public bool Send(byte[] frame)
            {
                try
                {
                    lock (write_lock) stream.Write(frame, 0, frame.Length);
                    return true;
                }
                catch (Exception) { Close(); return false; }   // the reader reports the loss
            }

            /// <summary>Says goodbye, stops sending and closes once the other side has closed (or after the timeout).</summary>
            public void Leave(int timeout_ms)
            {
                closing = true;
                Send(Frame(KindBye, w => { }));
                try { tcp.Client.Shutdown(SocketShutdown.Send); } catch (Exception) { }
                System.Threading.Tasks.Task.Delay(Math.Max(timeout_ms, 100)).ContinueWith(_ => Close());
            }

            public void Close() { try { tcp.Close(); } catch (Exception) { } }
        }

        class ServerState
        {
            public TcpListener listener;
            public readonly List<Link> peers = new List<Link>();   // locked; the accept thread adds
            public int next_index;
        }

        // ---- API ----
        /// <summary>Listens on 127.0.0.1 only; the connection limit and NAT are not used.</summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (server != null || isServer) return NetworkConnectionError.CreateSocketOrThreadFailure;   // our own port is taken
            if (client != null) return NetworkConnectionError.AlreadyConnectedToServer;
            TcpListener listener = new TcpListener(IPAddress.Loopback, listenPort);
            try { listener.Start(); }
            catch (Exception e)
            {
                Debug.LogError("Failed to initialize network interface. Is the listen port already in use? (" + e.Message + ")");
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            ServerState state = new ServerState { listener = listener };
            server = state;
            isServer = true;
            player = new NetworkPlayer(0, Loopback, listenPort);
            EnsurePump();
            inbox.Enqueue(() => { if (server == state) Host.SendToAll("OnServerInitialized"); });
            Thread accept = new Thread(() => AcceptLoop(state)) { IsBackground = true, Name = "Network accept" };
            accept.Start();
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
            // Only this machine is reachable here: the target must be an IPv4 loopback address (127.x.x.x).
            if (!ParseIPv4(IP, out IPAddress address) || !IPAddress.IsLoopback(address)) return NetworkConnectionError.IncorrectParameters;
            if (server != null || isServer || client != null) return NetworkConnectionError.AlreadyConnectedToServer;
            Link link = new Link { tcp = new TcpClient(AddressFamily.InterNetwork) };
            client = link;
            EnsurePump();
            Thread t = new Thread(() => ClientLoop(link, address, remotePort)) { IsBackground = true, Name = "Network client" };
            t.Start();
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect(int timeout)
        {
            if (server != null)
            {
                ServerState state = server;
                server = null;
                try { state.listener.Stop(); } catch (Exception) { }
                List<Link> peers;
                lock (state.peers) { peers = state.peers.ToList(); state.peers.Clear(); }
                foreach (Link peer in peers) peer.Leave(timeout);
                // isServer still reads true during the server's own message, then false.
                Host.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
                isServer = false;
                player = Unassigned;
            }
            else if (client != null)
            {
                Link link = client;
                bool was_connected = isClient;
                client = null;
                isClient = false;
                player = Unassigned;
                if (was_connected)
                {
                    link.Leave(timeout);
                    Host.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
                }
                else link.Close();   // still connecting: just give up
            }
        }

        /// <summary>No buffered RPCs are kept, so there is nothing to remove.</summary>
        public static void RemoveRPCs(NetworkPlayer player) { }

        /// <summary>Closes every socket and forgets all state without sending messages (Host.Reset).</summary>
        internal static void Reset()
        {
            if (server != null)
            {
                try { server.listener.Stop(); } catch (Exception) { }
                lock (server.peers) { foreach (Link peer in server.peers) peer.Close(); }
            }
            client?.Close();
            server = null; client = null;
            isServer = false; isClient = false; player = Unassigned;
            while (inbox.TryDequeue(out _)) { }
            Host.BeforeFrame -= Pump;
        }

        // ---- main thread ----
        static void EnsurePump() { Host.BeforeFrame -= Pump; Host.BeforeFrame += Pump; }

        static void Pump()
        {
            for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out Action work); n--)
            {
                try { work(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void SendRPC(NetworkView view, string name, RPCMode mode, object[] args)
        {
            mode = Plain(mode);
            byte[] frame;
            try { frame = RpcFrame(player, mode, view.gameObject.name, name, args); }
            catch (ArgumentException e) { Debug.LogError("RPC '" + name + "': " + e.Message); return; }

            if (server != null)
            {
                if (mode != RPCMode.Server) SendToPeers(frame, null);
                if (mode != RPCMode.Others) Invoke(view, name, args, player);
            }
            else if (isClient)
            {
                client.Send(frame);
                if (mode == RPCMode.All) Invoke(view, name, args, player);
            }
            else if (mode == RPCMode.All) Invoke(view, name, args, player);
            else Debug.LogError("Can't send RPC function '" + name + "' since no connection was started.");
        }

        static void SendToPeers(byte[] frame, Link except)
        {
            List<Link> peers;
            lock (server.peers) peers = server.peers.Where(p => p != except).ToList();
            foreach (Link peer in peers) peer.Send(frame);
        }

        /// <summary>A received RPC (main thread). On the server 'from' is the client's link.</summary>
        static void Received(byte[] payload, Link from)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(payload, 1, payload.Length - 1));
            NetworkPlayer sender = ReadPlayer(r);
            RPCMode mode = (RPCMode)r.ReadByte();
            string view_name = r.ReadString();
            string name = r.ReadString();
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);

            if (from != null)
            {
                sender = from.player;   // the connection says who sent it
                if (mode != RPCMode.Server) SendToPeers(RpcFrame(sender, mode, view_name, name, args), from);
            }
            // Views are matched here by the name of their game object, taking the first
            // NetworkView found on an object with that name. Unity's legacy networking routes an
            // RPC to the NetworkView that has the same NetworkViewID, so two networked objects
            // with the same name are told apart there but not here.
            NetworkView view = Object.FindObjectsOfType<NetworkView>().FirstOrDefault(v => v.gameObject.name == view_name);
            if (!view)
            {
                Debug.LogError("RPC '" + name + "' for a NetworkView on '" + view_name + "' that does not exist here.");
                return;
            }
            Invoke(view, name, args, sender);
        }

        /// <summary>Calls the [RPC] method of that name on every behaviour of the view's object.</summary>
        static void Invoke(NetworkView view, string name, object[] args, NetworkPlayer sender)
        {
            bool found = false;
            foreach (Component c in view.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindRpc(c.GetType(), name, args.Length);
                if (m == null) continue;
                found = true;
                object[] call = args;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == args.Length + 1)
                {
                    NetworkMessageInfo info = new NetworkMessageInfo { sender = sender, networkView = view };
                    call = args.Concat(new object[] { info }).ToArray();
                }
                try { m.Invoke(c, call); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                catch (ArgumentException e) { Debug.LogError("RPC '" + name + "' on " + c.GetType().Name + ": wrong arguments (" + e.Message + ")"); }
            }
            if (!found)
                Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + view.gameObject.name + "'");
        }

        static MethodInfo FindRpc(Type type, string name, int argc)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !m.IsDefined(typeof(RPC), false)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == argc || (ps.Length == argc + 1 && ps[argc].ParameterType == typeof(NetworkMessageInfo))) return m;
                }
            return null;
        }

        static RPCMode Plain(RPCMode mode)
        {
            if (mode == RPCMode.AllBuffered) return RPCMode.All;
            if (mode == RPCMode.OthersBuffered) return RPCMode.Others;
            return mode;
        }

        static bool ParseIPv4(string text, out IPAddress address)
        {
            address = null;
            string[] parts = text.Split('.');
            if (parts.Length != 4 || parts.Any(p => p.Length == 0 || p.Length > 3 || !p.All(char.IsAsciiDigit) || int.Parse(p) > 255)) return false;
            address = new IPAddress(parts.Select(byte.Parse).ToArray());
            return true;
        }

        // ---- socket threads (they only read and queue work for the main thread) ----
        static void AcceptLoop(ServerState state)
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = state.listener.AcceptTcpClient(); }
                catch (Exception) { return; }   // listener stopped
                tcp.NoDelay = true;
                int index = Interlocked.Increment(ref state.next_index);
                Link peer = new Link
                {
                    tcp = tcp, stream = tcp.GetStream(),
                    player = new NetworkPlayer(index, Loopback, ((IPEndPoint)tcp.Client.RemoteEndPoint).Port)
                };
                peer.stream.WriteTimeout = 5000;
                if (!peer.Send(Frame(KindWelcome, w => w.Write(index)))) continue;
                lock (state.peers)
                {
                    if (server != state) { peer.Close(); return; }
                    state.peers.Add(peer);
                }
                inbox.Enqueue(() => { if (server == state) Host.SendToAll("OnPlayerConnected", peer.player); });
                Thread reader = new Thread(() => ServerRead(state, peer)) { IsBackground = true, Name = "Network peer " + index };
                reader.Start();
            }
        }

        static void ServerRead(ServerState state, Link peer)
        {
            bool said_bye = false;
            byte[] payload;
            while ((payload = ReadFrame(peer.stream)) != null)
            {
                if (peer.closing) continue;   // we said goodbye: drain until the other side closes
                if (payload[0] == KindBye) { said_bye = true; break; }
                byte[] rpc = payload;   // the loop variable changes before the main thread runs this
                if (rpc[0] == KindRpc) inbox.Enqueue(() => { if (server == state && PeerListed(state, peer)) Received(rpc, peer); });
            }
            peer.Close();
            if (peer.closing) return;   // we closed it ourselves
            inbox.Enqueue(() =>
            {
                if (server != state || !PeerListed(state, peer)) return;
                lock (state.peers) state.peers.Remove(peer);
                if (!said_bye) Debug.Log("Connection to player " + peer.player + " lost.");
                Host.SendToAll("OnPlayerDisconnected", peer.player);
            });
        }

        static bool PeerListed(ServerState state, Link peer) { lock (state.peers) return state.peers.Contains(peer); }

        static void ClientLoop(Link link, IPAddress address, int port)
        {
            byte[] welcome = null;
            try
            {
                link.tcp.Connect(address, port);
                link.tcp.NoDelay = true;
                link.stream = link.tcp.GetStream();
                link.stream.WriteTimeout = 5000;
                welcome = ReadFrame(link.stream);
            }
            catch (Exception) { }
            if (welcome == null || welcome[0] != KindWelcome || welcome.Length < 5)
            {
                link.Close();
                inbox.Enqueue(() =>
                {
                    if (client != link) return;
                    client = null;
                    Host.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
                });
                return;
            }
            int index = BitConverter.ToInt32(welcome, 1);
            int local_port = ((IPEndPoint)link.tcp.Client.LocalEndPoint).Port;
            inbox.Enqueue(() =>
            {
                if (client != link) return;
                isClient = true;
                player = new NetworkPlayer(index, Loopback, local_port);
                Host.SendToAll("OnConnectedToServer");
            });

            bool said_bye = false;
            byte[] payload;
            while ((payload = ReadFrame(link.stream)) != null)
            {
                if (link.closing) continue;   // we said goodbye: drain until the server closes
                if (payload[0] == KindBye) { said_bye = true; break; }
                byte[] rpc = payload;   // the loop variable changes before the main thread runs this
                if (rpc[0] == KindRpc) inbox.Enqueue(() => { if (client == link && isClient) Received(rpc, null); });
            }
            link.Close();
            if (link.closing) return;   // we left ourselves
            inbox.Enqueue(() =>
            {
                if (client != link) return;
                client = null;
                isClient = false;
                player = Unassigned;
                Host.SendToAll("OnDisconnectedFromServer", said_bye ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
            });
        }

        // ---- wire format ----
        /// <summary>Reads one length-prefixed frame; null at the end of the stream or on any error.</summary>
        static byte[] ReadFrame(Stream stream)
        {
            try
            {
                byte[] head = ReadExactly(stream, 4);
                if (head == null) return null;
                int length = BitConverter.ToInt32(head, 0);
                if (length < 1 || length > 64 * 1024 * 1024) return null;
                return ReadExactly(stream, length);
            }
            catch (Exception) { return null; }
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int done = 0; done < count;)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0) return null;
                done += n;
            }
            return buffer;
        }

        static byte[] Frame(byte kind, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(kind);
            body(w);
            w.Flush();
            byte[] frame = ms.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            return frame;
        }

        static byte[] RpcFrame(NetworkPlayer sender, RPCMode mode, string view, string name, object[] args)
        {
            return Frame(KindRpc, w =>
            {
                WritePlayer(w, sender);
                w.Write((byte)mode);
                w.Write(view ?? string.Empty);
                w.Write(name ?? string.Empty);
                w.Write(args.Length);
                foreach (object a in args) WriteArg(w, a);
            });
        }

        static void WriteArg(BinaryWriter w, object a)
        {
            switch (a)
            {
                case null: w.Write(ArgNull); break;
                case string s: w.Write(ArgString); w.Write(s); break;
                case int i: w.Write(ArgInt); w.Write(i); break;
                case bool b: w.Write(ArgBool); w.Write(b); break;
                case float f: w.Write(ArgFloat); w.Write(f); break;
                case NetworkPlayer p: w.Write(ArgPlayer); WritePlayer(w, p); break;
                default: throw new ArgumentException("arguments of type " + a.GetType().Name + " can't be sent");
            }
        }

        static object ReadArg(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case ArgString: return r.ReadString();
                case ArgInt: return r.ReadInt32();
                case ArgBool: return r.ReadBoolean();
                case ArgFloat: return r.ReadSingle();
                case ArgPlayer: return ReadPlayer(r);
                default: return null;
            }
        }

        static void WritePlayer(BinaryWriter w, NetworkPlayer p) { w.Write(p.index); w.Write(p.ip ?? string.Empty); w.Write(p.port_number); }
        static NetworkPlayer ReadPlayer(BinaryReader r) { return new NetworkPlayer(r.ReadInt32(), r.ReadString(), r.ReadInt32()); }
    }
}
