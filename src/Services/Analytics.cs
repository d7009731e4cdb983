using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppsFlyerSDK;
using Evvezo.Utils;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;

public enum ANALYTIC_MODULE
{
    ALL,
    ALL_EXCLUDE_APPSFLYER
}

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

/// <summary>
/// Sends an event to Firebase, and to AppsFlyer unless the module leaves it out.
/// </summary>
public class AnalyticService : SingletonMono<AnalyticService>
{
    public void LogEvent(string eventName, Dictionary<string, object> parameters, ANALYTIC_MODULE module)
    {
        FirebaseManager.Instance.LogEvent(eventName, parameters);
        if (module == ANALYTIC_MODULE.ALL)
        {
            AppsFlyer.sendEvent(eventName, (parameters ?? new Dictionary<string, object>())
                .ToDictionary(p => p.Key, p => System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }
    }
}

public class AppsFlyerService : Singleton<AppsFlyerService>
{
    private const string DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    private const string APP_ID = "YOUR_APP_ID";

    public void Init()
    {
        AppsFlyer.initSDK(DEV_KEY, APP_ID);
        AppsFlyer.startSDK();
    }
}

/// <summary>
/// Session count and user id for analytics.
/// </summary>
public class UserPropertiesTracker : SingletonMono<UserPropertiesTracker>
{
    private const string PREF_SESSION_COUNT = "Pref_Session_Count";

    public void AddSessionCount()
    {
        int sessions = PlayerPrefs.GetInt(PREF_SESSION_COUNT, 0) + 1;
        PlayerPrefs.SetInt(PREF_SESSION_COUNT, sessions);
        FirebaseAnalytics.SetUserProperty("session_count", sessions.ToString());
    }

    public void SetUID(string uid)
    {
        FirebaseAnalytics.SetUserId(uid);
        AppsFlyer.setCustomerUserId(uid);
    }
}
