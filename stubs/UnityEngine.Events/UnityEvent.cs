// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with its persistent calls (the listeners the
// editor wires: a target object, a method name and an optional argument, copied and remapped by Instantiate) and the
// listeners added at run time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string MethodName;
        /** Set when the editor gave the call a fixed argument; otherwise the event's own arguments are passed. */
        public bool HasArgument;
        public int IntArgument;
        public float FloatArgument;
        public string StringArgument;
        public bool BoolArgument;
        public Object ObjectArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (!Target)
            {
                return;
            }
            MethodInfo[] candidates = Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == MethodName).ToArray();
            foreach (MethodInfo method in candidates)
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] args;
                if (HasArgument && parameters.Length == 1)
                {
                    Type p = parameters[0].ParameterType;
                    args = new[] { p == typeof(int) ? IntArgument : p == typeof(float) ? FloatArgument : p == typeof(string) ? StringArgument : p == typeof(bool) ? BoolArgument : (object)ObjectArgument };
                }
                else if (!HasArgument && parameters.Length == eventArgs.Length)
                {
                    args = eventArgs;
                }
                else
                {
                    continue;
                }
                try
                {
                    method.Invoke(Target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            Debug.LogWarning("UnityEvent: no method " + MethodName + " on " + Target.name);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> PersistentCalls = new List<PersistentCall>();

        /** Stand-in only: what the editor does when a listener is wired in the inspector. */
        public PersistentCall AddPersistentListener(Object target, string methodName)
        {
            PersistentCall call = new PersistentCall { Target = target, MethodName = methodName };
            PersistentCalls.Add(call);
            return call;
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> Listeners = new List<UnityAction>();

        /// <summary>
        /// There is no RemoveListener or RemoveAllListeners here, unlike UnityEvent, which has
        /// both, so run-time listeners stay for the event's life.
        /// </summary>
        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction listener in Listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> listener in Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
