// Stand-in for UnityEngine (Unity's engine): ScriptableObject; CreateInstance and Instantiate call Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type throws here, whereas Unity logs an error and returns null.
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Awaken(instance);
            return instance;
        }

        internal static void Awaken(ScriptableObject instance)
        {
            Engine.Send(instance, "Awake");
            Engine.Send(instance, "OnEnable");
        }
    }
}
