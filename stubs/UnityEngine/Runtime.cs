// Stand-in for the engine's (Unity's) runtime services: time, input, log, application, screen,
// saved preferences, resources, JSON and device information. The host sets what a device would
// give: the data folder, the app version, the input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static bool mouseHeld, mouseUp;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        /// <summary>
        /// The pointer is always at the middle of the screen in this stub, unlike Unity, which
        /// gives the real pointer position.
        /// </summary>
        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void EndFrame()
        {
            mouseUp = false;
            keysDown.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => FrameDriver.Write(message?.ToString());
        public static void LogError(object message) => FrameDriver.Write("Error: " + message);
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Always Android here, unlike Unity, which reports the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate;
        public static readonly List<string> openedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            // The link is only recorded and logged here, while Unity hands it to the system to
            // open.
            openedUrls.Add(url);
            Debug.Log("[Application] OpenURL " + url);
        }

        public static void Quit() => FrameDriver.RequestQuit();
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 2160;

        /// <summary>
        /// The fullscreen argument is ignored in this stub; Unity applies it.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }
    }

    /// <summary>Kept in a file under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value.ToString());
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed strings here, unlike Unity, which reads them from the device.
        /// </summary>
        public static string operatingSystem => "Android OS 13 / API-33 (stand-in device)";
        public static string deviceUniqueIdentifier => "stand-in-device-0001";
    }

    public static class AudioSettings
    {
        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
        {
            bufferLength = 256;
            numBuffers = 4;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs here; Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => Debug.Log("[Device] Vibrate");
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Reads the Resources folder that is copied beside the program.</summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            // Any type other than TextAsset gives null in this stub, and only .json and .txt files
            // are looked for, unlike Unity, which loads every asset type.
            if (typeof(T) != typeof(TextAsset)) return null;
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    /// <summary>Fills public and [SerializeField] fields from JSON, as the engine's serializer does.</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(int)) return (int)e.GetDouble();
            if (type == typeof(float)) return (float)e.GetDouble();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement i in e.EnumerateArray()) list.Add(Read(i, type.GetGenericArguments()[0]));
                return list;
            }
            if (e.ValueKind != JsonValueKind.Object) return null;
            object obj = Activator.CreateInstance(type, true);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || p.Value.ValueKind == JsonValueKind.Null) continue;
                f.SetValue(obj, Read(p.Value, f.FieldType));
            }
            return obj;
        }
    }
}
