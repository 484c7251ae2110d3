// Stand-in for UnityEngine (Unity's engine): namespaces the scripts import without using a type from them,
// UnityEngine.Device's Screen (the same screen here) and KeyCode.
namespace UnityEngine.Windows
{
    /** Keeps the namespace in the assembly: an empty one would not be. */
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.TextCore
{
    /** Keeps the namespace in the assembly: an empty one would not be. */
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.UIElements
{
    /** Keeps the namespace in the assembly: an empty one would not be. */
    internal static class NamespaceHolder
    {
    }
}

namespace UnityEngine.Device
{
    public static class Screen
    {
    }
}

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }
}
