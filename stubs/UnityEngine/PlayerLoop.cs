// Stand-in for the Unity player loop and Time: PlayerLoop.Frame() runs one frame of game time, as the Unity
// player does (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy).
// PlayerLoop, SceneLoading and ObjectCopier are the stand-in's own parts that the host example and tests call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly this long in unscaled time, while Unity measures the real time
        /// between frames. With fixedDeltaTime at 0.02, FixedUpdate runs on about five frames in
        /// six.
        /// </summary>
        public const float frameLength = 1f / 60f;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<InvokeCall> invokes = new List<InvokeCall>();
        internal static List<Object> pendingDestroy = new List<Object>();
        static List<(Object target, float time)> timedDestroy = new List<(Object, float)>();
        internal static bool inEndOfFrame;

        /// <summary>Called each frame after LateUpdate (DOTween's tween update).</summary>
        public static event Action onLateUpdate;

        /// <summary>Set by Application.Quit(): the host loop ends.</summary>
        public static bool quitRequested;

        internal class InvokeCall
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public float repeatRate;

            public InvokeCall(MonoBehaviour owner, string methodName, float time, float repeatRate)
            {
                this.owner = owner;
                this.methodName = methodName;
                this.time = time;
                this.repeatRate = repeatRate;
            }
        }

        public static IEnumerable<GameObject> RootObjects() => roots.Where(g => !g.destroyed).ToList();

        /// <summary>Every live GameObject, in hierarchy order.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in RootObjects()) Collect(root.transform, all);
            return all;
        }

        static void Collect(Transform t, List<GameObject> all)
        {
            if (t.gameObject.destroyed) return;
            all.Add(t.gameObject);
            foreach (Transform child in t.children.ToList()) Collect(child, all);
        }

        /// <summary>Clears the scene, time, input and hooks, as a fresh player start.</summary>
        public static void Reset()
        {
            foreach (GameObject gameObject in AllObjects())
            {
                foreach (Component component in gameObject.components) component.destroyed = true;
                gameObject.destroyed = true;
            }
            roots = new List<GameObject>();
            behaviours = new List<Behaviour>();
            coroutines = new List<Coroutine>();
            invokes = new List<InvokeCall>();
            pendingDestroy = new List<Object>();
            timedDestroy = new List<(Object, float)>();
            onLateUpdate = null;
            quitRequested = false;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Input.Reset();
        }

        internal static void DestroyLater(Object target, float time) => timedDestroy.Add((target, time));

        /// <summary>Runs frames for that many seconds of frames (60 a second, whatever the time scale).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.frameLength));
            for (int i = 0; i < frames && !quitRequested; i++) Frame();
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.frameLength;
            Time.unscaledTime += Time.frameLength;
            float delta = Time.frameLength * Time.timeScale;
            Time.time += delta;
            Input.NextFrame();

            foreach (Behaviour b in behaviours.ToList())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.CallMessage("Start");
                }
            }

            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
            }

            Time.deltaTime = delta;
            Send("Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.Stop();
                else if (c.Ready(false)) c.Step();
            }

            foreach (InvokeCall call in invokes.ToList())
            {
                if (call.owner.destroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (Time.time < call.time || !invokes.Contains(call)) continue;
                if (call.repeatRate > 0f) call.time += call.repeatRate;
                else invokes.Remove(call);
                call.owner.ReceiveMessage(call.methodName, null);
            }

            Send("LateUpdate");
            onLateUpdate?.Invoke();

            inEndOfFrame = true;
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.Ready(true)) c.Step();
            }
            inEndOfFrame = false;

            foreach ((Object target, float time) timed in timedDestroy.Where(d => d.time <= Time.time).ToList())
            {
                timedDestroy.Remove(timed);
                Object.Destroy(timed.target);
            }
            foreach (Object target in pendingDestroy.ToList()) target.DestroyNow();
            pendingDestroy.Clear();
        }

        static void Send(string message)
        {
            foreach (Behaviour b in behaviours.ToList())
            {
                if (b.started && b.isActiveAndEnabled) b.CallMessage(message);
            }
        }
    }
}
