// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkBehaviour, the base of networked components.
// The stand-in's NetworkManager spawns it (ids, owner, NetworkVariables bound) and calls OnNetworkSpawn. An [Rpc] method
// is a plain C# method; as Netcode's build step does in Unity, RpcPatcher puts a prefix before it at run time, which asks
// RpcRunsHere: that sends the call to the peers that the Rpc targets and answers whether the body runs on this peer.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        internal NetworkManager Manager;

        internal ulong NetworkObjectId;

        internal int BehaviourIndex;

        internal ulong OwnerClientId;

        internal bool IsPlayerObject;

        internal bool Spawned;

        internal INetworkVariableSync[] Variables = new INetworkVariableSync[0];

        private string DeliveringRpc;

        public bool IsLocalPlayer
        {
            get
            {
                return IsPlayerObject && IsOwner;
            }
        }

        public bool IsOwner
        {
            get
            {
                return Spawned && OwnerClientId == LocalClientId;
            }
        }

        public bool IsHost
        {
            get
            {
                NetworkManager manager = Spawned ? Manager : NetworkManager.Singleton;
                return manager != null && manager.IsHost;
            }
        }

        internal ulong LocalClientId
        {
            get
            {
                return Manager != null ? Manager.LocalClientId : NetworkManager.ServerClientId;
            }
        }

        public virtual void OnNetworkSpawn()
        {
        }

        // Asked before an [Rpc] method's body (RpcPatcher's prefix): it sends the call to the peers the Rpc's SendTo names
        // and answers whether this peer is one of them. When the call comes in from another peer, the stand-in invokes the
        // method and RpcRunsHere answers true.
        protected bool RpcRunsHere(string rpcName, params object[] arguments)
        {
            if (DeliveringRpc == rpcName)
            {
                DeliveringRpc = null;
                return true;
            }

            if (!Spawned || Manager == null || !Manager.IsListening)
            {
                Debug.LogWarning($"[Netcode] {rpcName} was called on {name}, which is not spawned in a running session: not sent");
                return false;
            }

            return Manager.SendRpc(this, rpcName, arguments ?? new object[] { null });
        }

        // The way in for RpcPatcher's prefix (RpcRunsHere is protected).
        internal bool RouteRpc(string rpcName, object[] arguments)
        {
            return RpcRunsHere(rpcName, arguments);
        }

        internal void DeliverRpc(MethodInfo method, object[] arguments)
        {
            DeliveringRpc = method.Name;
            try
            {
                method.Invoke(this, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            finally
            {
                DeliveringRpc = null;
            }
        }

        // The NetworkVariable fields, base class first, each class's in declaration order: the same order on every peer.
        internal void BindVariables()
        {
            var types = new List<Type>();
            for (Type type = GetType(); type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                types.Insert(0, type);
            }

            var variables = new List<INetworkVariableSync>();
            foreach (Type type in types)
            {
                var fields = new List<FieldInfo>(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
                foreach (FieldInfo field in fields)
                {
                    if (typeof(INetworkVariableSync).IsAssignableFrom(field.FieldType) && field.GetValue(this) is INetworkVariableSync variable)
                    {
                        variable.Bind(this, variables.Count);
                        variables.Add(variable);
                    }
                }
            }

            Variables = variables.ToArray();
        }
    }
}
