// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkVariable<T> and its read / write permissions.
using System.Collections.Generic;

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

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        private T InternalValue;

        public OnValueChangedDelegate OnValueChanged;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            InternalValue = value;
            ReadPerm = readPerm;
            WritePerm = writePerm;
        }

        public NetworkVariableReadPermission ReadPerm { get; }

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
                if (EqualityComparer<T>.Default.Equals(InternalValue, value))
                {
                    return;
                }

                T previousValue = InternalValue;
                InternalValue = value;
                OnValueChanged?.Invoke(previousValue, InternalValue);
            }
        }

        public void Initialize(NetworkBehaviour networkBehaviour)
        {
            Behaviour = networkBehaviour;
        }
    }
}
