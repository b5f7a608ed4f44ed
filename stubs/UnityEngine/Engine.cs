// Stand-in for the Unity player loop, its input, time, scene loading and 2D physics contacts.
// Engine is the stand-in's own handle (no Unity API): one Step() is one frame, and the caller
// states the physics' contacts, since nothing is simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool quiet;
        internal static KeyCode key, nextKey;
        internal static string sceneToLoad;

        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public bool endOfFrame;
            public int frame;
        }

        class Timer
        {
            public Object owner;
            public float due;
            public float repeat;
            public Action action;
            public string method;
        }

        /// <summary>One frame: FixedUpdate, Update, coroutines, Invoke, tweens, end of frame,
        /// then the frame's Destroys and a requested scene load.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // Every frame lasts exactly FrameTime of game time here, unlike Unity, whose deltaTime
            // is measured and varies.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            key = nextKey;
            nextKey = KeyCode.None;

            foreach (var script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Send(script, "Start");
            }
            // FixedUpdate runs exactly once per frame here, unlike Unity, where it runs at its
            // fixed timestep zero or more times a frame.
            foreach (var script in Scripts().Where(s => s.started)) Send(script, "FixedUpdate");
            foreach (var script in Scripts().Where(s => s.started)) Send(script, "Update");
            // Clearing the key here means coroutines, Invoke calls and tweens never see a press
            // through GetKeyDown, unlike Unity, where it stays true for the whole frame.
            key = KeyCode.None;

            Resume(false);
            foreach (var timer in timers.ToArray().Where(t => t.due <= Time.time))
            {
                if (timer.repeat < 0 || timer.owner == null) timers.Remove(timer);
                else timer.due += timer.repeat;
                if (timer.owner != null) timer.action();
            }
            DG.Tweening.DOTween.Update(FrameTime);
            Resume(true);

            foreach (var obj in toDestroy.ToArray()) DestroyNow(obj);
            toDestroy.Clear();
            if (sceneToLoad != null) SceneManagement.SceneManager.Load();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++) Step();
        }

        /// <summary>The key reads as pressed (Input.GetKeyDown) in the next frame.</summary>
        public static void Press(KeyCode pressed) { nextKey = pressed; }

        /// <summary>A finger goes down on the target: its IPointerDownHandlers hear of it.</summary>
        public static void Tap(GameObject target, Vector3 worldPosition)
        {
            if (!target.activeInHierarchy) return;
            var data = new PointerEventData { pointerPressRaycast = new RaycastResult { worldPosition = worldPosition } };
            // Only the target's own handlers hear of it here, and no raycast picks the target;
            // Unity's input module raycasts first and passes the press up to the nearest parent
            // that handles it.
            foreach (var handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
        }

        /// <summary>A collider enters a trigger: both sides get OnTriggerEnter2D.</summary>
        public static void Enter(Collider2D trigger, Collider2D other)
        {
            if (!trigger.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy) return;
            Contact(trigger, "OnTriggerEnter2D", other);
            Contact(other, "OnTriggerEnter2D", trigger);
        }

        /// <summary>Two colliders meet at a point with a relative velocity: both get OnCollisionEnter2D.</summary>
        public static void Collide(Collider2D a, Collider2D b, Vector2 relativeVelocity, Vector2 point)
        {
            if (!a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) return;
            Contact(a, "OnCollisionEnter2D", new Collision2D(b, relativeVelocity, point));
            Contact(b, "OnCollisionEnter2D", new Collision2D(a, relativeVelocity, point));
        }

        // The message goes to the collider's object and, where the body sits above it, to the body's.
        static void Contact(Collider2D collider, string message, object argument)
        {
            var body = collider.GetComponentInParent<Rigidbody2D>();
            var targets = new[] { collider.gameObject, body == null ? null : body.gameObject };
            foreach (var target in targets.Where(t => t != null).Distinct())
            {
                foreach (var script in target.GetComponents<MonoBehaviour>()) Send(script, message, argument);
            }
        }

        /// <summary>The components of that type on active objects, in the order they were made.</summary>
        public static IEnumerable<T> Active<T>()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
        }

        /// <summary>Destroys every object, kept ones too, and forgets what was pending.</summary>
        public static void Reset()
        {
            foreach (var obj in Objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(obj);
            routines.Clear();
            timers.Clear();
            toDestroy.Clear();
            DG.Tweening.DOTween.Clear();
            key = nextKey = KeyCode.None;
            sceneToLoad = null;
        }

        static IEnumerable<MonoBehaviour> Scripts()
        {
            return Objects.ToArray().SelectMany(o => o.GetComponents<MonoBehaviour>())
                .Where(s => !s.destroyed && s.enabled && s.gameObject.live).ToArray();
        }

        internal static void Send(MonoBehaviour script, string message, params object[] arguments)
        {
            var type = script.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                methods[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                // A script's exception leaves Step and ends the frame at once here, while Unity
                // logs it and goes on with the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // Sends Awake (once), OnEnable and OnDisable where the object's activity in the hierarchy changed.
        internal static void UpdateActivity(GameObject go)
        {
            if (quiet || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == go.live) return;
            go.live = now;
            foreach (var script in go.GetComponents<MonoBehaviour>())
            {
                if (now && go.live) Wake(script);
                else if (!now && script.awoken && script.enabled) Send(script, "OnDisable");
            }
            if (!now) routines.RemoveAll(r => r.owner.gameObject == go);
            foreach (var child in go.transform.children.ToArray()) UpdateActivity(child.gameObject);
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour script)) return;
            if (!script.awoken)
            {
                script.awoken = true;
                Send(script, "Awake");
            }
            if (script.enabled && script.gameObject.live) Send(script, "OnEnable");
        }

        internal static void EnabledChanged(MonoBehaviour script)
        {
            if (!script.gameObject.live) return;
            if (script.enabled) Wake(script);
            else if (script.awoken) Send(script, "OnDisable");
        }

        internal static void Destroy(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var component in go.components.ToArray()) DestroyNow(component);
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                go.live = false;
                Objects.Remove(go);
            }
            else if (obj is MonoBehaviour script && script.awoken)
            {
                if (script.enabled && script.gameObject.live) Send(script, "OnDisable");
                Send(script, "OnDestroy");
            }
            obj.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Advance(routine)) routines.Add(routine);
            return new Coroutine();
        }

        static bool Advance(Routine routine)
        {
            routine.frame = Time.frameCount;
            if (!routine.body.MoveNext()) return false;
            // Any other yielded value, a nested Coroutine included, waits just one frame here,
            // while Unity waits for what is yielded.
            routine.endOfFrame = routine.body.Current is WaitForEndOfFrame;
            return true;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var routine in routines.ToArray())
            {
                if (!routines.Contains(routine) || routine.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && routine.frame == Time.frameCount) continue;
                if (routine.owner == null || !Advance(routine)) routines.Remove(routine);
            }
        }

        internal static void Schedule(Object owner, float delay, float repeat, Action action, string method = null)
        {
            timers.Add(new Timer { owner = owner, due = Time.time + delay, repeat = repeat, action = action, method = method });
        }

        internal static void Cancel(Object owner, string method)
        {
            timers.RemoveAll(t => t.owner == owner && t.method == method);
        }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>
    /// Only two key codes exist here, unlike Unity's full KeyCode list.
    /// </summary>
    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && Engine.key == key; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "";

        /// <summary>Stand-in only: the code that builds a scene, as its scene file would hold it.</summary>
        public static void Register(string name, Action build) { scenes[name] = build; }

        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadSceneAsync(string sceneName) { Engine.sceneToLoad = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        internal static void Load()
        {
            var name = Engine.sceneToLoad;
            Engine.sceneToLoad = null;
            foreach (var obj in Engine.Objects.Where(o => o.transform.parent == null && !o.keep).ToArray()) Engine.DestroyNow(obj);
            int first = Engine.Objects.Count;
            Engine.quiet = true;
            // A name never registered throws KeyNotFoundException here at the end of the frame,
            // while Unity logs an error at the LoadSceneAsync call.
            scenes[name]();
            Engine.quiet = false;
            active = name;
            foreach (var obj in Engine.Objects.Skip(first).Where(o => o.transform.parent == null).ToArray()) Engine.UpdateActivity(obj);
        }
    }
}
