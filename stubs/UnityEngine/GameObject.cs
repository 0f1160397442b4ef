// Stand-in for Unity's API: UnityEngine.GameObject — components, activation, tags and layers, lookup by name and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneRef;
        internal bool isAsset, isPlaceholder;
        private bool selfActive = true;
        private Transform ownTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.CreatingAssets;
            ownTransform = new Transform();
            AttachComponent(ownTransform);
            Engine.Register(this);
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        public Transform transform => ownTransform;
        public GameObject gameObject => this;
        public Scene scene => transform.parent != null ? transform.root.gameObject.scene : sceneRef;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !isDestroyed && !isAsset && selfActive && Engine.IsLive(this) &&
                                         (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// Any string is accepted here. Unity throws when the tag is not in the project's tag list,
        /// so CompareTag in this stub only compares plain strings.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any integer is stored here, whereas Unity keeps a layer only within 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.HierarchyActivationChanged(this, now);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        internal void SetActiveSilently(bool value) => selfActive = value;

        internal void AttachComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            var old = ownTransform;
            replacement.owner = this;
            replacement.CopyFrom(old);
            components[components.IndexOf(old)] = replacement;
            ownTransform = replacement;
            old.isDestroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(ownTransform)) return ownTransform;
                ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return ownTransform;
            }
            foreach (var required in RequireComponent.Of(componentType))
                if (GetComponent(required) == null) AddComponent(required);
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => ComponentsInChildren(type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)ComponentsInParent(typeof(T), includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive) => ComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

        // As Unity: the object asked is searched whatever its own state (Zenject injects a clone held inactive); below it,
        // without includeInactive, an inactive child and its children are passed over.
        internal IEnumerable<Component> ComponentsInChildren(Type type, bool includeInactive, bool root = true)
        {
            if (!includeInactive && !root && !selfActive) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (Transform child in transform.Children())
                foreach (var c in child.gameObject.ComponentsInChildren(type, includeInactive, false))
                    yield return c;
        }

        internal IEnumerable<Component> ComponentsInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isAsset) continue;
                foreach (var c in t.gameObject.GetComponents(type)) yield return c;
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split('/');
                foreach (var root in Engine.LiveRoots().Where(g => g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }

        internal static IEnumerable<Type> Of(Type type) =>
            type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }).Where(t => t != null && !t.IsAbstract);
    }
}
