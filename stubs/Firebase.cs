// Stand-in for the Firebase SDK: Analytics writes each call to the log; Remote Config answers the
// values that its replacement file (a JSON object of strings, named by ValuesFile) holds, else nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
    }

    public static class FirebaseAnalytics
    {
        public static void SetUserProperty(string name, string property) => Debug.Log("[Firebase] user property " + name + " = " + property);
        public static void SetUserId(string userId) => Debug.Log("[Firebase] user id = " + userId);
        public static void LogEvent(string name, params Parameter[] parameters) =>
            Debug.Log("[Firebase] event " + name + " {" + string.Join(", ", parameters.Select(p => p.name + "=" + p.value)) + "}");
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public class FirebaseRemoteConfig
    {
        /// <summary>The replacement for the console's values; the host names it.</summary>
        public static string ValuesFile;
        public static FirebaseRemoteConfig DefaultInstance { get; } = new FirebaseRemoteConfig();
        Dictionary<string, string> active = new Dictionary<string, string>();

        public Task<bool> FetchAndActivateAsync()
        {
            active = ValuesFile != null && File.Exists(ValuesFile)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(ValuesFile))
                : new Dictionary<string, string>();
            Debug.Log("[Firebase] remote config activated: " + active.Count + " values");
            return Task.FromResult(true);
        }

        public ConfigValue GetValue(string key) => new ConfigValue { StringValue = active.TryGetValue(key, out string v) ? v : string.Empty };
    }
}
