// Stands in for the Unity engine (UnityEngine): see README.md.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static ScriptableObject Create(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Scene.Call(instance, "Awake");
            Scene.Call(instance, "OnEnable");
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Create(typeof(T)); }
    }
}
