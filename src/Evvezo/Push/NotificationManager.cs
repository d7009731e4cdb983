/*
 * Android push helpers kept as a singleton that survives scene loads: one method reports to
 * analytics the notification that launched the app, another clears the notifications still shown.
 */
using System.Collections.Generic;
using Evvezo.Utils;
using Unity.Notifications.Android;

namespace Evvezo.Push
{
    public class NotificationManager : SingletonMono<NotificationManager>
    {
        private bool isActiveLog;

        public void SetActiveLog(bool value)
        {
            isActiveLog = value;
        }

        /// <summary>
        /// Logs the push that opened the app, if one did.
        /// </summary>
        public void CheckFirstTimeComeFrom()
        {
            AndroidNotificationIntentData intent = AndroidNotificationCenter.GetLastNotificationIntent();
            // GetLastNotificationIntent gives null when the app was not opened from a
            // notification, so a normal launch logs and sends nothing.
            if (intent == null)
            {
                return;
            }
            // This flag gates only the console line, and Development.Log also checks its own flag;
            // the analytics event is sent either way.
            if (isActiveLog)
            {
                Development.Log("Push - opened from: " + intent.Notification.Title);
            }
            // ALL_EXCLUDE_APPSFLYER makes AnalyticService send this event to Firebase only.
            AnalyticService.Instance.LogEvent("open_from_push", new Dictionary<string, object> { { "title", intent.Notification.Title } }, ANALYTIC_MODULE.ALL_EXCLUDE_APPSFLYER);
        }

        public void ClearAllShowingNotification()
        {
            AndroidNotificationCenter.CancelAllDisplayedNotifications();
        }
    }
}
