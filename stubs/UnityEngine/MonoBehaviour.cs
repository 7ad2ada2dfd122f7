// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A component that can be switched on and off; disabled ones get no Update/OnGUI.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy) EngineLoop.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    /// <summary>Base of the game's scripts; their Awake/Start/Update/... are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.stopped = true;
        }
    }

    public class YieldInstruction { }

    /// <summary>Resumes a coroutine once this many seconds of scaled game time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, stopped, waitingForChild;
        internal double resumeAt;
        internal WWW www;
        internal int lastFrame;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }
}
