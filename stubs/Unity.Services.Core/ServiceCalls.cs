// Stand-in for Unity.Services.Core: how the service stand-ins answer their async calls.
// A call answers on the next frame, through the engine's frame hook, as a web request would; the awaiting code then
// continues on the frame loop.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
    internal static class ServiceCalls
    {
        private static readonly List<Action> Due = new List<Action>();

        private static bool Hooked;

        internal static Task<T> Run<T>(Func<T> work)
        {
            var source = new TaskCompletionSource<T>();
            Later(() =>
            {
                T result;
                try
                {
                    result = work();
                }
                catch (Exception e)
                {
                    source.SetException(e);
                    return;
                }

                source.SetResult(result);
            });
            return source.Task;
        }

        internal static Task Run(Action work)
        {
            return Run(() =>
            {
                work();
                return true;
            });
        }

        private static void Later(Action action)
        {
            lock (Due)
            {
                if (!Hooked)
                {
                    Hooked = true;
                    Engine.BeforeFrame += RunDue;
                }

                Due.Add(action);
            }
        }

        private static void RunDue()
        {
            Action[] due;
            lock (Due)
            {
                due = Due.ToArray();
                Due.Clear();
            }

            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
