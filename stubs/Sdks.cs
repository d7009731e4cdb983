// Stand-ins for the smaller SDKs: NiceVibrations (haptics), Facebook (init and the canvas payment,
// which is billing and answers unpaid, and the SDK example's menu, MenuBase), AppsFlyer
// (attribution), Android local notifications, and the TMPro namespace. Haptics, Facebook, AppsFlyer
// and the scheduled or cleared notifications are written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) => Debug.Log("[Haptic] " + type);
    }
}

namespace TMPro
{
    // A namespace exists in a referenced assembly only through a type.
    public class TMP_Text : Behaviour { }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IPayResult : IResult { }

    class PayResult : IPayResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] initialized");
            // The callback runs at once, inside Init, while the Facebook SDK initializes
            // asynchronously and calls it later.
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[Facebook] app activated");

        public static class Canvas
        {
            /// <summary>Billing: no payment is ever made.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
                string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Debug.Log("[Facebook] Pay " + product + " action=" + action + " quantity=" + quantity);
                var result = string.IsNullOrEmpty(product)
                    ? new PayResult { Error = "The product is missing", RawResult = "{\"error\":\"The product is missing\"}" }
                    : new PayResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
                callback?.Invoke(result);
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    /// <summary>The SDK example's menu: draws through GUILayout and keeps the last result.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        public static string LastResponse = string.Empty;

        protected abstract void GetGui();

        void OnGUI() => GetGui();

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
        }

        protected bool Button(string label) => GUILayout.Button(label);

        protected void HandleResult(IResult result)
        {
            LastResponse = result == null ? "No result" : !string.IsNullOrEmpty(result.Error) ? "Failed: " + result.Error
                : result.Cancelled ? "Not paid, cancelled: " + result.RawResult : "Paid: " + result.RawResult;
            Debug.Log("[Facebook] " + LastResponse);
        }
    }
}

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static void initSDK(string devKey, string appID) => Debug.Log("[AppsFlyer] init " + appID);
        public static void startSDK() => Debug.Log("[AppsFlyer] started");
        public static void setCustomerUserId(string id) => Debug.Log("[AppsFlyer] customer user id = " + id);
        public static void sendEvent(string eventName, Dictionary<string, string> eventValues) =>
            Debug.Log("[AppsFlyer] event " + eventName + " {" + string.Join(", ", eventValues ?? new Dictionary<string, string>()) + "}");
    }
}

namespace Unity.Notifications.Android
{
    public enum Importance { Default }

    public class AndroidNotificationChannel
    {
        public string Id, Name, Description;
        public Importance Importance;
    }

    public class AndroidNotification
    {
        public string Title, Text;
        public DateTime FireTime;
    }

    public class AndroidNotificationIntentData
    {
        public AndroidNotification Notification;
    }

    public static class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotification> scheduled = new List<AndroidNotification>();
        /// <summary>The notification that opened the app, if the host says one did.</summary>
        public static AndroidNotificationIntentData openedFrom;

        /// <summary>
        /// The channel is ignored, and SendNotification does not check that its channelId was
        /// registered, unlike Android, where a notification needs an existing channel.
        /// </summary>
        public static void RegisterNotificationChannel(AndroidNotificationChannel channel) { }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            scheduled.Add(notification);
            Debug.Log("[Notifications] scheduled \"" + notification.Title + "\" at " + notification.FireTime.ToString("u"));
            // The returned id is the list's new length. For example, after
            // CancelAllScheduledNotifications the next notification gets id 1 again, whereas
            // Android assigns its own ids.
            return scheduled.Count;
        }

        public static void CancelAllScheduledNotifications() => scheduled.Clear();
        public static void CancelAllDisplayedNotifications() => Debug.Log("[Notifications] cleared the shown notifications");
        public static AndroidNotificationIntentData GetLastNotificationIntent() => openedFrom;
    }
}
