// Stand-in for the Orthello 2D framework: OT, the manager (prototype copies, pooling, input delivery, screen/world points).
using System.Collections.Generic;
using UnityEngine;

public class OT : MonoBehaviour
{
    private static readonly Dictionary<string, GameObject> prototypes = new Dictionary<string, GameObject>();
    private static readonly Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

    /// <summary>When true, DestroyObject parks copies of prototypes for CreateObject to reuse.</summary>
    public static bool objectPooling;
    public static float fps;
    private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    private double lastUpdate = -1;

    /// <summary>Host API: registers an inactive template under its name for CreateObject/CreateSprite.</summary>
    public static void AddPrototype(GameObject proto)
    {
        prototypes[proto.name] = proto;
    }

    /// <summary>Host API: world = screen - (240, 400), origin at the screen centre, 1 unit = 1 pixel.</summary>
    public static Vector2 ScreenToWorld(Vector3 screen)
    {
        return new Vector2(screen.x - 240f, screen.y - 400f);
    }

    public static Vector3 WorldToScreen(Vector2 world)
    {
        return new Vector3(world.x + 240f, world.y + 400f, 0f);
    }

    /// <summary>An active copy of the prototype, taken from the pool first when pooling.</summary>
    public static GameObject CreateObject(string name)
    {
        List<GameObject> free;
        if (objectPooling && pool.TryGetValue(name, out free))
        {
            free.RemoveAll(g => g == null);
            if (free.Count > 0)
            {
                var pooled = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                pooled.SetActive(true);
                return pooled;
            }
        }
        var copy = Copy(name);
        copy.SetActive(true);
        return copy;
    }

    public static OTSprite CreateSprite(string name)
    {
        return CreateObject(name).GetComponent<OTSprite>();
    }

    /// <summary>Makes count inactive copies of the prototype and keeps them in the pool.</summary>
    public static void PreFabricate(string name, int count)
    {
        for (int i = 0; i < count; i++)
            Park(Copy(name));
    }

    public static void DestroyObject(OTObject o)
    {
        if (o != null)
            DestroyObject(o.gameObject);
    }

    public static void DestroyObject(GameObject g)
    {
        if (g == null)
            return;
        if (objectPooling && prototypes.ContainsKey(g.name))
            Park(g);
        else
            Destroy(g);
    }

    /// <summary>The first active object with that name that has an OTObject.</summary>
    public static OTObject ObjectByName(string name)
    {
        foreach (var g in EngineLoop.Objects)
        {
            if (g.name != name || !g.activeInHierarchy)
                continue;
            var o = g.GetComponent<OTObject>();
            if (o != null)
                return o;
        }
        return null;
    }

    /// <summary>True when the pointer is inside the object's rectangle.</summary>
    public static bool Over(OTObject o)
    {
        return o != null && Contains(o, ScreenToWorld(Input.mousePosition));
    }

    private static bool Contains(OTObject o, Vector2 point)
    {
        Vector2 p = o.position, s = o.size;
        return Mathf.Abs(point.x - p.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(point.y - p.y) <= Mathf.Abs(s.y) / 2f;
    }

    private static GameObject Copy(string name)
    {
        var proto = prototypes[name];
        var copy = (GameObject)Instantiate(proto);
        copy.name = proto.name;
        copy.SetActive(false);
        return copy;
    }

    private static void Park(GameObject g)
    {
        g.SetActive(false);
        List<GameObject> free;
        if (!pool.TryGetValue(g.name, out free))
            pool[g.name] = free = new List<GameObject>();
        if (!free.Contains(g))
            free.Add(g);
    }

    /// <summary>
    /// Measures fps from the real time between its updates and, while mouse button 0 goes down, is
    /// held or goes up, gives the input to the topmost (lowest depth) visible, input-registered,
    /// active object under the pointer.
    /// </summary>
    void Update()
    {
        double now = clock.Elapsed.TotalSeconds, delta = now - lastUpdate;
        if (lastUpdate >= 0 && delta > 0)
            fps = fps > 0f ? fps * 0.9f + 0.1f / (float)delta : 1f / (float)delta;
        lastUpdate = now;

        if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            return;
        Vector2 point = ScreenToWorld(Input.mousePosition);
        OTObject top = null;
        foreach (var g in EngineLoop.Objects)
        {
            if (!g.activeInHierarchy)
                continue;
            foreach (var o in g.GetComponents<OTObject>())
            {
                if (o.registerInput && o.visible && Contains(o, point) && (top == null || o.depth < top.depth))
                    top = o;
            }
        }
        if (top != null && top.onInput != null)
            top.onInput(top);
    }

    /// <summary>The scene's prototypes and pool go with its OT.</summary>
    void OnDestroy()
    {
        prototypes.Clear();
        pool.Clear();
        objectPooling = false;
    }
}
