// Stand-in for Unity.Netcode (Netcode for GameObjects): reroutes the game's [Rpc] methods without a change to their code,
// as Netcode's build step does in Unity: at the first session, each [Rpc] method of a NetworkBehaviour gets a prefix
// (Lib.Harmony, patched at run time) that sends the call where its SendTo says and skips the body unless it runs here.
using System;
using System.Reflection;
using HarmonyLib;

namespace Unity.Netcode
{
    internal static class RpcPatcher
    {
        private static bool Patched;

        internal static void PatchAll()
        {
            if (Patched)
            {
                return;
            }

            Patched = true;
            var harmony = new Harmony("holo.netcode.rpc");
            var prefix = new HarmonyMethod(typeof(RpcPatcher).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static));
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }

                foreach (Type type in types)
                {
                    if (!type.IsSubclassOf(typeof(NetworkBehaviour)))
                    {
                        continue;
                    }

                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.IsDefined(typeof(RpcAttribute)) && !method.IsGenericMethodDefinition)
                        {
                            harmony.Patch(method, prefix);
                        }
                    }
                }
            }
        }

        private static bool Prefix(NetworkBehaviour __instance, MethodBase __originalMethod, object[] __args)
        {
            return __instance.RouteRpc(__originalMethod.Name, __args);
        }
    }
}
