// Stand-in for Unity.Netcode (Netcode for GameObjects): the [Rpc] attribute, its targets and delivery.
using System;

namespace Unity.Netcode
{
    public enum SendTo
    {
        Owner,
        NotOwner,
        Server
    }

    public enum RpcDelivery
    {
        Reliable,
        Unreliable
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target)
        {
            Target = target;
        }

        public SendTo Target { get; }

        public RpcDelivery Delivery { get; set; } = RpcDelivery.Reliable;
    }
}
