// Stand-in for the engine's (Unity's) object model: Object, GameObject, Component, Behaviour and
// MonoBehaviour. Plain C#: objects live in one global scene run by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool isDestroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.isDestroyed;
            bool yNull = y is null || y.isDestroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !(o is null) && !o.isDestroyed;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && isDestroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);

        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the given object, where Unity applies DontDestroyOnLoad only to
            // root objects and warns for any other.
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Views.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Views.Instantiate(original, parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;
        internal bool live;
        internal Newtonsoft.Json.Linq.JObject source;

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            Engine.AddRoot(this);
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            // Every new object gets a RectTransform as its first component, where Unity's new
            // GameObject gets a plain Transform.
            var rect = new RectTransform();
            rect.gameObjectValue = this;
            components.Add(rect);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => live && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObjectValue = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour) Engine.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            // Walks the parents without checking whether they are active, where Unity's default
            // lookup skips inactive objects.
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>An active object by name anywhere in the scene, or by a hierarchy path.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/')) return Engine.FindPath(name.StartsWith("/") ? name : "/" + name)?.gameObject;
            foreach (var root in Engine.roots.ToList())
            {
                var found = root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name);
                if (found != null) return found.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;

        public Transform transform => gameObjectValue.transform;

        public override string name { get => gameObjectValue.name; set => gameObjectValue.name = value; }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();

        public Component GetComponent(Type type) => gameObjectValue.GetComponent(type);

        public T[] GetComponents<T>() => gameObjectValue.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectValue.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObjectValue.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it runs no code here, where Unity calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored and nothing is added, where Unity adds the required component
        /// automatically when the script is added.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}
