// Stand-in for Unity.Netcode (Netcode for GameObjects): UnityTransport, the transport component that holds the Relay endpoint.
// Here it is plain TCP on the relay allocation's address and port (127.0.0.1 from the Relay stand-in): the host listens,
// the client connects. Each message goes as a 4-byte length and its bytes; background threads accept and read, and queue
// what they get for the NetworkManager, which takes it on the frame loop.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        private Sockets Running;

        internal string RelayAddress { get; private set; }

        internal ushort RelayPort { get; private set; }

        internal byte[] AllocationIdBytes { get; private set; }

        internal byte[] Key { get; private set; }

        internal byte[] ConnectionData { get; private set; }

        internal byte[] HostConnectionData { get; private set; }

        internal bool IsSecure { get; private set; }

        /// <summary>
        /// Here the allocation id, key, connection data and isSecure are only stored, and nothing
        /// in this stub uses them. Traffic goes straight to the address and port over plain TCP,
        /// with no relay binding and no encryption, even when isSecure is true. Netcode's transport
        /// uses these values to bind to the Relay server and to secure the link.
        /// </summary>
        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, bool isSecure = false)
        {
            SetClientRelayData(ipAddress, port, allocationIdBytes, key, connectionData, connectionData, isSecure);
        }

        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure = false)
        {
            RelayAddress = ipAddress;
            RelayPort = port;
            AllocationIdBytes = allocationIdBytes;
            Key = key;
            ConnectionData = connectionData;
            HostConnectionData = hostConnectionData;
            IsSecure = isSecure;
        }

        public void Shutdown()
        {
            StopAll();
        }

        internal bool StartServer()
        {
            IPAddress address = Endpoint();
            if (address == null)
            {
                return false;
            }

            var sockets = new Sockets();
            try
            {
                sockets.Listen(address, RelayPort);
            }
            catch (SocketException e)
            {
                Debug.LogError($"[Netcode] Cannot listen on {RelayAddress}:{RelayPort}: {e.Message}");
                sockets.Close();
                return false;
            }

            StopAll();
            Running = sockets;
            return true;
        }

        internal bool StartClient()
        {
            IPAddress address = Endpoint();
            if (address == null)
            {
                return false;
            }

            StopAll();
            Running = new Sockets();
            Running.Connect(address, RelayPort);
            return true;
        }

        internal void StopAll()
        {
            Running?.Close();
            Running = null;
        }

        internal bool TryReceive(out TransportEvent received)
        {
            received = default;
            return Running != null && Running.Events.TryDequeue(out received);
        }

        /// <summary>
        /// Each message goes over one TCP stream, so it arrives reliably and in order whatever
        /// delivery the caller wanted. Unity Transport runs over UDP and also has unreliable
        /// pipelines.
        /// </summary>
        internal void Send(int connection, byte[] message)
        {
            Running?.Send(connection, message);
        }

        internal void Disconnect(int connection)
        {
            Running?.Drop(connection, false);
        }

        private IPAddress Endpoint()
        {
            if (RelayPort == 0 || !IPAddress.TryParse(RelayAddress, out IPAddress address))
            {
                Debug.LogError("[Netcode] UnityTransport has no relay endpoint: call SetHostRelayData or SetClientRelayData first");
                return null;
            }

            return address;
        }

        // The sockets of one session: connection 0 is the client's link to the host; the host numbers its clients from 1.
        private sealed class Sockets
        {
            private const int MaxMessage = 1 << 20;

            private readonly ConcurrentDictionary<int, TcpClient> Connections = new ConcurrentDictionary<int, TcpClient>();

            private TcpListener Listener;

            private int LastConnection;

            private volatile bool Closed;

            public readonly ConcurrentQueue<TransportEvent> Events = new ConcurrentQueue<TransportEvent>();

            public void Listen(IPAddress address, int port)
            {
                Listener = new TcpListener(address, port);
                Listener.Start();
                Background(() =>
                {
                    while (!Closed)
                    {
                        TcpClient client;
                        try
                        {
                            client = Listener.AcceptTcpClient();
                        }
                        catch (Exception)
                        {
                            return;
                        }

                        Add(Interlocked.Increment(ref LastConnection), client);
                    }
                });
            }

            public void Connect(IPAddress address, int port)
            {
                Background(() =>
                {
                    var client = new TcpClient(AddressFamily.InterNetwork);
                    try
                    {
                        client.Connect(address, port);
                    }
                    catch (Exception)
                    {
                        client.Dispose();
                        if (!Closed)
                        {
                            Events.Enqueue(new TransportEvent { Type = TransportEventType.Disconnected, ConnectionId = 0 });
                        }

                        return;
                    }

                    Add(0, client);
                });
            }

            public void Send(int connection, byte[] message)
            {
                if (!Connections.TryGetValue(connection, out TcpClient client))
                {
                    return;
                }

                byte[] frame = new byte[4 + message.Length];
                BinaryPrimitives.WriteInt32LittleEndian(frame, message.Length);
                message.CopyTo(frame, 4);
                try
                {
                    lock (client)
                    {
                        client.GetStream().Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception)
                {
                    Drop(connection, true);
                }
            }

            public void Drop(int connection, bool tell)
            {
                if (Connections.TryRemove(connection, out TcpClient client))
                {
                    client.Dispose();
                    if (tell && !Closed)
                    {
                        Events.Enqueue(new TransportEvent { Type = TransportEventType.Disconnected, ConnectionId = connection });
                    }
                }
            }

            public void Close()
            {
                Closed = true;
                Listener?.Stop();
                foreach (int connection in Connections.Keys)
                {
                    Drop(connection, false);
                }
            }

            private void Add(int connection, TcpClient client)
            {
                client.NoDelay = true;
                Connections[connection] = client;
                if (Closed)
                {
                    Drop(connection, false);
                    return;
                }

                Events.Enqueue(new TransportEvent { Type = TransportEventType.Connected, ConnectionId = connection });
                Background(() => Read(connection, client));
            }

            private void Read(int connection, TcpClient client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[4];
                    while (true)
                    {
                        stream.ReadExactly(header, 0, 4);
                        int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                        if (length < 0 || length > MaxMessage)
                        {
                            break;
                        }

                        byte[] message = new byte[length];
                        stream.ReadExactly(message, 0, length);
                        Events.Enqueue(new TransportEvent { Type = TransportEventType.Data, ConnectionId = connection, Payload = message });
                    }
                }
                catch (Exception)
                {
                    // The peer closed the connection, or this side did.
                }

                Drop(connection, true);
            }

            private static void Background(ThreadStart work)
            {
                new Thread(work) { IsBackground = true, Name = "UnityTransport stand-in" }.Start();
            }
        }
    }

    internal enum TransportEventType
    {
        Connected,
        Data,
        Disconnected
    }

    internal struct TransportEvent
    {
        public TransportEventType Type;
        public int ConnectionId;
        public byte[] Payload;
    }
}
