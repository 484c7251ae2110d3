// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkManager, the component that starts and stops a session.
// A small working replacement: the host listens and the client connects over TCP on 127.0.0.1, at the port that the
// UnityTransport on the same object got from the Relay stand-in. The host spawns the PlayerPrefab for each client that
// connects (its own client too) and tells the clients, which spawn it too; NetworkVariable writes, [Rpc] calls and
// network scene loads travel as messages. Socket reads happen on background threads; the messages are handled on the
// frame loop (engine hook), which, while a session runs, keeps to 60 frames a second of real time as Unity would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Unity.Netcode
{
    /// <summary>
    /// Runs one host or client session at a time: StartHost or StartClient opens the transport and
    /// begins a Session, Pump drains the received events once a frame, and StopSession detaches
    /// Pump, stops the transport and destroys the spawned roots. Each message is one MessageType
    /// byte followed by its body. The host numbers clients from 1 up, keeps them in both
    /// Connections and ClientsByConnection, and drops messages from any connection that has not yet
    /// been approved after its Hello. Client messages go through the host. The host checks
    /// NetworkVariable write rights before it passes a value on, and it forwards Rpcs to the peers
    /// they target.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Internal here, while Netcode's NetworkManager.ServerClientId is a public constant.
        /// </summary>
        internal const ulong ServerClientId = 0;

        // The prefab spawned for each connected client; Unity's inspector sets it, here assets/ does.
        public GameObject PlayerPrefab;

        private static readonly Dictionary<(Type, string), MethodInfo> RpcMethods = new Dictionary<(Type, string), MethodInfo>();

        private NetworkSceneManager SceneManagerInstance;

        private Session Current;

        public static NetworkManager Singleton { get; private set; }

        public bool IsHost
        {
            get
            {
                return Current != null && Current.IsServer;
            }
        }

        internal bool IsListening
        {
            get
            {
                return Current != null;
            }
        }

        internal ulong LocalClientId
        {
            get
            {
                return Current != null ? Current.LocalClientId : ServerClientId;
            }
        }

        /// <summary>
        /// Built on first use even before any session starts, whereas in Netcode this property
        /// stays null until the manager has been started.
        /// </summary>
        public NetworkSceneManager SceneManager
        {
            get
            {
                if (SceneManagerInstance == null)
                {
                    SceneManagerInstance = new NetworkSceneManager(this);
                }

                return SceneManagerInstance;
            }
        }

        public event Action<NetworkManager, ConnectionEventData> OnConnectionEvent;

        private enum MessageType : byte
        {
            Hello = 1,
            Approved,
            Spawn,
            Despawn,
            Synced,
            Variable,
            Rpc,
            SceneLoad,
            SceneLoaded
        }

        // The game's subclass declares its own Awake, so the singleton is taken here. One left from an earlier run in
        // the same process (Engine.Reset) gives way.
        protected virtual void OnEnable()
        {
            if (Singleton == null || !ReferenceEquals(Singleton, this) && !Engine.SceneObjects.Contains(Singleton.gameObject))
            {
                if (!ReferenceEquals(Singleton, null))
                {
                    Singleton.StopSession();
                }

                Singleton = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnDisable()
        {
            if (ReferenceEquals(Singleton, this))
            {
                StopSession();
            }
        }

        public bool StartHost()
        {
            UnityTransport transport = TransportToStart();
            if (transport == null || !transport.StartServer())
            {
                return false;
            }

            Begin(new Session(transport, true));
            SpawnPlayer(Current, ServerClientId);
            RaiseConnectionEvent(ConnectionEvent.ClientConnected);
            return true;
        }

        public bool StartClient()
        {
            UnityTransport transport = TransportToStart();
            if (transport == null || !transport.StartClient())
            {
                return false;
            }

            Begin(new Session(transport, false));
            return true;
        }

        /// <summary>
        /// discardMessageQueue is ignored here, and the session stops within this call. In Netcode,
        /// by contrast, the shutdown is finished later in the update loop, and the flag decides
        /// whether queued incoming and outgoing messages are still processed first.
        /// </summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            StopSession();
        }

        private UnityTransport TransportToStart()
        {
            if (Current != null)
            {
                Debug.LogWarning("[Netcode] A session is running already: shut it down first");
                return null;
            }

            UnityTransport transport = GetComponent<UnityTransport>();
            if (transport == null)
            {
                Debug.LogError("[Netcode] The NetworkManager's object has no UnityTransport");
            }

            return transport;
        }

        private void Begin(Session session)
        {
            Current = session;
            Engine.BeforeFrame += Pump;
            RpcPatcher.PatchAll();
        }

        private void StopSession()
        {
            Session session = Current;
            if (session == null)
            {
                return;
            }

            Current = null;
            Engine.BeforeFrame -= Pump;
            session.Transport.StopAll();
            foreach (SpawnedObject spawned in session.Objects.Values)
            {
                if (spawned.Root)
                {
                    Destroy(spawned.Root);
                }
            }

            SceneManagerInstance?.Clear();
        }

        // Once a frame: keep to real time, then handle what the sockets received.
        private void Pump()
        {
            Session session = Current;
            if (session == null)
            {
                return;
            }

            if (this == null)
            {
                StopSession();
                return;
            }

            session.Pace();
            while (Current == session && session.Transport.TryReceive(out TransportEvent received))
            {
                try
                {
                    Handle(session, received);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Handle(Session session, TransportEvent received)
        {
            switch (received.Type)
            {
                case TransportEventType.Connected:
                    if (!session.IsServer)
                    {
                        Send(session, ServerClientId, Message(MessageType.Hello, writer => NetworkCodec.Write(writer, typeof(byte[]), session.Transport.HostConnectionData)));
                    }

                    break;
                case TransportEventType.Disconnected:
                    Disconnected(session, received.ConnectionId);
                    break;
                default:
                    Receive(session, received.ConnectionId, received.Payload);
                    break;
            }
        }

        private void Receive(Session session, int connection, byte[] payload)
        {
            var reader = new BinaryReader(new MemoryStream(payload));
            var type = (MessageType)reader.ReadByte();
            ulong sender = ServerClientId;
            if (session.IsServer)
            {
                if (type == MessageType.Hello)
                {
                    Approve(session, connection, (byte[])NetworkCodec.Read(reader, typeof(byte[])));
                    return;
                }

                if (!session.ClientsByConnection.TryGetValue(connection, out sender))
                {
                    return;
                }
            }

            switch (type)
            {
                case MessageType.Approved:
                    session.LocalClientId = reader.ReadUInt64();
                    break;
                case MessageType.Spawn:
                    ReceiveSpawn(session, reader);
                    break;
                case MessageType.Despawn:
                    Despawn(session, reader.ReadUInt64());
                    break;
                case MessageType.Synced:
                    RaiseConnectionEvent(ConnectionEvent.ClientConnected);
                    break;
                case MessageType.Variable:
                    ReceiveVariable(session, sender, reader, payload);
                    break;
                case MessageType.Rpc:
                    ReceiveRpc(session, sender, reader, payload);
                    break;
                case MessageType.SceneLoad:
                    SceneManager.LoadRequested(reader.ReadInt32(), reader.ReadString(), (UnityEngine.SceneManagement.LoadSceneMode)reader.ReadByte());
                    break;
                case MessageType.SceneLoaded:
                    SceneManager.ClientLoaded(reader.ReadInt32(), sender, reader.ReadBoolean());
                    break;
            }
        }

        // Host: a client said hello with the relay's host connection data; it gets an id, the objects spawned so far
        // and its own player object, and then counts as connected.
        private void Approve(Session session, int connection, byte[] hostConnectionData)
        {
            byte[] expected = session.Transport.ConnectionData;
            if (expected != null && hostConnectionData != null && !expected.SequenceEqual(hostConnectionData))
            {
                Debug.LogWarning("[Netcode] A client with another allocation's connection data was turned away");
                session.Transport.Disconnect(connection);
                return;
            }

            ulong clientId = session.NextClientId++;
            session.Connections[clientId] = connection;
            session.ClientsByConnection[connection] = clientId;
            Send(session, clientId, Message(MessageType.Approved, writer => writer.Write(clientId)));
            foreach (SpawnedObject spawned in session.Objects.Values.ToArray())
            {
                Send(session, clientId, SpawnMessage(spawned));
            }

            SpawnPlayer(session, clientId);
            Send(session, clientId, Message(MessageType.Synced, null));
            RaiseConnectionEvent(ConnectionEvent.ClientConnected);
            SceneManager.RaiseSynchronizeComplete(clientId);
        }

        private void Disconnected(Session session, int connection)
        {
            if (!session.IsServer)
            {
                RaiseConnectionEvent(ConnectionEvent.ClientDisconnected);
                StopSession();
                return;
            }

            if (!session.ClientsByConnection.TryGetValue(connection, out ulong clientId))
            {
                return;
            }

            session.ClientsByConnection.Remove(connection);
            session.Connections.Remove(clientId);
            foreach (SpawnedObject spawned in session.Objects.Values.ToArray())
            {
                if (spawned.Owner == clientId)
                {
                    Despawn(session, spawned.Id);
                    SendToClients(session, Message(MessageType.Despawn, writer => writer.Write(spawned.Id)), ServerClientId);
                }
            }

            SceneManager.ClientLeft(clientId);
            RaiseConnectionEvent(ConnectionEvent.ClientDisconnected);
        }

        private void RaiseConnectionEvent(ConnectionEvent type)
        {
            try
            {
                // Only EventType is filled in here, while Netcode also sets ClientId to the client
                // that connected or left.
                OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = type });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- spawning

        private void SpawnPlayer(Session session, ulong owner)
        {
            if (PlayerPrefab == null)
            {
                Debug.LogWarning("[Netcode] The NetworkManager has no PlayerPrefab: no player object is spawned");
                return;
            }

            SpawnedObject spawned = Create(session, session.NextObjectId++, owner);
            CallSpawn(spawned);
            spawned.Announced = true;
            SendToClients(session, SpawnMessage(spawned), ServerClientId);
        }

        private void ReceiveSpawn(Session session, BinaryReader reader)
        {
            ulong id = reader.ReadUInt64();
            ulong owner = reader.ReadUInt64();
            int behaviours = reader.ReadInt32();
            if (PlayerPrefab == null || session.Objects.ContainsKey(id))
            {
                Debug.LogWarning("[Netcode] No PlayerPrefab to spawn, or spawned already: object " + id);
                return;
            }

            SpawnedObject spawned = Create(session, id, owner);
            if (spawned.Behaviours.Length != behaviours)
            {
                Debug.LogError("[Netcode] The PlayerPrefab differs between the peers");
                Despawn(session, id);
                return;
            }

            foreach (NetworkBehaviour behaviour in spawned.Behaviours)
            {
                foreach (INetworkVariableSync variable in behaviour.Variables)
                {
                    variable.ReadValue(reader, false);
                }
            }

            spawned.Announced = true;
            CallSpawn(spawned);
        }

        /// <summary>
        /// Every network object here is an instance of PlayerPrefab marked as a player object,
        /// unlike Netcode, which spawns any registered network prefab through its NetworkObject.
        /// </summary>
        private SpawnedObject Create(Session session, ulong id, ulong owner)
        {
            GameObject root = Instantiate(PlayerPrefab);
            DontDestroyOnLoad(root);
            var spawned = new SpawnedObject
            {
                Id = id,
                Owner = owner,
                Root = root,
                Behaviours = root.GetComponentsInChildren<NetworkBehaviour>(true)
            };
            session.Objects[id] = spawned;
            for (int i = 0; i < spawned.Behaviours.Length; i++)
            {
                NetworkBehaviour behaviour = spawned.Behaviours[i];
                behaviour.Manager = this;
                behaviour.NetworkObjectId = id;
                behaviour.BehaviourIndex = i;
                behaviour.OwnerClientId = owner;
                behaviour.IsPlayerObject = true;
                behaviour.BindVariables();
                behaviour.Spawned = true;
            }

            return spawned;
        }

        private static void CallSpawn(SpawnedObject spawned)
        {
            foreach (NetworkBehaviour behaviour in spawned.Behaviours)
            {
                try
                {
                    behaviour.OnNetworkSpawn();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static byte[] SpawnMessage(SpawnedObject spawned)
        {
            return Message(MessageType.Spawn, writer =>
            {
                writer.Write(spawned.Id);
                writer.Write(spawned.Owner);
                writer.Write(spawned.Behaviours.Length);
                foreach (NetworkBehaviour behaviour in spawned.Behaviours)
                {
                    foreach (INetworkVariableSync variable in behaviour.Variables)
                    {
                        variable.WriteValue(writer);
                    }
                }
            });
        }

        private static void Despawn(Session session, ulong id)
        {
            if (session.Objects.Remove(id, out SpawnedObject spawned))
            {
                foreach (NetworkBehaviour behaviour in spawned.Behaviours)
                {
                    behaviour.Spawned = false;
                }

                if (spawned.Root)
                {
                    Destroy(spawned.Root);
                }
            }
        }

        private static NetworkBehaviour Find(Session session, ulong id, int index)
        {
            if (session.Objects.TryGetValue(id, out SpawnedObject spawned) && index >= 0 && index < spawned.Behaviours.Length && spawned.Behaviours[index])
            {
                return spawned.Behaviours[index];
            }

            Debug.LogWarning($"[Netcode] A message came for object {id}, which is not spawned here");
            return null;
        }

        // ---- NetworkVariables

        internal void SendVariable(NetworkBehaviour behaviour, int index, INetworkVariableSync variable)
        {
            Session session = Current;
            if (session == null || !session.Objects.TryGetValue(behaviour.NetworkObjectId, out SpawnedObject spawned) || !spawned.Announced)
            {
                return;
            }

            byte[] message = Message(MessageType.Variable, writer =>
            {
                writer.Write(behaviour.NetworkObjectId);
                writer.Write(behaviour.BehaviourIndex);
                writer.Write(index);
                variable.WriteValue(writer);
            });
            if (session.IsServer)
            {
                SendToClients(session, message, ServerClientId);
            }
            else
            {
                Send(session, ServerClientId, message);
            }
        }

        private void ReceiveVariable(Session session, ulong sender, BinaryReader reader, byte[] payload)
        {
            NetworkBehaviour behaviour = Find(session, reader.ReadUInt64(), reader.ReadInt32());
            int index = reader.ReadInt32();
            if (behaviour == null || index < 0 || index >= behaviour.Variables.Length)
            {
                return;
            }

            INetworkVariableSync variable = behaviour.Variables[index];
            if (session.IsServer)
            {
                if (!variable.CanWrite(sender))
                {
                    Debug.LogWarning($"[Netcode] Client {sender} may not write that NetworkVariable of {behaviour.name}");
                    return;
                }

                SendToClients(session, payload, sender);
            }

            variable.ReadValue(reader, true);
        }

        // ---- Rpcs

        // Sends an [Rpc] call to the peers its SendTo names (a client sends through the host, which passes it on) and
        // answers whether this peer is one of them. The arguments follow the method's parameter types.
        internal bool SendRpc(NetworkBehaviour behaviour, string rpcName, object[] arguments)
        {
            Session session = Current;
            MethodInfo method = RpcMethod(behaviour.GetType(), rpcName);
            if (method == null)
            {
                Debug.LogError($"[Netcode] {behaviour.GetType().Name} has no [Rpc] method named {rpcName}");
                return false;
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length != arguments.Length)
            {
                Debug.LogError($"[Netcode] {rpcName} takes {parameters.Length} arguments, RpcRunsHere got {arguments.Length}");
                return false;
            }

            SendTo target = method.GetCustomAttribute<RpcAttribute>().Target;
            byte[] message = Message(MessageType.Rpc, writer =>
            {
                writer.Write(behaviour.NetworkObjectId);
                writer.Write(behaviour.BehaviourIndex);
                writer.Write(rpcName);
                writer.Write((byte)target);
                for (int i = 0; i < parameters.Length; i++)
                {
                    NetworkCodec.Write(writer, parameters[i].ParameterType, arguments[i]);
                }
            });

            if (session.IsServer)
            {
                List<ulong> receivers = Receivers(session, target, behaviour.OwnerClientId);
                foreach (ulong receiver in receivers)
                {
                    if (receiver != ServerClientId)
                    {
                        Send(session, receiver, message);
                    }
                }

                return receivers.Contains(ServerClientId);
            }

            bool runsHere = target == SendTo.Owner ? behaviour.IsOwner : target == SendTo.NotOwner && !behaviour.IsOwner;
            if (target != SendTo.Owner || !behaviour.IsOwner)
            {
                Send(session, ServerClientId, message);
            }

            return runsHere;
        }

        private void ReceiveRpc(Session session, ulong sender, BinaryReader reader, byte[] payload)
        {
            NetworkBehaviour behaviour = Find(session, reader.ReadUInt64(), reader.ReadInt32());
            string rpcName = reader.ReadString();
            var target = (SendTo)reader.ReadByte();
            MethodInfo method = behaviour == null ? null : RpcMethod(behaviour.GetType(), rpcName);
            if (method == null)
            {
                return;
            }

            if (session.IsServer)
            {
                List<ulong> receivers = Receivers(session, target, behaviour.OwnerClientId);
                foreach (ulong receiver in receivers)
                {
                    if (receiver != sender && receiver != ServerClientId)
                    {
                        Send(session, receiver, payload);
                    }
                }

                if (!receivers.Contains(ServerClientId))
                {
                    return;
                }
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] arguments = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                arguments[i] = NetworkCodec.Read(reader, parameters[i].ParameterType);
            }

            behaviour.DeliverRpc(method, arguments);
        }

        private static List<ulong> Receivers(Session session, SendTo target, ulong owner)
        {
            switch (target)
            {
                case SendTo.Owner:
                    return new List<ulong> { owner };
                case SendTo.Server:
                    return new List<ulong> { ServerClientId };
                // Any target other than Owner or Server goes to every peer but the owner. In
                // Netcode that set matches only SendTo.NotOwner, while targets such as Everyone,
                // NotServer and NotMe each have their own sets.
                default:
                    var everyone = new List<ulong> { ServerClientId };
                    everyone.AddRange(session.Connections.Keys);
                    everyone.Remove(owner);
                    return everyone;
            }
        }

        private static MethodInfo RpcMethod(Type type, string rpcName)
        {
            if (RpcMethods.TryGetValue((type, rpcName), out MethodInfo found))
            {
                return found;
            }

            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == rpcName && method.IsDefined(typeof(RpcAttribute)))
                    {
                        found = method;
                    }
                }
            }

            RpcMethods[(type, rpcName)] = found;
            return found;
        }

        // ---- scene loads (NetworkSceneManager's messages)

        internal void SendSceneLoad(int eventId, string sceneName, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (Current != null)
            {
                SendToClients(Current, Message(MessageType.SceneLoad, writer =>
                {
                    writer.Write(eventId);
                    writer.Write(sceneName);
                    writer.Write((byte)mode);
                }), ServerClientId);
            }
        }

        internal void SendSceneLoaded(int eventId, bool loaded)
        {
            if (Current != null)
            {
                Send(Current, ServerClientId, Message(MessageType.SceneLoaded, writer =>
                {
                    writer.Write(eventId);
                    writer.Write(loaded);
                }));
            }
        }

        internal List<ulong> ConnectedClientIds()
        {
            var ids = new List<ulong>();
            if (Current != null)
            {
                ids.Add(ServerClientId);
                ids.AddRange(Current.Connections.Keys);
            }

            return ids;
        }

        // ---- sending

        private static byte[] Message(MessageType type, Action<BinaryWriter> body)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)type);
            body?.Invoke(writer);
            writer.Flush();
            return stream.ToArray();
        }

        private static void Send(Session session, ulong clientId, byte[] message)
        {
            if (!session.IsServer)
            {
                session.Transport.Send(0, message);
            }
            else if (session.Connections.TryGetValue(clientId, out int connection))
            {
                session.Transport.Send(connection, message);
            }
        }

        private static void SendToClients(Session session, byte[] message, ulong except)
        {
            foreach (KeyValuePair<ulong, int> client in session.Connections)
            {
                if (client.Key != except)
                {
                    session.Transport.Send(client.Value, message);
                }
            }
        }

        private sealed class SpawnedObject
        {
            public ulong Id;
            public ulong Owner;
            public GameObject Root;
            public NetworkBehaviour[] Behaviours;
            public bool Announced;
        }

        // One running session; kept out of the component's fields so that nothing copies it.
        private sealed class Session
        {
            private static readonly long FrameTicks = Stopwatch.Frequency / 60;

            private long NextFrame;

            public Session(UnityTransport transport, bool isServer)
            {
                Transport = transport;
                IsServer = isServer;
            }

            public UnityTransport Transport { get; }

            public bool IsServer { get; }

            public ulong LocalClientId;
            public ulong NextClientId = 1;
            public ulong NextObjectId = 1;
            public readonly Dictionary<ulong, int> Connections = new Dictionary<ulong, int>();
            public readonly Dictionary<int, ulong> ClientsByConnection = new Dictionary<int, ulong>();
            public readonly Dictionary<ulong, SpawnedObject> Objects = new Dictionary<ulong, SpawnedObject>();

            // Waits until this frame is due; a frame more than a tenth of a second late starts the count anew.
            public void Pace()
            {
                long now = Stopwatch.GetTimestamp();
                if (NextFrame == 0 || now - NextFrame > Stopwatch.Frequency / 10)
                {
                    NextFrame = now;
                }
                else if (now < NextFrame)
                {
                    Thread.Sleep(TimeSpan.FromSeconds((double)(NextFrame - now) / Stopwatch.Frequency));
                }

                NextFrame += FrameTicks;
            }
        }
    }
}
