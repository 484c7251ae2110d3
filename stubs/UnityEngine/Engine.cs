// Stand-in for UnityEngine (Unity's engine): the player loop. It sends the lifecycle messages that Unity finds by
// reflection (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit),
// runs coroutines, advances the enabled Animators after Update, destroys objects at the end of the frame and runs the
// awaited continuations on the frame loop. One frame is 1/60 s and FixedUpdate runs once per frame. player/ and the
// tests drive it with RunFrame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// RunFrame runs in this order: input and the registered hooks, the queued continuations, Start
    /// for the woken behaviours, then FixedUpdate, Update, the coroutine steps, the Animators and
    /// LateUpdate, and last the deferred destroys and scene loads. SendActivation and SendEnabled
    /// take activation changes from GameObject and Behaviour, and send Awake, OnEnable or OnDisable
    /// right away unless a loading scope holds them back. Message methods are looked up by
    /// reflection as far up as MonoBehaviour and cached per type, misses included.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        static readonly List<Object> DestroyQueue = new List<Object>();
        static readonly List<Behaviour> PendingStart = new List<Behaviour>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly FrameSynchronizationContext Context = new FrameSynchronizationContext();
        static int LoadingDepth;
        static int AssetDepth;

        /** The frame loop runs hooks that the other stand-ins (input, services, netcode) register. */
        public static event Action BeforeFrame;
        public static event Action AfterFrame;

        internal static bool Loading => LoadingDepth > 0;
        internal static bool BuildingAssets => AssetDepth > 0;
        public static bool HasQuit { get; private set; }
        public static int FrameCount { get; private set; }

        /** Objects created inside this scope are assets (prefabs): kept out of every scene and sent no message. */
        public static IDisposable AssetScope()
        {
            AssetDepth++;
            return new Scope(() => AssetDepth--);
        }

        /** Objects created inside this scope wake together when it closes, as the objects of a loaded scene do. */
        public static IDisposable LoadingScope()
        {
            int first = SceneObjects.Count;
            LoadingDepth++;
            return new Scope(() =>
            {
                LoadingDepth--;
                if (LoadingDepth == 0)
                {
                    foreach (GameObject go in SceneObjects.Skip(first).Where(g => g && g.transform.parent == null).ToArray())
                    {
                        SendActivation(go, go.activeInHierarchy);
                    }
                }
            });
        }

        /** Defers waking without waking anything at the end: Instantiate wakes its clone itself. */
        internal static IDisposable LoadingScopeQuiet()
        {
            LoadingDepth++;
            return new Scope(() => LoadingDepth--);
        }

        sealed class Scope : IDisposable
        {
            Action OnDispose;

            public Scope(Action onDispose)
            {
                OnDispose = onDispose;
            }

            public void Dispose()
            {
                OnDispose?.Invoke();
                OnDispose = null;
            }
        }

        /** The scene's top-level objects in creation order, for player/'s screen. */
        public static GameObject[] RootObjects => SceneObjects.Where(g => g && g.transform.parent == null).ToArray();

        /** Installs the frame loop's SynchronizationContext on the calling thread, as Unity does on its main thread. */
        public static void Install()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        /** Runs one frame. */
        public static void RunFrame()
        {
            if (HasQuit)
            {
                return;
            }
            Install();
            InputSystem.InputSystem.Update();
            BeforeFrame?.Invoke();
            Context.Drain();
            RunStarts();
            Broadcast("FixedUpdate");
            RunStarts();
            Broadcast("Update");
            StepCoroutines();
            foreach (Animator animator in SceneObjects.SelectMany(g => g.Components.OfType<Animator>()).Where(a => a.isActiveAndEnabled).ToArray())
            {
                animator.Update(Time.deltaTime);
            }
            Broadcast("LateUpdate");
            Context.Drain();
            ProcessDestroys();
            SceneManagement.SceneManager.ProcessLoads();
            AfterFrame?.Invoke();
            FrameCount++;
            Time.Advance();
            if (Application.QuitRequested)
            {
                Quit();
            }
        }

        /** Sends OnApplicationQuit to every script and stops the loop. */
        public static void Quit()
        {
            if (HasQuit)
            {
                return;
            }
            // Only OnApplicationQuit is sent here, and the objects stay in SceneObjects with no
            // OnDisable or OnDestroy after it, whereas a quitting Unity player sends OnDisable and
            // OnDestroy after OnApplicationQuit.
            foreach (GameObject go in SceneObjects.ToArray())
            {
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.Awoken)
                    {
                        Send(mb, "OnApplicationQuit");
                    }
                }
            }
            HasQuit = true;
        }

        /** Forgets every object (it counts as destroyed) and the quit, for a new run in the same process (tests). */
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects)
            {
                go.IsDestroyed = true;
                go.Components.ForEach(c => c.IsDestroyed = true);
            }
            SceneObjects.Clear();
            DestroyQueue.Clear();
            PendingStart.Clear();
            Coroutines.Clear();
            HasQuit = false;
            Application.QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Screen.Reset();
            SceneManagement.SceneManager.Reset();
        }

        static MethodInfo FindMessage(Type type, string method)
        {
            if (Messages.TryGetValue((type, method), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            Messages[(type, method)] = found;
            return found;
        }

        internal static void Send(Object target, string method)
        {
            MethodInfo info = FindMessage(target.GetType(), method);
            if (info == null)
            {
                return;
            }
            try
            {
                object result = info.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(Component component)
        {
            if (component is Behaviour b && !b.IsDestroyed)
            {
                if (!b.Awoken)
                {
                    b.Awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled && !b.EnableSent && !b.IsDestroyed && b.gameObject.activeInHierarchy)
                {
                    b.EnableSent = true;
                    Send(b, "OnEnable");
                    if (!b.Started && !PendingStart.Contains(b))
                    {
                        PendingStart.Add(b);
                    }
                }
            }
        }

        static void Sleep(Component component)
        {
            if (component is Behaviour b && b.EnableSent)
            {
                b.EnableSent = false;
                Send(b, "OnDisable");
            }
        }

        /** Sends Awake/OnEnable (parent before children) or OnDisable through the part of the hierarchy that changed. */
        internal static void SendActivation(GameObject go, bool active)
        {
            if (Loading || go.IsAsset || go.IsDestroyed)
            {
                return;
            }
            if (active && !go.activeInHierarchy || !active && !go.ActiveSelf && go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else
                {
                    Sleep(c);
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.ActiveSelf)
                {
                    SendActivation(child.gameObject, active);
                }
            }
        }

        internal static void SendEnabled(Behaviour b)
        {
            if (Loading || !b.gameObject || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Wake(b);
            }
            else
            {
                Sleep(b);
            }
        }

        internal static void MoveToWorld(GameObject go, bool asset)
        {
            go.IsAsset = asset;
            if (asset)
            {
                SceneObjects.Remove(go);
            }
            else if (!SceneObjects.Contains(go))
            {
                SceneObjects.Add(go);
            }
            foreach (Transform child in go.transform.Children)
            {
                MoveToWorld(child.gameObject, asset);
            }
        }

        static void RunStarts()
        {
            foreach (Behaviour b in PendingStart.ToArray())
            {
                if (b.IsDestroyed || b.Started)
                {
                    PendingStart.Remove(b);
                }
                else if (b.isActiveAndEnabled)
                {
                    b.Started = true;
                    PendingStart.Remove(b);
                    Send(b, "Start");
                }
            }
        }

        static void Broadcast(string method)
        {
            foreach (GameObject go in SceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.Started && mb.enabled && !mb.IsDestroyed && go.activeInHierarchy)
                    {
                        Send(mb, method);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!DestroyQueue.Contains(obj))
            {
                DestroyQueue.Add(obj);
            }
        }

        static void ProcessDestroys()
        {
            while (DestroyQueue.Count > 0)
            {
                Object[] queued = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.Components.ToArray())
                {
                    Sleep(c);
                }
                foreach (Component c in go.Components.ToArray())
                {
                    if (c is Behaviour b && b.Awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                    c.IsDestroyed = true;
                }
                go.transform.ParentTransform?.Children.Remove(go.transform);
                go.transform.ParentTransform = null;
                go.IsDestroyed = true;
                SceneObjects.Remove(go);
            }
            else if (obj is Transform t)
            {
                // In this stub, destroying a Transform destroys its whole GameObject, whereas
                // Unity refuses to destroy a Transform component, logs an error and leaves the
                // object in place.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                Sleep(c);
                if (c is Behaviour b && b.Awoken)
                {
                    Send(b, "OnDestroy");
                }
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
                c.IsDestroyed = true;
                c.gameObject.Components.Remove(c);
            }
            else
            {
                Send(obj, "OnDisable");
                Send(obj, "OnDestroy");
                obj.IsDestroyed = true;
            }
        }

        /** Destroys every scene object not kept by DontDestroyOnLoad (a Single scene load). */
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects.Where(g => g.transform.parent == null && !g.DontDestroy).ToArray())
            {
                DestroyNow(go);
            }
        }

        internal static void StepCoroutine(Coroutine coroutine)
        {
            if (!Coroutines.Contains(coroutine))
            {
                Coroutines.Add(coroutine);
            }
            coroutine.Waiting = null;
            while (!coroutine.Finished)
            {
                // A coroutine whose owner is destroyed or inactive ends silently, also on the
                // first step made by StartCoroutine, whereas Unity will not start a coroutine on
                // an inactive object and logs an error.
                if (!coroutine.Owner || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    Finish(coroutine);
                    return;
                }
                IEnumerator top = coroutine.Routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (!more)
                {
                    coroutine.Routines.Pop();
                    if (coroutine.Routines.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    coroutine.Routines.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    coroutine.Waiting = Time.time + wait.Seconds - 0.0001f;
                }
                else
                {
                    coroutine.Waiting = current;
                }
                coroutine.SteppedFrame = FrameCount;
                return;
            }
        }

        static void Finish(Coroutine coroutine)
        {
            coroutine.Finished = true;
            coroutine.Owner?.Coroutines.Remove(coroutine);
            Coroutines.Remove(coroutine);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.Finished)
                {
                    Coroutines.Remove(c);
                    continue;
                }
                if (c.SteppedFrame == FrameCount && !(c.Waiting is float))
                {
                    continue;
                }
                bool ready = c.Waiting switch
                {
                    float until => Time.time >= until,
                    Coroutine other => other.Finished,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready)
                {
                    StepCoroutine(c);
                }
            }
        }

        sealed class FrameSynchronizationContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                // The callback runs at once on the calling thread, whereas Unity's main-thread
                // context, when Send comes from another thread, queues the callback and blocks
                // until the main thread has run it.
                d(state);
            }

            public void Drain()
            {
                int count = Queue.Count;
                while (count-- > 0 && Queue.TryDequeue(out (SendOrPostCallback, object) item))
                {
                    try
                    {
                        item.Item1(item.Item2);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
