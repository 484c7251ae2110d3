// Stand-in for Unity.Netcode (Netcode for GameObjects): the data of NetworkManager.OnConnectionEvent.
namespace Unity.Netcode
{
    public enum ConnectionEvent
    {
        ClientConnected,
        PeerConnected,
        ClientDisconnected,
        PeerDisconnected
    }

    public struct ConnectionEventData
    {
        public ConnectionEvent EventType;
    }
}
