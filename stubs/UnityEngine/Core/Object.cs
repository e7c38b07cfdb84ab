// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int _lastId;
        int _id = ++_lastId;
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : _name; }
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_lastId;
            return copy;
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        public override int GetHashCode() { return _id; }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original) { return Scene.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Scene.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Scene.Clone(original, null, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { if (obj) Scene.DestroyLater(obj, t); }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DestroyImmediate(Object obj) { if (obj) Scene.DestroyNow(obj); }

        /// <summary>
        /// The flag is ignored in this stub, unlike Unity, where it must be true before an asset
        /// can be destroyed.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        // An array of the type asked for, as the engine returns it (callers cast it to that type's array).
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Scene.FindAll(type, false);
            var array = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(array);
            return array;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Scene.FindAll(typeof(T), false).ConvertAll(o => (T)o).ToArray(); }
    }
}
