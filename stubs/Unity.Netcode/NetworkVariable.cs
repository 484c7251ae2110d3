// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkVariable<T> and its read / write permissions.
// Once its NetworkBehaviour is spawned, a write by the side allowed to write (the owner or the server) is sent to the other
// peers, which take the new Value and raise OnValueChanged; the writer raises OnValueChanged too.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone,
        Owner
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    // What the stand-in's NetworkManager needs of any NetworkVariable<T>.
    internal interface INetworkVariableSync
    {
        void Bind(NetworkBehaviour behaviour, int index);

        bool CanWrite(ulong clientId);

        void WriteValue(BinaryWriter writer);

        void ReadValue(BinaryReader reader, bool raiseChanged);
    }

    public class NetworkVariable<T> : INetworkVariableSync
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        private T InternalValue;

        private int Index = -1;

        public OnValueChangedDelegate OnValueChanged;

        /// <summary>
        /// readPerm is ignored in this stub, so a variable readable only by its owner still reaches
        /// every peer. Netcode sends such a variable only to its owner and the server.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            InternalValue = value;
            WritePerm = writePerm;
        }

        public NetworkVariableWritePermission WritePerm { get; }

        internal NetworkBehaviour Behaviour { get; private set; }

        public T Value
        {
            get
            {
                return InternalValue;
            }
            set
            {
                bool spawned = Behaviour != null && Behaviour.Spawned;
                if (spawned && !CanWrite(Behaviour.LocalClientId))
                {
                    Debug.LogError($"Client {Behaviour.LocalClientId} is not allowed to write to this NetworkVariable ({WritePerm} writes it)");
                    return;
                }

                if (EqualityComparer<T>.Default.Equals(InternalValue, value))
                {
                    return;
                }

                T previousValue = InternalValue;
                InternalValue = value;
                if (spawned)
                {
                    Behaviour.Manager.SendVariable(Behaviour, Index, this);
                }

                OnValueChanged?.Invoke(previousValue, InternalValue);
            }
        }

        public void Initialize(NetworkBehaviour networkBehaviour)
        {
            Behaviour = networkBehaviour;
        }

        void INetworkVariableSync.Bind(NetworkBehaviour behaviour, int index)
        {
            Behaviour = behaviour;
            Index = index;
        }

        bool INetworkVariableSync.CanWrite(ulong clientId)
        {
            return CanWrite(clientId);
        }

        private bool CanWrite(ulong clientId)
        {
            return WritePerm == NetworkVariableWritePermission.Owner
                ? clientId == Behaviour.OwnerClientId
                : clientId == NetworkManager.ServerClientId;
        }

        void INetworkVariableSync.WriteValue(BinaryWriter writer)
        {
            NetworkCodec.Write(writer, typeof(T), InternalValue);
        }

        void INetworkVariableSync.ReadValue(BinaryReader reader, bool raiseChanged)
        {
            T previousValue = InternalValue;
            InternalValue = (T)NetworkCodec.Read(reader, typeof(T));
            if (raiseChanged && !EqualityComparer<T>.Default.Equals(previousValue, InternalValue))
            {
                OnValueChanged?.Invoke(previousValue, InternalValue);
            }
        }
    }
}
