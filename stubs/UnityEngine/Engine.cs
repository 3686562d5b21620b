// Stand-in for the engine's (Unity's) player loop: the one global scene, the script messages
// (Awake, Start, Update, OnDestroy and the application messages), coroutines, delayed Destroy and
// scene loading. Engine is the small surface the host and the tests drive it through: run a frame,
// send the application messages, load a scene, tap or drag an object, reset to an empty scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Waiting> waiting = new List<Waiting>();
        static readonly List<(Object target, float at)> destroying = new List<(Object, float)>();
        static readonly List<(int frame, Action action)> nextFrame = new List<(int, Action)>();
        static readonly List<Action> endOfFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string sceneToLoad;
        static AsyncOperation sceneOperation;
        static bool inFrame;

        class Waiting
        {
            public Coroutine coroutine;
            public object instruction;
            public int frame;
            public float until;
        }

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Empties the scene and every stand-in's state, as at a fresh start.</summary>
        public static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            waiting.Clear();
            destroying.Clear();
            nextFrame.Clear();
            endOfFrame.Clear();
            sceneToLoad = null;
            Time.Reset();
            Services.Reset();
        }

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad and creates the scene's roots in order.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in roots.Where(r => !r.keptOnLoad).ToList()) DestroyNow(root);
            foreach (var node in Views.ReadScene(name))
            {
                var root = Views.Build(node, null, true);
                roots.Add(root);
                AwakeTree(root);
            }
        }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            sceneToLoad = name;
            sceneOperation = operation;
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, coroutines, Start for the scripts made meanwhile,
        /// end-of-frame waits, then destruction.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            inFrame = true;
            RunStarts();
            // Only Update is sent each frame. Unity also sends FixedUpdate and LateUpdate, which
            // this loop never calls.
            foreach (var behaviour in behaviours.Where(b => b.started).ToList())
            {
                if (Live(behaviour) && behaviour.isActiveAndEnabled) Send(behaviour, "Update");
            }
            foreach (var later in nextFrame.Where(l => l.frame < Time.frameCount).ToList())
            {
                nextFrame.Remove(later);
                Guard(later.action);
            }
            foreach (var wait in waiting.ToList())
            {
                if (wait.instruction is WaitForEndOfFrame || wait.frame >= Time.frameCount) continue;
                if (wait.instruction is WaitForSeconds && Time.time < wait.until) continue;
                Resume(wait);
            }
            RunStarts();
            inFrame = false;
            for (var ready = EndOfFrameWaits(); ready.Any(); ready = EndOfFrameWaits())
            {
                foreach (var wait in ready) Resume(wait);
            }
            RunAll(endOfFrame);
            // Destruction comes after the end-of-frame waits here. In Unity, objects destroyed
            // during a frame are gone before rendering, so before end-of-frame coroutines resume.
            ApplyDestroys();
            if (sceneToLoad != null)
            {
                var name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
                sceneOperation.isDone = true;
            }
        }

        /// <summary>Start, once, for every awakened script not started yet, including those these Starts make.</summary>
        static void RunStarts()
        {
            for (var pending = PendingStarts(); pending.Count > 0; pending = PendingStarts())
            {
                foreach (var behaviour in pending)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        static List<MonoBehaviour> PendingStarts() =>
            behaviours.Where(b => !b.started && Live(b) && b.isActiveAndEnabled).ToList();

        static List<Waiting> EndOfFrameWaits() =>
            waiting.Where(w => w.instruction is WaitForEndOfFrame && w.frame <= Time.frameCount).ToList();

        static void RunAll(List<Action> actions)
        {
            var now = actions.ToList();
            actions.Clear();
            foreach (var action in now) Guard(action);
        }

        internal static void NextFrame(Action action) => nextFrame.Add((Time.frameCount, action));

        internal static void EndOfFrame(Action action) => endOfFrame.Add(action);

        public static void Pause()
        {
            SendAll("OnApplicationPause", true);
            SendAll("OnApplicationFocus", false);
        }

        public static void Resume()
        {
            SendAll("OnApplicationPause", false);
            SendAll("OnApplicationFocus", true);
        }

        public static void Quit() => SendAll("OnApplicationQuit");

        static void SendAll(string message, params object[] args)
        {
            foreach (var behaviour in behaviours.ToList())
            {
                if (Live(behaviour) && behaviour.isActiveAndEnabled) Send(behaviour, message, args);
            }
        }

        static bool Live(MonoBehaviour behaviour) => !behaviour.isDestroyed && !behaviour.gameObject.isDestroyed;

        internal static void AddRoot(GameObject go) => roots.Add(go);

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (behaviour.awakened) return;
            behaviour.awakened = true;
            behaviours.Add(behaviour);
            Send(behaviour, "Awake");
        }

        /// <summary>Awakens, parent first, every behaviour of the active part of the tree.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.isDestroyed) return;
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList()) Awake(behaviour);
            foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        /// <summary>
        /// Engine sends no OnEnable or OnDisable when activation changes, though Unity does. Here,
        /// only the coroutines of the deactivated part are stopped.
        /// </summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active && !wasActive) AwakeTree(go);
            if (!active && wasActive)
            {
                var stopped = go.GetComponentsInChildren<MonoBehaviour>(true);
                foreach (var wait in waiting.Where(w => stopped.Contains(w.coroutine.owner)).ToList())
                {
                    wait.coroutine.done = true;
                    waiting.Remove(wait);
                }
            }
        }

        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = FindMessage(behaviour.GetType(), message);
            if (method == null) return;
            try
            {
                var result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message);
            }
            messages[(type, message)] = found;
            return found;
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                coroutine.done = true;
                return coroutine;
            }
            Advance(coroutine);
            return coroutine.done ? null : coroutine; // as the engine, no handle for a routine that ended at once
        }

        static void Resume(Waiting wait)
        {
            waiting.Remove(wait);
            Advance(wait.coroutine);
        }

        static void Advance(Coroutine coroutine)
        {
            if (coroutine.done || !Live(coroutine.owner)) return;
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || coroutine.done)
            {
                coroutine.done = true;
                return;
            }
            var instruction = coroutine.routine.Current;
            var wait = new Waiting { coroutine = coroutine, instruction = instruction, frame = Time.frameCount };
            if (instruction is WaitForSeconds seconds) wait.until = Time.time + seconds.seconds;
            if (instruction is WaitForEndOfFrame && !inFrame) wait.frame = Time.frameCount + 1;
            waiting.Add(wait);
        }

        internal static void Destroy(Object target, float t)
        {
            if (target is null || target.isDestroyed) return;
            destroying.Add((target, Time.time + t));
        }

        static void ApplyDestroys()
        {
            while (true)
            {
                var due = destroying.Where(d => d.at <= Time.time).ToList();
                if (due.Count == 0) return;
                foreach (var d in due)
                {
                    destroying.Remove(d);
                    DestroyNow(d.target);
                }
            }
        }

        static void DestroyNow(Object target)
        {
            if (target.isDestroyed) return;
            if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var component in go.components.ToList()) DestroyComponent(component);
                go.isDestroyed = true;
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (target is Transform t) DestroyNow(t.gameObject);
            else if (target is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                foreach (var wait in waiting.Where(w => w.coroutine.owner == behaviour).ToList()) waiting.Remove(wait);
                if (behaviour.awakened) Send(behaviour, "OnDestroy");
                behaviours.Remove(behaviour);
            }
            component.isDestroyed = true;
        }

        /// <summary>
        /// A path from a root: "/A/B[1]/C". A step Name[i] takes the i-th child of that name (from 0);
        /// a plain step the first active child of that name, else the first.
        /// </summary>
        public static Transform FindPath(string path)
        {
            IEnumerable<Transform> level = roots.Select(r => r.transform);
            Transform current = null;
            foreach (var step in path.Trim('/').Split('/'))
            {
                var name = step;
                int index = -1;
                var bracket = step.LastIndexOf('[');
                if (bracket > 0 && step.EndsWith("]") && int.TryParse(step.Substring(bracket + 1, step.Length - bracket - 2), out index))
                {
                    name = step.Substring(0, bracket);
                }
                var named = level.Where(t => t.name == name).ToList();
                current = index >= 0 ? named.ElementAtOrDefault(index) : named.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? named.FirstOrDefault();
                if (current == null) return null;
                level = current.children.ToList();
            }
            return current;
        }

        /// <summary>A player's tap: OnPointerClick on every click handler of the object.</summary>
        public static void Tap(GameObject target)
        {
            var data = new PointerEventData { position = target.transform.position };
            // Unlike Unity's event system, there is no raycast and no bubbling. Only the target's
            // own enabled components get the click, never a parent's handler.
            foreach (var handler in Handlers<IPointerClickHandler>(target)) Guard(() => handler.OnPointerClick(data));
        }

        /// <summary>A player's drag of the object onto the world position of another.</summary>
        public static void Drag(GameObject target, Vector3 to)
        {
            Vector2 from = target.transform.position;
            var data = new PointerEventData { position = from };
            foreach (var handler in Handlers<IBeginDragHandler>(target)) Guard(() => handler.OnBeginDrag(data));
            data.delta = (Vector2)to - from;
            data.position = to;
            // Unity sends OnDrag once per moved frame with that frame's delta, and OnDrop to the
            // object under the pointer. Here a single OnDrag carries the whole move, and no drop
            // handler is called.
            foreach (var handler in Handlers<IDragHandler>(target)) Guard(() => handler.OnDrag(data));
            foreach (var handler in Handlers<IEndDragHandler>(target)) Guard(() => handler.OnEndDrag(data));
        }

        static List<T> Handlers<T>(GameObject target) =>
            target.activeInHierarchy ? target.components.OfType<T>().Where(h => !(h is Behaviour b) || b.enabled).ToList() : new List<T>();
    }
}
