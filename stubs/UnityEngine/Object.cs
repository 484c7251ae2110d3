// Stand-in for UnityEngine (Unity's engine): the Object model, with Unity's null semantics and Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int NextInstanceId = 1;
        readonly int InstanceId = NextInstanceId++;
        internal bool IsDestroyed;
        string ObjectName;

        public string name
        {
            get { return ObjectName ?? GetType().Name; }
            set { ObjectName = value; }
        }

        public int GetInstanceID()
        {
            return InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && IsDestroyed;
        }

        public override int GetHashCode()
        {
            return InstanceId;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.IsDestroyed;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (obj)
            {
                // The delay is not passed on here, while Unity destroys the object only after that
                // many seconds.
                Engine.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.DontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            // instantiateInWorldSpace is ignored here, while Unity keeps the world position when
            // it is true and the original's local values under the new parent when it is false.
            return (T)Cloner.Instantiate(original, parent, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null, null);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false).FirstOrDefault();
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.SceneObjects.ToArray())
            {
                if (!go || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.Components)
                {
                    if (c is T t && c)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
