// Stand-in for Unity.Netcode (Netcode for GameObjects): INetworkSerializable, BufferSerializer<T> and IReaderWriter.
// Also the stand-in's wire format for the values it carries (NetworkVariable values, Rpc arguments): primitives, enums,
// strings, byte[] and INetworkSerializable types, which write and read themselves through a BufferSerializer.
using System;
using System.Collections.Generic;
using System.IO;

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

    /// <summary>
    /// Only byte, ushort and byte[] can be serialized in this stub, and it has no IsReader or
    /// IsWriter. Netcode's BufferSerializer also handles strings, unmanaged values, arrays and
    /// INetworkSerializable members, and says which direction it runs.
    /// </summary>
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

    internal sealed class NetworkWriter : IReaderWriter
    {
        private readonly BinaryWriter Writer;

        internal NetworkWriter(BinaryWriter writer)
        {
            Writer = writer;
        }

        public void SerializeValue(ref byte value)
        {
            Writer.Write(value);
        }

        public void SerializeValue(ref ushort value)
        {
            Writer.Write(value);
        }

        public void SerializeValue(ref byte[] value)
        {
            Writer.Write(value == null ? -1 : value.Length);
            if (value != null)
            {
                Writer.Write(value);
            }
        }
    }

    internal sealed class NetworkReader : IReaderWriter
    {
        private readonly BinaryReader Reader;

        internal NetworkReader(BinaryReader reader)
        {
            Reader = reader;
        }

        public void SerializeValue(ref byte value)
        {
            value = Reader.ReadByte();
        }

        public void SerializeValue(ref ushort value)
        {
            value = Reader.ReadUInt16();
        }

        public void SerializeValue(ref byte[] value)
        {
            int length = Reader.ReadInt32();
            value = length < 0 ? null : Reader.ReadBytes(length);
        }
    }

    internal static class NetworkCodec
    {
        private static readonly Dictionary<Type, Action<BinaryWriter, object>> Writers = new Dictionary<Type, Action<BinaryWriter, object>>
        {
            [typeof(bool)] = (writer, value) => writer.Write((bool)value),
            [typeof(byte)] = (writer, value) => writer.Write((byte)value),
            [typeof(sbyte)] = (writer, value) => writer.Write((sbyte)value),
            [typeof(short)] = (writer, value) => writer.Write((short)value),
            [typeof(ushort)] = (writer, value) => writer.Write((ushort)value),
            [typeof(int)] = (writer, value) => writer.Write((int)value),
            [typeof(uint)] = (writer, value) => writer.Write((uint)value),
            [typeof(long)] = (writer, value) => writer.Write((long)value),
            [typeof(ulong)] = (writer, value) => writer.Write((ulong)value),
            [typeof(float)] = (writer, value) => writer.Write((float)value),
            [typeof(double)] = (writer, value) => writer.Write((double)value),
            [typeof(char)] = (writer, value) => writer.Write((char)value),
            [typeof(string)] = (writer, value) => writer.Write((string)value),
            [typeof(byte[])] = (writer, value) =>
            {
                writer.Write(((byte[])value).Length);
                writer.Write((byte[])value);
            }
        };

        private static readonly Dictionary<Type, Func<BinaryReader, object>> Readers = new Dictionary<Type, Func<BinaryReader, object>>
        {
            [typeof(bool)] = reader => reader.ReadBoolean(),
            [typeof(byte)] = reader => reader.ReadByte(),
            [typeof(sbyte)] = reader => reader.ReadSByte(),
            [typeof(short)] = reader => reader.ReadInt16(),
            [typeof(ushort)] = reader => reader.ReadUInt16(),
            [typeof(int)] = reader => reader.ReadInt32(),
            [typeof(uint)] = reader => reader.ReadUInt32(),
            [typeof(long)] = reader => reader.ReadInt64(),
            [typeof(ulong)] = reader => reader.ReadUInt64(),
            [typeof(float)] = reader => reader.ReadSingle(),
            [typeof(double)] = reader => reader.ReadDouble(),
            [typeof(char)] = reader => reader.ReadChar(),
            [typeof(string)] = reader => reader.ReadString(),
            [typeof(byte[])] = reader => reader.ReadBytes(reader.ReadInt32())
        };

        internal static void Write(BinaryWriter writer, Type type, object value)
        {
            Type plain = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            if (!plain.IsValueType)
            {
                writer.Write(value != null);
                if (value == null)
                {
                    return;
                }
            }

            if (Writers.TryGetValue(plain, out Action<BinaryWriter, object> write))
            {
                write(writer, type.IsEnum ? Convert.ChangeType(value, plain) : value);
            }
            else if (typeof(INetworkSerializable).IsAssignableFrom(plain))
            {
                ((INetworkSerializable)value).NetworkSerialize(new BufferSerializer<NetworkWriter>(new NetworkWriter(writer)));
            }
            else
            {
                // Any type outside the table, enums and INetworkSerializable ends here with
                // NotSupportedException, so a NetworkVariable or Rpc argument of type Vector3, for
                // example, fails in this stub. Netcode itself carries Unity value types such as
                // Vector3.
                throw new NotSupportedException("The Netcode stand-in cannot send a value of type " + type);
            }
        }

        internal static object Read(BinaryReader reader, Type type)
        {
            Type plain = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            if (!plain.IsValueType && !reader.ReadBoolean())
            {
                return null;
            }

            if (Readers.TryGetValue(plain, out Func<BinaryReader, object> read))
            {
                object value = read(reader);
                return type.IsEnum ? Enum.ToObject(type, value) : value;
            }

            if (typeof(INetworkSerializable).IsAssignableFrom(plain))
            {
                // A struct is filled inside its box, so the box is the value.
                object boxed = Activator.CreateInstance(plain, true);
                ((INetworkSerializable)boxed).NetworkSerialize(new BufferSerializer<NetworkReader>(new NetworkReader(reader)));
                return boxed;
            }

            throw new NotSupportedException("The Netcode stand-in cannot receive a value of type " + type);
        }
    }
}
