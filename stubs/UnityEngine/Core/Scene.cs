// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UnityPlayer")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    // The engine's side of the loaded scene: its objects, the messages it sends them by name, delayed
    // destruction and invokes, and the frame the player runs.
    internal static class Scene
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour target;
            internal string method;
            internal float time;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        // A method of that name as the engine finds it: the most derived one, of any access, with no
        // parameter or (when an argument is given) one that takes it.
        static MethodInfo Method(Type type, string name, Type argument)
        {
            var key = (type, name, argument);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo bare = null;
            for (Type t = type; t != null && found == null && bare == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) bare = bare ?? m;
                    else if (ps.Length == 1 && argument != null && ps[0].ParameterType.IsAssignableFrom(argument)) found = found ?? m;
                }
            found = found ?? bare;
            methods[key] = found;
            return found;
        }

        // Calls the message on the script if it has it; an exception is logged, and the loop goes on.
        internal static object Call(object target, string name, object argument = null)
        {
            MethodInfo m = Method(target.GetType(), name, argument?.GetType());
            return m == null ? null : Invoke(target, m, argument);
        }

        internal static bool Send(MonoBehaviour target, string name, object argument)
        {
            MethodInfo m = Method(target.GetType(), name, argument?.GetType());
            if (m == null) return false;
            Invoke(target, m, argument);
            return true;
        }

        static object Invoke(object target, MethodInfo m, object argument)
        {
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { argument };
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Added(MonoBehaviour b)
        {
            behaviours.Add(b);
            Refresh(b);
        }

        // Brings the scripts of the object and its children up to date with their activity: Awake the first
        // time one is active, then OnEnable or OnDisable as its enabled state in the scene changes.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b) Refresh(b);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
                if (b.destroyed) return;
                active = b.gameObject.activeInHierarchy;
            }
            if (!active) Coroutines.Stop(b, c => true);
            bool live = active && b.enabled;
            if (live == b.live) return;
            b.live = live;
            Call(b, live ? "OnEnable" : "OnDisable");
        }

        internal static void Invoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new Invocation { target = target, method = method, time = Time.time + time });
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.GetComponents(type));
            }
            return found;
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            // Keyed by the objects themselves: two values that compare equal (two handlers of one method) are two copies.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.Copy();
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObject(source, map, pairs);
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);
            foreach (var pair in pairs)
                if (pair.Value is MonoBehaviour b) behaviours.Add(b);
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            clone.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        // Copies the object and its children, inactive until they are all there, with their components;
        // their fields are copied after.
        static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var clone = new GameObject(source.name);
            clone.SetActive(false);
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            Transform st = source.transform, ct = clone.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                if (c is Behaviour sb) ((Behaviour)copy).enabled = sb.enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children)
            {
                GameObject childClone = CloneObject(child.gameObject, map, pairs);
                childClone.transform.SetParent(ct, false);
                childClone.SetActive(child.gameObject.activeSelf);
            }
            return clone;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        // The engine's own components keep all their state; of the game's classes, the fields the engine
        // serializes: public or marked SerializeField, neither readonly nor NonSerialized, of a type it can store.
        static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            map[source] = copy;
            for (Type t = source.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || Serialized(f) && Storable(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(source), map));
            }
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsPublic) return true;
            foreach (CustomAttributeData a in f.CustomAttributes)
                if (a.AttributeType.Name == "SerializeField") return true;
            return false;
        }

        internal static bool Storable(Type t)
        {
            if (t.IsArray) return Storable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract && !typeof(Object).IsAssignableFrom(t)) return false;
            // Every value type counts as storable here, and the recursion on arrays and lists lets
            // jagged arrays and nested lists through, so all of these are copied. Unity's
            // serializer stores none of these: a struct needs Serializable, and nested arrays and
            // lists are not stored at all.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Objects of the copied tree map to their copies; arrays, lists and the game's serializable classes are
        // copied; other values are shared.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            // The map holds every serializable instance already copied, so one instance reached
            // through two fields becomes one shared copy in the clone. Unity serializes such
            // classes inline, which gives two separate copies.
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            Type type = value.GetType();
            if (type.Assembly == typeof(object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object instance = New(type);
            CopyFields(value, instance, map);
            return instance;
        }

        // A serialized value: a class with no parameterless constructor is made without one, as the engine makes it.
        internal static object New(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.live)
                        {
                            b.live = false;
                            Call(b, "OnDisable");
                        }
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour b) Remove(b);
                go.transform.parent?.children.Remove(go.transform);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (obj is MonoBehaviour mb)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
                Remove(mb);
            }
            if (obj is Component component) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        static void Remove(MonoBehaviour b)
        {
            Coroutines.Stop(b, c => true);
            invokes.RemoveAll(i => i.target == b);
            behaviours.Remove(b);
            if (b.awoken) Call(b, "OnDestroy");
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, tree);
        }

        // One frame of the engine's loop.
        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (b.live && !b.started && !b.destroyed)
                    {
                        any = true;
                        b.started = true;
                        if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                    }
            }
            // FixedUpdate runs exactly once per frame in this stub, unlike Unity, which runs it
            // zero or more times a frame to keep to the fixed timestep.
            Send("FixedUpdate");
            Coroutines.Resume(c => c.waitFor is WaitForFixedUpdate && c.waitFrame < Time.frameCount);
            Send("Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Remove(i)) continue;
                Call(i.target, i.method);
            }
            Coroutines.Resume(Coroutines.DueAfterUpdate);
            Send("LateUpdate");
            foreach (var pair in doomed.ToArray())
                if (pair.Value <= Time.time)
                {
                    doomed.Remove(pair);
                    DestroyNow(pair.Key);
                }
            Coroutines.Resume(c => c.waitFor is WaitForEndOfFrame);
            Application.LoadPending();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && b.started && !b.destroyed) Call(b, message);
        }

        // Sends a message to every script in the scene, as the engine does for the application's messages.
        internal static void Broadcast(string message, object argument = null)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && !b.destroyed) Call(b, message, argument);
        }

        // Clears the scene for the next level: every object not kept by DontDestroyOnLoad goes.
        internal static void Unload()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
        }
    }
}
