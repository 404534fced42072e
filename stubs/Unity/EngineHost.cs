// Stand-in for the Unity engine's player loop and scene bookkeeping, driven by the host (example/): plain, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine stand-in: frames, scenes, prefabs, settings.</summary>
    public static class EngineHost
    {
        /// <summary>SceneManager.LoadScene / LoadSceneAsync ask the host for this scene (by name).</summary>
        public static Action<string> SceneLoadRequested;
        /// <summary>Scene names by build index (LoadScene(int)).</summary>
        public static string[] BuildScenes = new string[0];
        /// <summary>What SceneManager.GetActiveScene().name returns.</summary>
        public static string ActiveScene = "";
        /// <summary>Prefab factories for Resources.Load of a GameObject path; the result is kept as an asset.</summary>
        public static Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Action QuitRequested = () => Environment.Exit(0);
        public static string PlayerPrefsPath = "PlayerPrefs.txt";
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        /// <summary>When set (or ENGINE_LOG_MISSES=1), lookups answered with a placeholder are told on standard error.</summary>
        public static bool LogMisses = Environment.GetEnvironmentVariable("ENGINE_LOG_MISSES") == "1";

        internal static int buildingAsset;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool inEndOfFrame;

        // ------------------------------------------------------------------ host API
        /// <summary>
        /// One frame: the clock advances (Time.deltaTime, Time.time, Time.frameCount), then Start of the scripts not started
        /// yet, Update, coroutines, tweens, LateUpdate, end-of-frame coroutines, and the objects Destroy queued are destroyed.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();

            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour b in snapshot)
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
                }
            foreach (MonoBehaviour b in snapshot)
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            RunCoroutines(false);
            LeanTween.Advance();
            foreach (MonoBehaviour b in snapshot)
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            var due = destroyQueue.Where(d => d.time <= Time.time + 1e-4f).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time + 1e-4f);
            foreach (var d in due) DestroyNow(d.obj);
            keysDown.Clear();
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad (OnDisable/OnDestroy called).</summary>
        public static void UnloadScene()
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
        }

        /// <summary>Every live object of the scene, active or not, in creation order (prefab assets excluded).</summary>
        public static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToArray();

        /// <summary>Destroys everything (DontDestroyOnLoad ones too), forgets loaded resources and placeholders, clock at zero.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            placeholders.Clear(); loaded.Clear(); pendingKeys.Clear(); keysDown.Clear();
            LeanTween.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
        }

        // ------------------------------------------------------------------ objects
        internal static void Register(GameObject g) { if (!g.isAsset) objects.Add(g); }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && !c.go.isAsset) behaviours.Add(mb);
            if (c is Behaviour b && c.go.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledValue && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeSelfValue) yield break;
            yield return root;
            foreach (Transform c in root.transform.children.ToArray())
                foreach (GameObject g in Tree(c.go, includeInactive)) yield return g;
        }

        internal static void ActiveChanged(GameObject g, bool now)
        {
            var tree = new List<GameObject> { g };
            foreach (Transform ch in g.transform.children.ToArray()) tree.AddRange(Tree(ch.go, false));
            foreach (GameObject o in tree)
                foreach (Component c in o.components.ToArray())
                {
                    if (!(c is Behaviour b) || c.destroyed) continue;
                    if (now)
                    {
                        if (o.activeInHierarchy) Wake(b);
                    }
                    else
                    {
                        if (b.awoken && b.enabledValue) Call(b, "OnDisable");
                        if (b is MonoBehaviour mb) StopCoroutines(mb);
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b, bool now) => Call(b, now ? "OnEnable" : "OnDisable");

        internal static GameObject FindActive(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            string[] names = parts.Where(p => p != "").ToArray();
            if (names.Length == 0) return null;
            foreach (GameObject g in objects)
            {
                if (g.destroyed || g.name != names[0] || !g.activeInHierarchy || (rooted && g.transform.parent != null)) continue;
                GameObject at = g;
                for (int i = 1; i < names.Length && at != null; i++)
                {
                    Transform next = null;
                    foreach (Transform c in at.transform.children)
                        if (!c.destroyed && c.go.name == names[i] && c.go.activeInHierarchy) { next = c; break; }
                    at = next?.go;
                }
                if (at != null) return at;
            }
            return null;
        }

        internal static GameObject Placeholder(string name)
        {
            // A name with no live, active match gets a new, empty object named after its last path
            // part, made once and handed back again while it stays active, whereas Unity's
            // GameObject.Find returns null when nothing matches.
            if (placeholders.TryGetValue(name, out GameObject g) && g != null && g.activeInHierarchy) return g;
            Miss("GameObject.Find(\"" + name + "\")");
            g = new GameObject(name.Split('/').Last(p => p != ""));
            placeholders[name] = g;
            return g;
        }

        internal static void Miss(string what)
        {
            if (LogMisses) Console.Error.WriteLine("[engine] placeholder for " + what);
        }

        // The type a missed GetComponent<T> adds: T itself when it can be made (TextMeshProUGUI for TMP_Text), else none.
        internal static Type Concrete(Type t, GameObject on)
        {
            if (t == typeof(TMPro.TMP_Text)) t = typeof(TMPro.TextMeshProUGUI);
            // Unity's GetComponent returns null for a component the object lacks and adds nothing,
            // so code that checks for null sees a different path here whenever this returns a
            // type.
            if (t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t) || t.ContainsGenericParameters
                || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                return null;
            Miss("GetComponent<" + t.Name + "> on " + on.name);
            return t;
        }

        internal static IEnumerable<Object> FindOfType(Type type)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ------------------------------------------------------------------ destroy
        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                var tree = Tree(g, true).ToList();
                if (g.activeInHierarchy)
                    foreach (GameObject o in tree)
                        if (o.activeInHierarchy)
                            foreach (Component c in o.components.ToArray())
                                if (c is Behaviour b && b.awoken && b.enabledValue && !b.destroyed) Call(b, "OnDisable");
                foreach (GameObject o in tree)
                    foreach (Component c in o.components.ToArray())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                    }
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (GameObject o in tree)
                {
                    o.destroyed = true;
                    foreach (Component c in o.components) c.destroyed = true;
                    objects.Remove(o);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                if (c is Behaviour b && b.awoken)
                {
                    if (b.enabledValue && c.go.activeInHierarchy) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ------------------------------------------------------------------ magic methods
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool Engine(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");

        // The parameterless method of that name, private ones and those of base classes too (none in the engine's own types).
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && !Engine(t) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = m;
            return m;
        }

        // Exceptions are logged and the frame goes on, as in Unity.
        static object Call(Behaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name);
            return m == null ? null : Invoke(m, b, null);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // ------------------------------------------------------------------ coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null; co.resumeTime = -1; co.eofFrame = -1;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object cur = top.Current;
                switch (cur)
                {
                    case null:
                        co.resumeFrame = Time.frameCount + 1; return;
                    case WaitForSeconds w:
                        co.resumeTime = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _:
                        co.eofFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; return;
                    case Coroutine c:
                        co.waitFor = c; return;
                    case AsyncOperation op:
                        co.waitFor = op; return;
                    case IEnumerator nested:
                        co.stack.Push(nested); continue;
                    default:
                        co.resumeFrame = Time.frameCount + 1; return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool eof)
        {
            if (co.eofFrame >= 0) return eof && Time.frameCount >= co.eofFrame;
            if (eof) return false;
            if (co.waitFor is Coroutine c) return c.done;
            if (co.waitFor is AsyncOperation op) return op.isDone;
            if (co.resumeTime >= 0) return Time.time >= co.resumeTime - 1e-4f;
            return Time.frameCount >= co.resumeFrame;
        }

        static void RunCoroutines(bool eof)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || co.owner.go == null || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co, eof)) Step(co);
            }
        }

        // ------------------------------------------------------------------ Instantiate
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null) return original.CopyAsset();
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            int saved = buildingAsset;
            buildingAsset = 0;
            GameObject root = CopyTree(src, null, map, pairs);
            buildingAsset = saved;
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            Transform rt = root.transform, st = src.transform;
            if (parent == null)
            {
                rt.localPos = st.position; rt.localRot = st.rotation; rt.localScl = st.lossyScale;
            }
            else rt.SetParent(parent, false);
            if (src.activeSelfValue) root.SetActive(true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name);
            dst.activeSelfValue = parent == null ? false : src.activeSelfValue;
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
            if (st is RectTransform sr && dt is RectTransform dr)
            {
                dr.size = sr.size; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot;
            }
            if (parent != null) { dt.parentT = parent; parent.children.Add(dt); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = dst;
                if (c is Behaviour b) ((Behaviour)n).enabledValue = b.enabledValue;
                dst.components.Add(n);
                if (n is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform ch in st.children)
                if (!ch.destroyed) CopyTree(ch.go, dt, map, pairs);
            return dst;
        }

        // Serialized fields as Unity copies them: public or [SerializeField] ones of the project's scripts, all of the stand-ins'.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!Engine(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Copyable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
        }

        /// <summary>
        /// Delegate and object-typed fields are copied by reference here, though Unity does not
        /// serialize them, so on a Unity clone such fields keep only what the script's own
        /// initializers give.
        /// </summary>
        static bool Copyable(Type t) =>
            t.IsValueType || t == typeof(string) || t.IsArray || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.GetCustomAttribute<SerializableAttribute>() != null
            || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Events.UnityEventBase e: return e.Copy();
                case Array a:
                {
                    Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return r;
                }
            }
            Type t = v.GetType();
            if (t.IsValueType || v is Delegate || depth > 8) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) l.Add(CopyValue(x, map, depth + 1));
                return l;
            }
            if (t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object c = Activator.CreateInstance(t, true);
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
                return c;
            }
            return v;
        }
    }
}
