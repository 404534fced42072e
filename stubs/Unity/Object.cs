// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour): plain, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value ?? ""; }
        internal virtual Object CopyAsset() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>A copy of the object's tree with its components' serialized fields (references inside the tree remapped).</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Clone(original, parent);

        /// <summary>At the end of the frame (or t seconds of game time later).</summary>
        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj, 0);
        public static void Destroy(Object obj, float t) => EngineHost.QueueDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        /// <summary>Components (or objects) of that type on active objects; the array has the type's element type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = EngineHost.FindOfType(type).ToList();
            Array a = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
            return (Object[])a;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool dontDestroy;
        readonly Transform tr;

        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineHost.buildingAsset > 0;
            tr = new RectTransform { go = this };
            components.Add(tr);
            EngineHost.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parent)
                    if (!t.go.activeSelfValue || (t.parent == null && t.go.isAsset)) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now) EngineHost.ActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            EngineHost.Added(c);
            return c;
        }

        internal Component Existing(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        /// <summary>A miss adds a blank component of that type, as the scene would have held one (null for abstract types).</summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            Component c = Existing(type);
            if (c != null || destroyed) return c;
            Type make = EngineHost.Concrete(type, this);
            return make == null ? null : AddComponent(make);
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponentsInChildren<T>() => EngineHost.Tree(this, false).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
                if (t.go.Existing(typeof(T)) is Component c) return (T)(object)c;
            return default;
        }

        /// <summary>An active object by name or path "A/B"; a miss gives a blank object of that name, the same one next time.</summary>
        public static GameObject Find(string name) => EngineHost.FindActive(name) ?? EngineHost.Placeholder(name);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken, started;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (go != null && go.activeInHierarchy && awoken && !destroyed)
                    EngineHost.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy && !destroyed;
    }

    /// <summary>Its Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy (private ones too) are run by EngineHost.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs at once to its first yield; stops when its object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    }
}
