// Stand-in of Unity's PlayerPrefs (a JSON file) and Resources.Load (JSON data beside the program): plain replacement, Unity can't run here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // One flat JSON object: ints as whole numbers, floats always with a '.', strings as strings.
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, object> data;
        static readonly JsonSerializerOptions readable = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static string FilePath
        {
            get => path ??= "playerprefs.json";
            set { path = value; data = null; }
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                        {
                            if (p.Value.ValueKind == JsonValueKind.String) data[p.Name] = p.Value.GetString();
                            else if (p.Value.ValueKind == JsonValueKind.Number)
                            {
                                string raw = p.Value.GetRawText();
                                if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && p.Value.TryGetInt32(out int i)) data[p.Name] = i;
                                else data[p.Name] = p.Value.GetSingle();
                            }
                        }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + FilePath + ": " + e.Message); }
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value ?? "";
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() => Data.Clear();

        public static void Save()
        {
            var sb = new StringBuilder("{");
            foreach (var kv in Data)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append("\n  ").Append(JsonSerializer.Serialize(kv.Key, readable)).Append(": ");
                if (kv.Value is float f)
                {
                    string t = float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "0";
                    sb.Append(t.IndexOfAny(new[] { '.', 'E' }) < 0 ? t + ".0" : t);
                }
                else if (kv.Value is int i) sb.Append(i.ToString(CultureInfo.InvariantCulture));
                else sb.Append(JsonSerializer.Serialize((string)kv.Value, readable));
            }
            sb.Append("\n}\n");
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (dir != "") Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    // Load: a ScriptableObject of the asked type, its public fields filled from Resources/<path>.json beside the program.
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var so = (ScriptableObject)Activator.CreateInstance(systemTypeInstance, true);
            Fill(so, doc.RootElement);
            so.name = Path.GetFileName(path);
            return so;
        }

        static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            for (var t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && json.TryGetProperty(f.Name, out var v))
                        f.SetValue(target, Convert(v, f.FieldType));
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(t))
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsArray)
            {
                var elem = t.GetElementType();
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array) foreach (var x in e.EnumerateArray()) items.Add(Convert(x, elem));
                var a = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var obj = Activator.CreateInstance(t, true);
            Fill(obj, e);
            return obj;
        }
    }
}
