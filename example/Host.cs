// The host's (Unity's) part, no more: builds a scene's blank objects from its table (Scenes.cs),
// runs frames on a fixed clock, follows SceneManager.LoadScene, and plays the user's lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using net.galvevel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static float FrameTime = 1f / 30f;          // game time of one frame
    public static int FramesBetweenLines = 3;
    public static bool RealTime;                        // each frame also lasts FrameTime of real time
    public static bool QuitRequested { get; private set; }
    public static string ActiveScene => EngineHost.ActiveScene;

    static string pendingScene;
    static List<GameObject> built = new List<GameObject>();      // objects of the scene, in table order
    static Dictionary<string, Type> types;

    /// <summary>
    /// Makes a clean start: engine emptied, the project's static state as at process start, the
    /// working directory (default: "run" beside the binary) holding ConfigFun52a.ini (copied from
    /// the one shipped beside the binary when missing; fresh: the directory is emptied first).
    /// </summary>
    public static void Start(string workDir = null, bool fresh = false)
    {
        workDir = Path.GetFullPath(workDir ?? Path.Combine(AppContext.BaseDirectory, "run"));
        if (fresh && Directory.Exists(workDir))
            Directory.Delete(workDir, true);
        Directory.CreateDirectory(workDir);
        string ini = Path.Combine(workDir, "ConfigFun52a.ini");
        if (!File.Exists(ini))
            File.Copy(Path.Combine(AppContext.BaseDirectory, "ConfigFun52a.ini"), ini);
        if (!File.ReadAllLines(ini).Any(l => l.StartsWith("IP=")))   // never the address written in the code
            File.AppendAllText(ini, "IP=127.0.0.1\n");
        Directory.SetCurrentDirectory(workDir);

        EngineHost.Reset();
        ResetStatics();
        EngineHost.PlayerPrefsPath = Path.Combine(workDir, "PlayerPrefs.txt");
        if (fresh)
            PlayerPrefs.DeleteAll();   // nothing kept from an earlier run in this folder
        EngineHost.BuildScenes = Scenes.BuildOrder;
        EngineHost.SceneLoadRequested = name => pendingScene = name;
        EngineHost.QuitRequested = () => { QuitRequested = true; Console.WriteLine("[host] Application.Quit"); };
        foreach (string p in Scenes.Prefabs)
        {
            string part = Scenes.Parts[p];
            EngineHost.Prefabs["Prefabs/" + p] = () => Build(part, null, new List<GameObject>());
        }
        QuitRequested = false;
        pendingScene = null;
    }

    /// <summary>Runs as the Android player, whose Config reads the run folder's settings (IP=127.0.0.1) in Application.persistentDataPath.</summary>
    public static void Android()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        string ini = Path.Combine(Application.persistentDataPath, "ConfigFun52a.ini");
        if (!File.Exists(ini))
            File.Copy("ConfigFun52a.ini", ini);
    }

    // The project's static fields go back to their values when the host was first touched
    // (a module initializer of the tests touches it first); collections and plain objects anew.
    static readonly Dictionary<FieldInfo, object> statics = Snapshot();

    static Dictionary<FieldInfo, object> Snapshot()
    {
        var r = new Dictionary<FieldInfo, object>();
        foreach (Type t in typeof(MenuManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<")))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    r[f] = Copy(f.GetValue(null));
        return r;
    }

    static void ResetStatics()
    {
        foreach (var kv in statics)
            kv.Key.SetValue(null, Copy(kv.Value));
    }

    static object Copy(object v)
    {
        if (v == null || v is string || v.GetType().IsValueType || v is UnityEngine.Object || v is Delegate || v is System.Type)
            return v;
        if (v is Array a)
            return a.Clone();
        if (v.GetType().GetConstructor(System.Type.EmptyTypes) == null)
            return v;
        object n = Activator.CreateInstance(v.GetType());
        if (v is IDictionary d)
            foreach (DictionaryEntry e in d) ((IDictionary)n)[e.Key] = e.Value;
        else if (v is IList l)
            foreach (object o in l) ((IList)n).Add(o);
        return n;
    }

    /// <summary>Builds the named scene at once (the previous one unloaded), as Unity opens it.</summary>
    public static void LoadScene(string name)
    {
        EngineHost.UnloadScene();
        EngineHost.ActiveScene = name;
        Console.WriteLine("[host] scene " + name);
        built = new List<GameObject>();
        Build(Scenes.Tables[name], null, built);
    }

    /// <summary>One frame of game time; a scene asked for during it is loaded after it.</summary>
    public static void Frame()
    {
        EngineHost.Frame(FrameTime);
        if (RealTime)
            System.Threading.Thread.Sleep((int)(FrameTime * 1000));
        if (pendingScene != null)
        {
            string name = pendingScene;
            pendingScene = null;
            if (Scenes.Tables.ContainsKey(name))
                LoadScene(name);
            else   // as Unity answers a scene missing from the build settings
                Console.WriteLine("[host] Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Ceiling(seconds / FrameTime - 0.001) && !QuitRequested; i++)
            Frame();
    }

    /// <summary>Plays one user line (click, call, type, key, wait, show) then a few frames; returns what show prints.</summary>
    public static string Run(string line)
    {
        line = line.Trim();
        if (line == "" || line.StartsWith("#"))
            return null;
        string[] w = line.Split(new[] { ' ' }, 2);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        string result = null;
        Console.WriteLine("> " + line);
        try
        {
            switch (w[0])
            {
                case "click": Click(Find(arg)); break;
                case "call": Call(arg); break;
                case "type": TypeIn(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); break;
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return null;
                case "show": result = Show(arg); Console.WriteLine("[show] " + arg + " = " + result); break;
                default: throw new ArgumentException("unknown line: " + line);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("[host] " + (e is TargetInvocationException ? e.InnerException : e));
        }
        for (int i = 0; i < FramesBetweenLines && !QuitRequested; i++)
            Frame();
        return result;
    }

    /// <summary>The object's text (Text, TMP text, input field), else slider value, toggle, volume or just its state.</summary>
    public static string Show(string path)
    {
        GameObject go = Find(path);
        string s;
        if (Get<Text>(go) is Text t) s = t.text;
        else if (Get<TMP_Text>(go) is TMP_Text tt) s = tt.text;
        else if (Get<InputField>(go) is InputField i) s = i.text;
        else if (Get<TMP_InputField>(go) is TMP_InputField ti) s = ti.text;
        else if (Get<Slider>(go) is Slider sl) s = sl.value.ToString(CultureInfo.InvariantCulture);
        else if (Get<Toggle>(go) is Toggle tg) s = tg.isOn.ToString();
        else if (Get<AudioSource>(go) is AudioSource au) s = "volume " + au.volume.ToString(CultureInfo.InvariantCulture);
        else s = go.activeInHierarchy ? "active" : "inactive";
        return go.activeInHierarchy || s == "inactive" ? s : s + " (inactive)";
    }

    // A Button's onClick; on an object with none, the mouse events Unity sends its scripts for a click.
    static void Click(GameObject go)
    {
        if (Get<Button>(go) is Button b)
        {
            b.onClick.Invoke();
            return;
        }
        foreach (string e in new[] { "OnMouseDown", "OnMouseUp" })
            foreach (MonoBehaviour s in go.GetComponents<MonoBehaviour>())
                s.GetType().GetMethod(e, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(s, null);
    }

    // "Component.Method [ARG]": a handler wired in the Inspector, called as a persistent listener does.
    static void Call(string arg)
    {
        string[] w = arg.Split(new[] { ' ' }, 2);
        int dot = w[0].LastIndexOf('.');
        Type t = TypeOf(w[0].Substring(0, dot));
        string method = w[0].Substring(dot + 1);
        object[] given = w.Length > 1 ? new object[] { w[1].Trim() } : new object[0];
        MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .Where(x => x.Name == method && x.GetParameters().Length >= given.Length && x.GetParameters().Skip(given.Length).All(p => p.IsOptional))
            .OrderBy(x => x.GetParameters().Length).First();
        object target = null;
        if (!m.IsStatic)
            target = EngineHost.AllObjects().Select(g => Get(g, t)).Where(c => c != null).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault()
                ?? throw new ArgumentException("no live " + t.Name);
        ParameterInfo[] ps = m.GetParameters();
        object[] args = ps.Select((p, i) => i < given.Length ? Convert((string)given[i], p.ParameterType) : p.DefaultValue).ToArray();
        m.Invoke(target, args);
    }

    // "OBJECT TEXT": an input field's text then its change events; a slider's value; a toggle's state.
    static void TypeIn(string arg)
    {
        int sp = arg.IndexOf(' ');
        GameObject go = Find(sp < 0 ? arg : arg.Substring(0, sp));
        string text = sp < 0 ? "" : arg.Substring(sp + 1);
        if (Get<TMP_InputField>(go) is TMP_InputField ti)
        {
            ti.text = text; ti.onValueChanged.Invoke(text); ti.onEndEdit.Invoke(text);
        }
        else if (Get<InputField>(go) is InputField i)
        {
            i.text = text; i.onValueChanged.Invoke(text); i.onEndEdit.Invoke(text);
        }
        else if (Get<Slider>(go) is Slider sl)
            sl.value = float.Parse(text, CultureInfo.InvariantCulture);   // calls onValueChanged when it changes
        else
            go.GetComponent<Toggle>().isOn = bool.Parse(text);
    }

    /// <summary>A live object by name or path "A/B" (A anywhere, then children); active ones first.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        var found = EngineHost.AllObjects().Where(g => g != null && g.name == parts[0])
            .Select(g => Descend(g, parts)).Where(g => g != null)
            .OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
        return found ?? throw new ArgumentException("no object " + path);
    }

    static GameObject Descend(GameObject g, string[] parts)
    {
        for (int i = 1; i < parts.Length && g != null; i++)
        {
            Transform c = null;
            foreach (Transform ch in g.transform)
                if (ch.name == parts[i]) { c = ch; break; }
            g = c == null ? null : c.gameObject;
        }
        return g;
    }

    // ---------------------------------------------------------------- the table's reader
    // A line: [indent 2 a level][-]Name[: Comp Comp +Part][ | field=value field="text" Comp.field=value]
    // "-" starts the object inactive; "+Part" adds that part's lines (Scenes.Parts) as children;
    // a value is an object of the scene by name or path, "@Part" a prefab built from a part,
    // "Type*N" N new assets (clips, sprites), "a,b,c" an array or list, else a literal.
    static GameObject Build(string table, Transform under, List<GameObject> objs)
    {
        var lines = Expand(table, 0);
        var stack = new List<(int indent, GameObject go)>();
        var sets = new List<(GameObject go, List<Component> comps, string field, string value)>();
        var roots = new List<(GameObject go, bool active)>();
        GameObject top = null;
        foreach (var (indent, text) in lines)
        {
            string left = text, right = "";
            int bar = text.IndexOf(" | ");
            if (bar >= 0) { left = text.Substring(0, bar); right = text.Substring(bar + 3); }
            int colon = left.IndexOf(':');
            string name = (colon < 0 ? left : left.Substring(0, colon)).Trim();
            bool inactive = name.StartsWith("-");
            if (inactive) name = name.Substring(1);
            while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent)
                stack.RemoveAt(stack.Count - 1);
            var go = new GameObject(name);
            Transform parent = stack.Count > 0 ? stack[stack.Count - 1].go.transform : under;
            if (parent == null)
            {
                go.SetActive(false);
                roots.Add((go, !inactive));
            }
            else
            {
                go.transform.SetParent(parent, false);
                if (inactive) go.SetActive(false);
            }
            var comps = new List<Component>();
            if (colon >= 0)
                foreach (string c in left.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    comps.Add(Get(go, TypeOf(c)) ?? go.AddComponent(TypeOf(c)));
            foreach (string s in Tokens(right))
            {
                int eq = s.IndexOf('=');
                sets.Add((go, comps, s.Substring(0, eq), s.Substring(eq + 1)));
            }
            if (stack.Count == 0 && top == null) top = go;
            objs.Add(go);
            stack.Add((indent, go));
        }
        foreach (var (go, comps, field, value) in sets)
            Set(go, comps, field, value, objs);
        foreach (var (go, active) in roots)
            if (active) go.SetActive(true);
        return top;
    }

    static List<(int, string)> Expand(string table, int shift)
    {
        var r = new List<(int, string)>();
        foreach (string raw in table.Split('\n'))
        {
            string l = raw.TrimEnd();
            if (l.Trim() == "" || l.TrimStart().StartsWith("#")) continue;
            int indent = l.Length - l.TrimStart().Length + shift;
            string body = l.Trim(), sets = "";
            int bar = body.IndexOf(" | ");
            if (bar >= 0) { sets = body.Substring(bar); body = body.Substring(0, bar); }
            var parts = body.Split(' ').Where(x => x.StartsWith("+")).Select(x => x.Substring(1)).ToList();
            body = string.Join(" ", body.Split(' ').Where(x => !x.StartsWith("+"))).TrimEnd(':');
            if (body != "")
                r.Add((indent, body + sets));
            foreach (string p in parts)   // a line of parts only puts them beside it
                r.AddRange(Expand(Scenes.Parts[p], body == "" ? indent : indent + 2));
        }
        return r;
    }

    static IEnumerable<string> Tokens(string s)
    {
        int i = 0;
        while (i < s.Length)
        {
            while (i < s.Length && s[i] == ' ') i++;
            if (i >= s.Length) yield break;
            int start = i;
            bool q = false;
            while (i < s.Length && (q || s[i] != ' ')) { if (s[i] == '"') q = !q; i++; }
            yield return s.Substring(start, i - start).Replace("\"", "");
        }
    }

    static void Set(GameObject go, List<Component> comps, string field, string value, List<GameObject> objs)
    {
        var candidates = comps;
        int dot = field.IndexOf('.');
        if (dot >= 0)
        {
            Type ct = TypeOf(field.Substring(0, dot));
            candidates = comps.Where(c => ct.IsInstanceOfType(c)).ToList();
            field = field.Substring(dot + 1);
        }
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (Component c in candidates.OrderBy(c => c.GetType().Assembly == typeof(MenuManager).Assembly ? 0 : 1))   // the scripts' fields first
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Value(f.FieldType, value, objs, go)); return; }
                PropertyInfo p = t.GetProperty(field, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Value(p.PropertyType, value, objs, go)); return; }
            }
        throw new ArgumentException("table: no field " + field + " on " + go.name);
    }

    static object Value(Type t, string v, List<GameObject> objs, GameObject at)
    {
        Type elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        if (elem != null)
        {
            int star = v.IndexOf('*');
            var items = star > 0 ? Enumerable.Range(0, int.Parse(v.Substring(star + 1)))
                    .Select(_ => v.StartsWith("@") ? Value(elem, v.Substring(0, star), objs, at) : New(elem)).ToList()
                : v.Split(',').Where(x => x != "").Select(x => Value(elem, x, objs, at)).ToList();
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(t);
            items.ForEach(x => list.Add(x));
            return list;
        }
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            GameObject go = v.StartsWith("@") ? Template(v.Substring(1), objs) : Resolve(v, objs, at);
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            return Get(go, t) ?? go.AddComponent(t);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return New(t);
        return Convert(v, t);
    }

    // The component of that type the object really holds, else null (no placeholder).
    static T Get<T>(GameObject go) where T : Component => (T)Get(go, typeof(T));
    static Component Get(GameObject go, Type t) => go.GetComponents(t).FirstOrDefault(c => c != null);

    static object New(Type t) => Activator.CreateInstance(t, true);

    // A prefab asset kept under an inactive holder: not found by GameObject.Find, its scripts asleep.
    static GameObject Template(string part, List<GameObject> objs)
    {
        GameObject holder = objs.FirstOrDefault(o => o.name == "[assets]");
        if (holder == null)
        {
            holder = new GameObject("[assets]");
            holder.SetActive(false);
            objs.Add(holder);
        }
        return Build(Scenes.Parts[part], holder.transform, objs);
    }

    // An object of the scene by name or path, looked for first among the setter's own children.
    static GameObject Resolve(string path, List<GameObject> objs, GameObject at)
    {
        string[] parts = path.Split('/');
        return objs.Where(g => g.name == parts[0]).OrderBy(g => g.transform.IsChildOf(at.transform) ? 0 : 1).Select(g => Descend(g, parts)).FirstOrDefault(g => g != null)
            ?? throw new ArgumentException("table: no object " + path);
    }

    static object Convert(string v, Type t)
    {
        if (t == typeof(string)) return v;
        if (t.IsEnum) return Enum.Parse(t, v);
        return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }

    static Type TypeOf(string name)
    {
        if (types == null)
        {
            types = new Dictionary<string, Type>();
            foreach (Assembly a in new[] { typeof(MenuManager).Assembly, typeof(GameObject).Assembly })
                foreach (Type t in a.GetTypes())
                    if (!t.IsNested && !t.Name.Contains("<") && !types.ContainsKey(t.Name))
                        types[t.Name] = t;
        }
        return types.TryGetValue(name, out Type r) ? r : throw new ArgumentException("no type " + name);
    }
}
