// Stand-in for UnityEngine (Unity's engine): GameObject with its components in order, activation and the messages it sends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Components are kept in order with the Transform (or the RectTransform that replaces it) at
    /// index 0. The object joins Engine's scene list unless it is built as an asset, and
    /// activeInHierarchy is found by walking up the parents. SetActive and AddComponent call Engine
    /// only when the effective activity changes, or when a component is added to an active object
    /// outside a loading scope.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        internal bool DontDestroy;
        /** A prefab or other asset: never in a scene, never sent messages. */
        internal bool IsAsset;
        /** The scene that built it, for UnloadSceneAsync. */
        internal string SceneName;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Engine.BuildingAssets)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            transform = new Transform();
            transform.Attach(this);
            Components.Add(transform);
            if (!asset)
            {
                Engine.SceneObjects.Add(this);
            }
        }

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || IsAsset)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.ParentTransform)
                {
                    if (!t.gameObject.ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.SendActivation(this, isActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            if (component is RectTransform rect)
            {
                transform.ReplaceWith(rect);
                Components[0] = rect;
                transform = rect;
                return rect;
            }
            Components.Add(component);
            if (activeInHierarchy && !Engine.Loading)
            {
                Engine.Wake(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T t && c)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(c => c).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(transform, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.ActiveSelf)
            {
                return;
            }
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.Children.ToArray())
            {
                CollectInChildren(child, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.ParentTransform)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public bool CompareTag(string tagName)
        {
            // This stub only compares the strings, so an undefined tag simply gives false, whereas
            // Unity reports an error for a tag that is not defined in the project.
            return tag == tagName;
        }
    }
}
