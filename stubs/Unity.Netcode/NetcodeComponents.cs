// Stand-in for Unity.Netcode (Netcode for GameObjects): the Unity.Netcode.Components namespace, which src imports but does not use.
namespace Unity.Netcode.Components
{
    internal static class ComponentsNamespace
    {
    }
}
