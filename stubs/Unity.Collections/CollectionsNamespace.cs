// Stand-in for Unity.Collections: the namespace only, which src imports but does not use.
namespace Unity.Collections
{
    internal static class CollectionsNamespace
    {
    }
}
