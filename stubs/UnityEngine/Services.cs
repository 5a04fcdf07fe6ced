// Stand-in for the Unity engine (UnityEngine): the log, the application, assets from Resources,
// PlayerPrefs kept in a file, and JsonUtility over serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[Log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }

        public static void LogException(Exception exception)
        {
            string where = (exception.StackTrace ?? "").Split('\n').FirstOrDefault() ?? "";
            Console.WriteLine("[Exception] " + exception.GetType().Name + ": " + exception.Message + " " + where.Trim());
        }
    }

    public static class Application
    {
        /// <summary>True while the loop runs; a host sets it false to act as the editor.</summary>
        public static bool isPlaying = true;
        /// <summary>
        /// Fixed at false; in Unity this is true when the game runs inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>The browser stand-in: prints the address.</summary>
        public static void OpenURL(string url) { Console.WriteLine("[browser] " + url); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Reads Resources/NAME.json beside the program. Its "type" names the asset: a component,
        /// which comes back on a GameObject with its fields filled from the file, or another asset
        /// such as an AudioMixer. No file gives null.
        /// </summary>
        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string typeName;
            using (JsonDocument doc = JsonDocument.Parse(json)) typeName = doc.RootElement.GetProperty("type").GetString();
            Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .First(t => t.Name == typeName && typeof(Object).IsAssignableFrom(t));
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject holder = GameObject.CreateAsset(path);
                JsonUtility.FromJsonOverwrite(json, holder.AddComponent(type));
                asset = holder;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                JsonUtility.FromJsonOverwrite(json, asset);
                asset.name = path;
            }
            loaded[path] = asset;
            return asset;
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "word-game", "playerprefs.json");

        /// <summary>The file the preferences live in; setting it reads that file afresh.</summary>
        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(filePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath)) : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>Written through to the file at once, so the next start sees it.</summary>
        public static void SetString(string key, string value)
        {
            // Unity keeps changes in memory and writes them out on PlayerPrefs.Save or on
            // quitting, not on each call.
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, JsonSerializer.Serialize(values));
        }
    }

    /// <summary>Public and [SerializeField] fields only, never properties; enums as numbers.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream)) Write(writer, obj, obj.GetType());
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            // Any type is built, components and other engine objects included; Unity's FromJson
            // refuses MonoBehaviour and ScriptableObject types and wants FromJsonOverwrite on an
            // existing instance for them.
            object target = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) ReadFields(doc.RootElement, objectToOverwrite);
        }

        static void Write(Utf8JsonWriter w, object value, Type type)
        {
            if (value == null && type == typeof(string)) w.WriteStringValue("");
            else if (value == null) w.WriteNullValue();
            else if (value is Object) { w.WriteStartObject(); w.WriteNumber("instanceID", ((Object)value).GetInstanceID()); w.WriteEndObject(); }
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (value is string) w.WriteStringValue((string)value);
            else if (value is bool) w.WriteBooleanValue((bool)value);
            else if (value is float) w.WriteNumberValue((float)value);
            else if (value is double) w.WriteNumberValue((double)value);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else if (value is IList)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (object item in (IList)value) Write(w, item, element);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                foreach (FieldInfo f in Object.SerializedFields(type))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value), f.FieldType);
                }
                w.WriteEndObject();
            }
        }

        static void ReadFields(JsonElement element, object target)
        {
            foreach (FieldInfo f in Object.SerializedFields(target.GetType()))
            {
                JsonElement property;
                if (element.TryGetProperty(f.Name, out property)) f.SetValue(target, Read(property, f.FieldType));
            }
        }

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type == typeof(float)) return e.GetSingle();
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(item => Read(item, element)).ToList();
                IList result = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray) result[i] = items[i]; else result.Add(items[i]);
                return result;
            }
            object made = Activator.CreateInstance(type, true);
            ReadFields(e, made);
            return made;
        }
    }
}
