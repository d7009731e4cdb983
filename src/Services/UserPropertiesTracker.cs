/*
 * Feeds analytics user properties: a session count kept in PlayerPrefs and a user id shared with
 * Firebase and AppsFlyer.
 */
using AppsFlyerSDK;
using Evvezo.Utils;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Session count and user id for analytics.
/// </summary>
public class UserPropertiesTracker : SingletonMono<UserPropertiesTracker>
{
    private const string PREF_SESSION_COUNT = "Pref_Session_Count";

    public void AddSessionCount()
    {
        // Each call counts one more session: with 4 stored it stores and reports 5, and the very
        // first call gives 1.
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
