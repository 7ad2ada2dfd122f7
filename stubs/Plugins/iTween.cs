// Stand-in for iTween: Hash, MoveTo/MoveFrom, ScaleTo/ScaleFrom, RotateTo and FadeTo, run frame by frame on the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    /// <summary>
    /// Only four curves exist here, where iTween has many more. A name this enum lacks, such as
    /// easeOutBack, fails Enum.TryParse, which leaves the ease linear.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad }

    internal enum Kind { Move, Scale, Rotate, Fade }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
    /// <summary>Tweens the alpha of every OTObject on the target and its children to "alpha".</summary>
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false); }

    /// <summary>A new tween replaces a running one of the same kind on the same object.</summary>
    private static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
    {
        var runner = target.GetComponent<Runner>();
        if (runner == null)
            runner = target.AddComponent<Runner>();
        runner.tweens.RemoveAll(t => t.kind == kind);
        runner.tweens.Add(new Tween(target, args, kind, from));
    }

    /// <summary>The hidden component that advances the tweens of its object with Time.deltaTime.</summary>
    public class Runner : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (tweens.Contains(t) && t.Step(Time.deltaTime))
                {
                    tweens.Remove(t);
                    t.Complete();
                }
            }
        }
    }

    internal class Tween
    {
        public readonly Kind kind;
        private readonly GameObject target;
        private readonly Hashtable args;
        private readonly bool from;
        private readonly float time, delay;
        /// <summary>
        /// iTween's own default ease is easeOutExpo; this stub defaults to easeOutQuad.
        /// </summary>
        private readonly EaseType ease = EaseType.easeOutQuad;
        private float elapsed;
        private bool begun;
        private Vector3 start, end;
        private OTObject[] sprites;
        private float[] startAlpha;

        public Tween(GameObject target, Hashtable args, Kind kind, bool from)
        {
            this.target = target;
            this.args = args;
            this.kind = kind;
            this.from = from;
            time = Number("time", 1f);
            delay = Number("delay", 0f);
            object e = args["easetype"];
            if (e is EaseType)
                ease = (EaseType)e;
            else if (e is string)
                Enum.TryParse((string)e, out ease);
            // A From tween jumps to the given values at once and then tweens back.
            if (from)
                Begin();
        }

        private float Number(string key, float fallback)
        {
            return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
        }

        private void Begin()
        {
            begun = true;
            if (kind == Kind.Fade)
            {
                sprites = target.GetComponentsInChildren<OTObject>();
                startAlpha = new float[sprites.Length];
                for (int i = 0; i < sprites.Length; i++)
                    startAlpha[i] = sprites[i].alpha;
                return;
            }
            Vector3 current = Get();
            // Only the x, y and z keys are read. iTween's "position" and "islocal" keys are
            // ignored here, so a move always runs in world space.
            var given = new Vector3(Number("x", current.x), Number("y", current.y), Number("z", current.z));
            start = from ? given : current;
            end = from ? current : given;
            if (kind == Kind.Rotate)
                end = new Vector3(start.x + Turn(start.x, end.x), start.y + Turn(start.y, end.y), start.z + Turn(start.z, end.z));
            if (from)
                Set(start);
        }

        /// <summary>The shortest signed turn from one angle to another.</summary>
        private static float Turn(float a, float b)
        {
            return ((b - a) % 360f + 540f) % 360f - 180f;
        }

        /// <summary>Advances by dt; true once the tween has reached its end.</summary>
        public bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!begun)
                Begin();
            float t = time > 0f ? Mathf.Clamp((elapsed - delay) / time, 0f, 1f) : 1f;
            float e = Ease(t);
            if (kind == Kind.Fade)
            {
                float alpha = Number("alpha", 0f);
                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i] != null)
                        sprites[i].alpha = Mathf.Lerp(startAlpha[i], alpha, e);
                }
            }
            else
            {
                Set(new Vector3(Mathf.Lerp(start.x, end.x, e), Mathf.Lerp(start.y, end.y, e), Mathf.Lerp(start.z, end.z, e)));
            }
            return t >= 1f;
        }

        private float Ease(float t)
        {
            switch (ease)
            {
                case EaseType.easeInQuad: return t * t;
                case EaseType.easeOutQuad: return t * (2f - t);
                case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default: return t;
            }
        }

        private Vector3 Get()
        {
            if (kind == Kind.Move)
                return target.transform.position;
            return kind == Kind.Scale ? target.transform.localScale : target.transform.eulerAngles;
        }

        private void Set(Vector3 v)
        {
            if (kind == Kind.Move)
                target.transform.position = v;
            else if (kind == Kind.Scale)
                target.transform.localScale = v;
            else
                target.transform.eulerAngles = v;
        }

        /// <summary>Sends "oncomplete" to "oncompletetarget" (default: the tweened object) with "oncompleteparams".</summary>
        public void Complete()
        {
            var method = args["oncomplete"] as string;
            if (method == null)
                return;
            GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
            if (receiver == null)
                return;
            receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }
}
