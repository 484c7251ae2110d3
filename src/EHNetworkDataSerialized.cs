/*
 * Network payloads: a batch of one-byte inputs ending at a given frame, and a player's id,
 * character and colour. Each NetworkSerialize both reads and writes, so field order is the wire
 * layout.
 */
using Unity.Netcode;

public struct FPlayerSerializedInputData : INetworkSerializable
{
    public ushort LastInputFrame;
    public byte[] Inputs;

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        serializer.SerializeValue(ref LastInputFrame);
        serializer.SerializeValue(ref Inputs);
    }
}

public struct FNetworkCharacterData : INetworkSerializable
{
    public byte PlayerId;
    public byte CharacterId;
    public byte CharacterColor;

    /// <summary>
    /// A default value has PlayerId 0, so this rejects data that was never filled in.
    /// </summary>
    public bool IsValid()
    {
        return PlayerId != 0;
    }

    public void NetworkSerialize<T>(BufferSerializer<T> Serializer) where T : IReaderWriter
    {
        Serializer.SerializeValue(ref PlayerId);
        Serializer.SerializeValue(ref CharacterId);
        Serializer.SerializeValue(ref CharacterColor);
    }
}
