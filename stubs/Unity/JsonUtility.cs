// Stand-in for Unity's JsonUtility: a small reflection (de)serialiser of the fields Unity serialises
// (public or [SerializeField], not [NonSerialized]; primitives, strings, enums, lists, arrays, nested [Serializable] classes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type is created here without a check, unlike Unity, whose FromJson rejects types
            // derived from UnityEngine.Object such as MonoBehaviour and ScriptableObject.
            object o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, objectToOverwrite, 0);
            }
        }

        // ------------------------------------------------------------------ fields
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                     && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType)
                    chain.Insert(0, t);
                fs = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && Supported(f.FieldType))
                    .ToArray();
                fieldCache[type] = fs;
                return fs;
            }
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(decimal)) return true;
            // Fields whose type derives from UnityEngine.Object are left out of the output and
            // ignored on reading in this stub, unlike Unity, which writes such references as an
            // object holding an instance ID.
            if (typeof(Object).IsAssignableFrom(t)) return false;
            Type e = Element(t);
            if (e != null) return Element(e) == null && Supported(e);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.GetCustomAttribute<SerializableAttribute>() != null || t.Namespace == "UnityEngine" && t.IsValueType;
        }

        static Type Element(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        // ------------------------------------------------------------------ writer
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, indent + 1, depth + 1);
            }
            if (!first) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty) sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(Real(((float)v).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (t == typeof(double)) { sb.Append(Real(((double)v).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (t == typeof(char)) { sb.Append((int)(char)v); return; }
            if (t.IsPrimitive || t == typeof(decimal)) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            Type e = Element(t);
            if (e != null)
            {
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object x in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, x, e, pretty, indent + 1, depth + 1);
                    }
                if (!first) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (v == null) v = depth < 10 ? Activator.CreateInstance(t, true) : null;
            if (v == null) { sb.Append("{}"); return; }
            WriteObject(sb, v, pretty, indent, depth);
        }

        static string Real(string s) =>
            s.Contains('.') || s.Contains('E') || s.Contains('N') || s.Contains('I') ? s : s + ".0";

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ------------------------------------------------------------------ reader
        static void ReadInto(JsonElement el, object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!el.TryGetProperty(f.Name, out JsonElement v)) continue;
                if (v.ValueKind == JsonValueKind.Null) continue;
                f.SetValue(obj, Read(v, f.FieldType, f.GetValue(obj), depth + 1));
            }
        }

        static object Read(JsonElement v, Type t, object existing, int depth)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, Number(v));
            if (t == typeof(char)) return (char)Number(v);
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(Number(v), t, CultureInfo.InvariantCulture);
            Type e = Element(t);
            if (e != null)
            {
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in v.EnumerateArray())
                        items.Add(x.ValueKind == JsonValueKind.Null ? Default(e) : Read(x, e, null, depth + 1));
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var l = (IList)Activator.CreateInstance(t);
                foreach (object x in items) l.Add(x);
                return l;
            }
            object o = existing ?? Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object && depth < 12) ReadInto(v, o, depth);
            return o;
        }

        static object Default(Type t) => t == typeof(string) ? "" : t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : null;

        static object Number(JsonElement v)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.Number:
                    if (v.TryGetInt64(out long l)) return l;
                    return v.GetDouble();
                case JsonValueKind.True: return 1L;
                case JsonValueKind.String:
                    if (long.TryParse(v.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long sl)) return sl;
                    if (double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double sd)) return sd;
                    return 0L;
                default: return 0L;
            }
        }
    }
}
