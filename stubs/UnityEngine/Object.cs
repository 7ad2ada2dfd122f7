// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed object compares equal to null.</summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        /// <summary>
        /// Compares references only, so a destroyed object does not equal null through Equals here,
        /// unlike Unity, whose Equals treats a destroyed object as equal to null as its == operator
        /// does.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Takes effect at the end of the frame (or t seconds of game time later).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj)) EngineLoop.toDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
        }

        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (!ReferenceEquals(g, null)) g.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject g) return Clone(g, null);
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Clone(c.gameObject, map);
                return (Object)map[c];
            }
            var copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>
        /// Copies the hierarchy and every component's fields (references into the copied hierarchy
        /// point at the copies, lists and arrays are copied shallowly, delegates are not copied);
        /// Awake runs on the copies once all fields are in place.
        /// </summary>
        static GameObject Clone(GameObject root, Dictionary<object, object> map)
        {
            map = map ?? new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineLoop.hold++;
            try
            {
                var copy = CopyObject(root, null, map);
                copy.name = root.name + "(Clone)";
                copy.transform.localPosition = root.transform.position;
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
                return copy;
            }
            finally
            {
                EngineLoop.Release();
            }
        }

        static GameObject CopyObject(GameObject orig, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(orig.name);
            g.tag = orig.tag;
            g.activeSelfField = orig.activeSelfField;
            var t = g.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
            }
            t.localPosition = orig.transform.localPosition;
            t.localScale = orig.transform.localScale;
            t.localEulerAngles = orig.transform.localEulerAngles;
            map[orig] = g;
            map[orig.transform] = t;
            foreach (var c in orig.components)
            {
                if (c is Transform) continue;
                var b = c as Behaviour;
                var cc = g.AddComponentInternal(c.GetType(), b == null || b.enabledField);
                map[c] = cc;
            }
            foreach (var child in orig.transform.children.ToArray()) CopyObject(child.gameObject, t, map);
            return g;
        }

        static readonly Type[] engineBases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object) };

        /// <summary>
        /// Copies every instance field not marked NonSerialized, private ones included, unlike
        /// Unity, which copies only public fields and fields marked SerializeField.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); Array.IndexOf(engineBases, type) < 0; type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped)) return mapped;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Other values, including instances of plain serializable classes, end up shared
            // between original and copy, unlike Unity, which gives the copy its own instances of
            // them.
            return value;
        }

        static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            foreach (var g in EngineLoop.objects.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                yield return g;
                foreach (var c in g.components.ToArray()) yield return c;
            }
        }

        static Object[] Typed(Type type, List<Object> found)
        {
            var array = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
            found.CopyTo(array);
            return array;
        }

        static Object[] FindAll(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (var o in SceneObjects(includeInactive)) if (type.IsInstanceOfType(o)) found.Add(o);
            return Typed(type, found);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in SceneObjects(false)) if (type.IsInstanceOfType(o)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() { return (T)(object)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return FindAll(type, false); }
        public static T[] FindObjectsOfType<T>() { return Array.ConvertAll(FindAll(typeof(T), false), o => (T)(object)o); }
        /// <summary>
        /// Only adds inactive scene objects, unlike Unity, which also returns loaded assets such as
        /// prefabs.
        /// </summary>
        public static Object[] FindObjectsOfTypeIncludingAssets(Type type) { return FindAll(type, true); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
