// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool keepOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public bool activeSelf { get { return activeSelfField; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform) if (!t.owner.activeSelfField) return false;
                return true;
            }
        }

        /// <summary>Old name: reads activeInHierarchy, writes SetActive.</summary>
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return AddComponentInternal(componentType, true); }

        internal Component AddComponentInternal(Type type, bool enabled)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is Behaviour b)
            {
                b.enabledField = enabled;
                EngineLoop.behaviours.Add(b);
                EngineLoop.toStart.Add(b);
                if (activeInHierarchy) EngineLoop.Enliven(b);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }
        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

        /// <summary>Self first, then the children depth first; only active objects.</summary>
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            var own = GetComponent(type);
            if (!ReferenceEquals(own, null)) return own;
            foreach (var child in transform.children)
            {
                var found = child.owner.GetComponentInChildren(type);
                if (!ReferenceEquals(found, null)) return found;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.FindAll(type.IsInstanceOfType));
            foreach (var child in transform.children) child.owner.Collect(type, includeInactive, found);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        /// <summary>Calls the method of that name (0 or 1 parameter) on every script of this active object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (var c in components.ToArray())
                {
                    var m = c.destroyed ? null : EngineLoop.FindMethod(c.GetType(), methodName, 1);
                    if (m == null) continue;
                    received = true;
                    EngineLoop.Invoke(m, c, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>The first active object with that name.</summary>
        public static GameObject Find(string name)
        {
            // A name containing '/' is compared whole here, so this stub never walks the hierarchy
            // as a path the way Unity's GameObject.Find does; only an object whose own name holds
            // the slash matches.
            foreach (var g in EngineLoop.objects) if (g.name == name && !g.destroyed && g.activeInHierarchy) return g;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here (and null from FindWithTag),
            // unlike Unity, which throws a UnityException for an undefined tag; in this stub any
            // string counts as a tag.
            return EngineLoop.objects.FindAll(g => g.tag == tag && !g.destroyed && g.activeInHierarchy).ToArray();
        }

        public static GameObject FindWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public Renderer renderer { get { return owner.renderer; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return owner.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
    }

    /// <summary>
    /// Position, scale and angles of an object. Only the position is inherited from the parent
    /// (world position = parent's world position + localPosition); scale and angles are local.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// In this stub eulerAngles is simply the local angles; in Unity it is the world rotation
        /// and differs from localEulerAngles once a parent is rotated.
        /// </summary>
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (ReferenceEquals(value, parentTransform)) return;
                for (var t = value; t != null; t = t.parentTransform) if (ReferenceEquals(t, this)) return;
                var world = position;
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                position = world;
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, unlike Unity,
        /// which throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name ("a/b" walks down).</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>Makes an object visible; its bounds are the transform's position and scale.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
    }
}
