// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop the host drives: scene loading, one frame per Step, and the bookkeeping of
    /// objects, scripts, coroutines and pending destroys behind it.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Builds a scene's objects; registered by the host.</summary>
        public static Action<string> SceneLoader;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Behaviour> toStart = new List<Behaviour>();
        internal static readonly List<Behaviour> toAwake = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> toDestroy = new List<KeyValuePair<Object, double>>();
        internal static int hold;
        internal static string pendingLevel;

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>All live objects in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        /// <summary>
        /// Destroys every object not kept with DontDestroyOnLoad, then lets SceneLoader build the
        /// scene; the new objects' Awake/OnEnable run after the loader returns (fields set first).
        /// </summary>
        public static void LoadScene(string name)
        {
            pendingLevel = null;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentTransform == null && !g.keepOnLoad) DestroyNow(g);
            Application.loadedLevelName = name;
            Console.Out.WriteLine("scene: " + name);
            hold++;
            try
            {
                SceneLoader?.Invoke(name);
            }
            finally
            {
                Release();
            }
        }

        /// <summary>One frame: time, Start, Update, coroutines, LateUpdate, OnGUI, destroys, level load, quit.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            // Unlike Unity's frame, no FixedUpdate, physics or rendering pass runs here.
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.real += deltaTime;

            for (int i = 0; i < toStart.Count; i++)
            {
                var b = toStart[i];
                if (b.destroyed) { toStart.RemoveAt(i--); continue; }
                if (!b.awoken || !b.enabledField || !b.gameObject.activeInHierarchy) continue;
                toStart.RemoveAt(i--);
                b.started = true;
                if (Call(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
            }

            CallAll("Update");
            ResumeCoroutines();
            CallAll("LateUpdate");

            // The OnGUI passes are one KeyDown per key pressed this frame, then one Repaint. Unity
            // also sends Layout events before each, which never come here.
            foreach (var key in Input.keysThisFrame.ToArray())
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = key };
                GUI.BeginPass(false);
                CallAll("OnGUI");
            }
            Event.current = new Event { type = EventType.Repaint };
            GUI.BeginPass(true);
            CallAll("OnGUI");
            GUI.EndRepaint();

            for (int i = 0; i < toDestroy.Count; i++)
            {
                if (toDestroy[i].Value > Time.now) continue;
                var o = toDestroy[i].Key;
                toDestroy.RemoveAt(i--);
                DestroyNow(o);
            }

            if (pendingLevel != null) LoadScene(pendingLevel);
            Input.EndFrame();
            GUI.EndFrame();
            Application.EndFrame();
        }

        /// <summary>Destroys everything (kept objects too) and clears the engine's static state.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parentTransform == null) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            toStart.Clear();
            toAwake.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            hold = 0;
            pendingLevel = null;
            Application.quitPending = false;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Event.current = new Event { type = EventType.Repaint };
            Application.loadedLevelName = "";
        }

        static void CallAll(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.started && b.enabledField && b.gameObject.activeInHierarchy) Call(b, method);
        }

        // ---- lifecycle ----

        /// <summary>The behaviour's object became active (or it was added to an active one).</summary>
        internal static void Enliven(Behaviour b)
        {
            if (b.awoken)
            {
                if (b.enabledField) Call(b, "OnEnable");
                return;
            }
            if (hold > 0)
            {
                toAwake.Add(b);
                return;
            }
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabledField && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Release()
        {
            if (--hold > 0) return;
            for (int i = 0; i < toAwake.Count; i++)
            {
                var b = toAwake[i];
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Enliven(b);
            }
            toAwake.Clear();
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (nowActive) Enliven(b);
                else
                {
                    if (b.awoken && b.enabledField) Call(b, "OnDisable");
                    if (b is MonoBehaviour m) m.StopAllCoroutines();
                }
            }
            foreach (var child in g.transform.children.ToArray())
                if (child.owner.activeSelfField) ActiveChanged(child.owner, nowActive);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Gather(g, all);
                foreach (var x in all)
                    if (x.activeInHierarchy)
                        foreach (var c in x.components.ToArray())
                            if (c is Behaviour b && b.awoken && b.enabledField && !b.destroyed) Call(b, "OnDisable");
                foreach (var x in all)
                    foreach (var c in x.components.ToArray())
                        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                var parent = g.transform.parentTransform;
                if (!ReferenceEquals(parent, null)) parent.children.Remove(g.transform);
                foreach (var x in all)
                {
                    foreach (var c in x.components) Forget(c);
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (o is Component c)
            {
                // Destroying a Transform is ignored silently here; Unity logs an error for it.
                if (c is Transform) return;
                if (c is Behaviour b)
                {
                    if (b.awoken && b.enabledField && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else o.destroyed = true;
        }

        static void Gather(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var child in g.transform.children) Gather(child.owner, all);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
                if (b is MonoBehaviour m) m.StopAllCoroutines();
            }
        }

        /// <summary>A method by name on the type or its bases (up to MonoBehaviour), with at most maxParams parameters.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            var key = (type, name, maxParams);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && typeof(MonoBehaviour).IsAssignableFrom(t); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams) { found = m; break; }
                }
            }
            return methods[key] = found;
        }

        internal static object Call(Behaviour b, string method)
        {
            var m = FindMethod(b.GetType(), method, 0);
            return m == null ? null : Invoke(m, b, null);
        }

        /// <summary>Runs a script method; like the engine, an exception is logged and the frame goes on.</summary>
        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitingForChild = false;
            c.www = null;
            c.resumeAt = 0;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.stopped) return;
            if (!more)
            {
                c.done = true;
                if (c.waiters != null)
                    foreach (var w in c.waiters)
                        if (!w.stopped && !w.done && !w.owner.destroyed) Advance(w);
                return;
            }
            // Any other yielded value, null and WaitForEndOfFrame alike, resumes on the next
            // frame's coroutine pass after Update. Unity resumes WaitForEndOfFrame at the end of
            // the same frame.
            switch (c.routine.Current)
            {
                case WaitForSeconds wait:
                    c.resumeAt = Time.now + wait.seconds;
                    break;
                case Coroutine child when !child.done:
                    (child.waiters ?? (child.waiters = new List<Coroutine>())).Add(c);
                    c.waitingForChild = true;
                    break;
                case WWW www:
                    c.www = www;
                    break;
            }
        }

        static void ResumeCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.stopped) continue;
                if (c.owner.destroyed) { c.stopped = true; continue; }
                if (c.waitingForChild || c.lastFrame == Time.frameCount) continue;
                if (c.www != null && !c.www.isDone) continue;
                if (Time.now < c.resumeAt) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
        }
    }
}
