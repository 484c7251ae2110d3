// Stand-in for UnityEngine (Unity's engine): Component, Behaviour and MonoBehaviour with coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every component lookup, tag check and the gameObject and transform properties are forwarded
    /// to the GameObject set by Attach. Behaviour keeps the enabled flag and the lifecycle marks
    /// that Engine sets, and it passes each change of enabled to Engine.SendEnabled. MonoBehaviour
    /// keeps its running coroutines, and StartCoroutine has Engine step a new one at once. The
    /// yield instructions here are the values Engine checks before it resumes a coroutine.
    /// </summary>
    public class Component : Object
    {
        GameObject Owner;

        internal void Attach(GameObject owner)
        {
            Owner = owner;
            name = owner.name;
        }

        public GameObject gameObject => Owner;
        public Transform transform => Owner.transform;

        public T GetComponent<T>() => Owner.GetComponent<T>();
        public Component GetComponent(Type type) => Owner.GetComponent(type);
        public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => Owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => Owner.GetComponentInParent<T>();
        public bool CompareTag(string tagName) => Owner.CompareTag(tagName);
    }

    public class Behaviour : Component
    {
        bool Enabled = true;
        internal bool Awoken;
        internal bool Started;
        internal bool EnableSent;

        public bool enabled
        {
            get { return Enabled; }
            set
            {
                if (Enabled == value)
                {
                    return;
                }
                Enabled = value;
                Engine.SendEnabled(this);
            }
        }

        internal void SetEnabledQuiet(bool value)
        {
            Enabled = value;
        }

        public bool isActiveAndEnabled => Enabled && gameObject != null && gameObject.activeInHierarchy && Awoken;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal readonly MonoBehaviour Owner;
        internal object Waiting;
        internal int SteppedFrame = -1;
        internal bool Finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routines.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            Engine.StepCoroutine(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Finished = true;
                Coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.RemoveAll(c => c.Routines.Contains(routine));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutines)
            {
                c.Finished = true;
            }
            Coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float EndTime;

        public WaitForSecondsRealtime(float time)
        {
            EndTime = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < EndTime;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            Predicate = predicate;
        }

        public override bool keepWaiting => !Predicate();
    }

    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            Predicate = predicate;
        }

        public override bool keepWaiting => Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
