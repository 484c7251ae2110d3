// Stand-in for Unity.Netcode (Netcode for GameObjects): INetworkSerializable, BufferSerializer<T> and IReaderWriter.
namespace Unity.Netcode
{
    public interface IReaderWriter
    {
        void SerializeValue(ref byte value);

        void SerializeValue(ref ushort value);

        void SerializeValue(ref byte[] value);
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public readonly struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        private readonly TReaderWriter Implementation;

        internal BufferSerializer(TReaderWriter implementation)
        {
            Implementation = implementation;
        }

        public void SerializeValue(ref byte value)
        {
            Implementation.SerializeValue(ref value);
        }

        public void SerializeValue(ref ushort value)
        {
            Implementation.SerializeValue(ref value);
        }

        public void SerializeValue(ref byte[] value)
        {
            Implementation.SerializeValue(ref value);
        }
    }
}
