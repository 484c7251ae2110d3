// Stand-in for UnityEngine (Unity's engine): Instantiate. It clones a prefab's hierarchy and its serialized fields as
// Unity's serializer would: references inside the clone point at the clone's own objects, [Serializable] classes and
// arrays are deep-copied, assets outside stay shared; then the clone wakes (Awake, OnEnable), parent first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };

        public static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject so)
            {
                return CloneScriptableObject(so);
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            using (Engine.LoadingScopeQuiet())
            {
                clone = CloneHierarchy(source, null, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map, 0);
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    clone.transform.rotation = rotation.Value;
                }
            }
            if (!Engine.Loading)
            {
                Engine.SendActivation(clone, true);
            }
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, Engine.BuildingAssets || (parent != null && parent.gameObject.IsAsset));
            go.ActiveSelf = source.ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            foreach (Component c in source.Components)
            {
                Component copy;
                if (c is Transform t)
                {
                    if (t is RectTransform)
                    {
                        go.AddComponent<RectTransform>();
                    }
                    copy = go.transform;
                    CopyFields(t, copy, map, 0);
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localRotation = t.localRotation;
                    copy.transform.localScale = t.localScale;
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(go);
                    go.Components.Add(copy);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).SetEnabledQuiet(b.enabled);
                    }
                }
                map[c] = copy;
            }
            if (parent != null)
            {
                go.transform.ParentTransform = parent;
                parent.Children.Add(go.transform);
            }
            foreach (Transform child in source.transform.Children)
            {
                CloneHierarchy(child.gameObject, go.transform, map);
            }
            return go;
        }

        static ScriptableObject CloneScriptableObject(ScriptableObject original)
        {
            ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            ScriptableObject.Awaken(copy);
            return copy;
        }

        /** The fields Unity serializes: public or [SerializeField], not static, not [NonSerialized]; stand-in types keep all of theirs. */
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && !EngineBases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !standIn)
                    {
                        continue;
                    }
                    if (standIn || f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)))
                    {
                        fields.Add(f);
                    }
                }
            }
            cached = fields.ToArray();
            FieldCache[type] = cached;
            return cached;
        }

        /** As Unity's serializer: the parameterless constructor when there is one, else no constructor at all. */
        static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = CopyValue(f.GetValue(from), f.FieldType, map, depth + 1, f.IsDefined(typeof(SerializeReference)));
                if (!ReferenceEquals(value, Skip))
                {
                    f.SetValue(to, value);
                }
            }
        }

        static bool IsSerializableClass(Type type)
        {
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            string ns = type.Namespace ?? "";
            return !ns.StartsWith("System", StringComparison.Ordinal);
        }

        static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth, bool byReference)
        {
            // A null stays null in this stub, whereas Unity's serializer gives a null field of a
            // [Serializable] class type, outside [SerializeReference], a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (depth > 10 || value is Delegate)
            {
                return Skip;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), type.GetElementType(), map, depth + 1, byReference);
                    // An element type this stub skips leaves a null slot in the copied array;
                    // Unity does not serialize such an array at all, so there the clone keeps the
                    // array its own constructor made.
                    copy.SetValue(ReferenceEquals(element, Skip) ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object copied = CopyValue(element, type.GetGenericArguments()[0], map, depth + 1, byReference);
                    // As with arrays, a skipped element type gives null entries here, where Unity
                    // leaves such a list unserialized.
                    list.Add(ReferenceEquals(copied, Skip) ? null : copied);
                }
                return list;
            }
            if (byReference && map.TryGetValue(value, out object shared))
            {
                return shared;
            }
            // Here a [Serializable] IDictionary class outside System gets its entries copied
            // through its indexer; Unity serializes no dictionary entries, only such a class's
            // serialized fields.
            if (value is IDictionary dictionary && IsSerializableClass(type))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type, true);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[CopyValue(entry.Key, null, map, depth + 1, byReference)] = CopyValue(entry.Value, null, map, depth + 1, byReference);
                }
                return copy;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == typeof(Object).Assembly && type.Namespace == "UnityEngine" || !IsSerializableClass(type))
                {
                    return value;
                }
                object boxed = value;
                CopyFields(value, boxed, map, depth);
                return boxed;
            }
            if (!IsSerializableClass(type) && !byReference)
            {
                return Skip;
            }
            object instance = NewInstance(type);
            if (byReference)
            {
                map[value] = instance;
            }
            CopyFields(value, instance, map, depth);
            return instance;
        }
    }
}
