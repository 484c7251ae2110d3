// Stand-in for Unity.Services.Core: the Unity.Services.Core.Environments namespace, which src imports but does not use.
namespace Unity.Services.Core.Environments
{
    internal static class EnvironmentsNamespace
    {
    }
}
