// Stand-in for the Unity engine (not Unity's code): GameObject, Component and Behaviour, with
// active state, components and the lookups in children and parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        bool activeSelfValue = true;

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AttachComponent(new Transform());
        }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            var before = ActiveStates();
            activeSelfValue = value;
            ApplyActiveChanges(before);
        }

        internal Dictionary<GameObject, bool> ActiveStates()
        {
            var states = new Dictionary<GameObject, bool>();
            foreach (Transform t in transform.SelfAndDescendants()) states[t.gameObject] = t.gameObject.activeInHierarchy;
            return states;
        }
        internal static void ApplyActiveChanges(Dictionary<GameObject, bool> before)
        {
            foreach (var pair in before)
            {
                GameObject go = pair.Key;
                if (!Alive(go) || go.activeInHierarchy == pair.Value) continue;
                if (go.activeInHierarchy) go.RunActivation();
                else
                {
                    foreach (Component c in go.components.ToArray())
                        if (c is Behaviour b && b.awoken)
                        {
                            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                            if (b.enabled) b.SendDisable();
                        }
                }
            }
        }

        void RunActivation()
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is Behaviour b) || !Alive(b) || !activeInHierarchy) continue;
                if (!b.awoken) { b.awoken = true; b.SendMessageLocal("Awake"); }
                if (b.enabled && Alive(b) && activeInHierarchy) b.SendEnable();
            }
        }

        /// <summary>Runs Awake and OnEnable over a freshly built tree, as a loaded scene or an
        /// instantiated copy gets them.</summary>
        internal void Activate()
        {
            foreach (Transform t in transform.SelfAndDescendants())
                if (t.gameObject.activeInHierarchy) t.gameObject.RunActivation();
        }

        internal GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { layer = layer, activeSelfValue = activeSelfValue };
            map[this] = copy;
            Transform from = transform, to;
            if (from is RectTransform) copy.SwapTransform(new RectTransform());
            to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component c in components)
            {
                if (c is Transform || !Alive(c)) continue;
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                if (made is Behaviour b) b.enabledValue = ((Behaviour)c).enabledValue;
                copy.AttachComponent(made);
                map[c] = made;
            }
            foreach (Transform child in from.children.ToArray())
            {
                if (!Alive(child)) continue;
                GameObject childCopy = child.gameObject.CopyTree(map);
                childCopy.transform.SetParent(to, false);
            }
            return copy;
        }

        void SwapTransform(Transform replacement)
        {
            Transform old = transform;
            replacement.gameObject = this;
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.localScale = old.localScale;
            Transform parent = old.parent;
            if (parent != null) parent.children[parent.children.IndexOf(old)] = replacement;
            replacement.parentValue = parent;
            foreach (Transform child in old.children) { child.parentValue = replacement; replacement.children.Add(child); }
            components[0] = replacement;
            old.destroyed = true;
        }

        void AttachComponent(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) SwapTransform(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (c is Behaviour b && activeInHierarchy)
            {
                b.awoken = true;
                b.SendMessageLocal("Awake");
                if (b.enabled && Alive(b) && activeInHierarchy) b.SendEnable();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && Alive(c)) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && Alive(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t && Alive(c)) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (Transform t in transform.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }


        /// <summary>Calls the named method, taking the one value, on every MonoBehaviour of this
        /// object: how a host or a test delivers what the physics engine would.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && Alive(mb)) mb.SendMessageLocal(methodName, value);
        }

        internal override void DestroyNow()
        {
            if (!Alive(this)) return;
            Transform t = transform;
            foreach (Transform child in t.children.ToArray()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToArray()) if (c != t) c.DetachAndDestroy(wasActive);
            t.parentValue?.children.Remove(t);
            t.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (!Alive(this)) return;
            // A Transform destroyed here takes its whole GameObject with it, while Unity refuses
            // to destroy a Transform component and logs an error.
            if (this is Transform) { gameObject.DestroyNow(); return; }
            DetachAndDestroy(gameObject.activeInHierarchy);
        }

        internal virtual void DetachAndDestroy(bool wasActive)
        {
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) SendEnable(); else SendDisable();
            }
        }
        public bool isActiveAndEnabled => Alive(this) && enabledValue && gameObject.activeInHierarchy;

        internal virtual void SendMessageLocal(string message) { }
        internal void SendEnable() => SendMessageLocal("OnEnable");
        internal void SendDisable() => SendMessageLocal("OnDisable");

        internal override void DetachAndDestroy(bool wasActive)
        {
            if (awoken)
            {
                if (this is MonoBehaviour mb) mb.StopAllCoroutines();
                if (wasActive && enabledValue) SendDisable();
                SendMessageLocal("OnDestroy");
            }
            base.DetachAndDestroy(wasActive);
        }
    }
}
