using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evvezo.Utils;
using Firebase.Analytics;
using Firebase.RemoteConfig;

/// <summary>
/// Firebase analytics and remote config.
/// </summary>
public class FirebaseManager : SingletonMono<FirebaseManager>
{
    public void Init()
    {
        FirebaseRemoteConfig.DefaultInstance.FetchAndActivateAsync();
        Development.Log("Firebase initialized");
    }

    /// <summary>
    /// The remote value of the key, or an empty string when it has none.
    /// </summary>
    public string GetStringValueRemoteConfig(string key)
    {
        return FirebaseRemoteConfig.DefaultInstance.GetValue(key).StringValue;
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        Parameter[] firebaseParameters = (parameters ?? new Dictionary<string, object>())
            .Select(p => new Parameter(p.Key, System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)))
            .ToArray();
        FirebaseAnalytics.LogEvent(eventName, firebaseParameters);
    }
}
