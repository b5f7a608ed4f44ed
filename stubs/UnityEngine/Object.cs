// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Scripts get their messages (Awake, OnEnable, ...)
// by name from Engine, as Unity sends them; there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child's root object is kept here, while Unity's DontDestroyOnLoad acts only on
            // root objects and just warns for a child.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            return Engine.Objects.SelectMany(o => o.GetComponents<T>())
                .FirstOrDefault(c => includeInactive || (c as Component).gameObject.activeInHierarchy);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Material material) return (T)(Object)new Material(material);
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool quiet = Engine.quiet;
            Engine.quiet = true;
            var copy = Clone(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            Engine.quiet = quiet;
            Engine.UpdateActivity(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform, source.activeSelf);
            copy.layer = source.layer;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            if (source.transform is RectTransform rect)
            {
                ((RectTransform)copy.transform).anchoredPosition = rect.anchoredPosition;
                ((RectTransform)copy.transform).sizeDelta = rect.sizeDelta;
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // Copies what Unity serializes: a script's public and [SerializeField] fields, and the
        // engine components' own state. References into the copied hierarchy point at the copies.
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Readonly fields are copied here too, so a clone's readonly field takes the
                    // source's value, while Unity's serializer skips such fields and leaves the
                    // clone's own initial value.
                    if (f.IsNotSerialized || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // Dictionaries and delegates are shared with the source here; Unity serializes
            // neither, so its clone keeps what its own field initializers made.
            if (value == null || value is string || value is Delegate || value is IDictionary || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // An object of a class without [Serializable] is shared with the source here, while
            // Unity leaves such a field at the clone's own initial value.
            if (!value.GetType().IsSerializable) return value;
            var serializable = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, serializable, map);
            return serializable;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool live;
        internal bool keep;
        private bool active;

        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
            Engine.UpdateActivity(this);
        }

        internal GameObject(string name, bool rect, bool active)
        {
            this.name = name;
            this.active = active;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.Objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.UpdateActivity(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (live) Engine.Wake(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        /// <summary>
        /// Inactive objects are searched here too, unlike Unity's GetComponentInParent, which by
        /// default returns components on active objects only.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            var own = GetComponent<T>();
            return own != null || transform.parent == null ? own : transform.parent.gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// A method that no script has is skipped silently here, while Unity's SendMessage by
        /// default logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var script in GetComponents<MonoBehaviour>()) Engine.Send(script, methodName);
        }

        /// <summary>
        /// Compares whole names only, without the '/' path lookup of Unity's GameObject.Find.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour script) Engine.EnabledChanged(script);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Schedule(this, time, repeatRate, () => Engine.Send(this, methodName), methodName);
        }

        public void CancelInvoke(string methodName) { Engine.Cancel(this, methodName); }
    }

    public class Coroutine { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Kept apart from localRotation here, while in Unity both describe the one rotation, so
        /// setting either changes the other.
        /// </summary>
        public Vector3 localEulerAngles { get; set; }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        // No rotation: a point is placed by its parent's position and scale alone.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                var offset = value - parent.position;
                var scale = parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // Only the position is kept, while Unity's worldPositionStays also keeps the world
            // rotation and scale.
            if (worldPositionStays) position = world;
            Engine.UpdateActivity(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Always centered and sized by sizeDelta alone here, while Unity's rect also depends on
        /// the anchors and the pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
