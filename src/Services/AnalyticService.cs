using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AppsFlyerSDK;
using Evvezo.Utils;

public enum ANALYTIC_MODULE
{
    ALL,
    ALL_EXCLUDE_APPSFLYER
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
