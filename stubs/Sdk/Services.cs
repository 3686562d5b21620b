// Stand-ins for the analytics SDK (Flurry: events are logged), the Android reminder plugin
// (NotificationManager: keeps and logs the pending reminders) and the share plugin
// (NativeSocialShare: logs what it shares and answers true at the end of the frame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FlurrySDK
{
    public class Flurry
    {
        public enum LogLevel { VERBOSE, DEBUG, INFO, WARN, ERROR, ASSERT }

        public class Builder
        {
            bool crashReporting;
            bool logEnabled;
            LogLevel logLevel = LogLevel.WARN;

            public Builder WithCrashReporting(bool enabled)
            {
                crashReporting = enabled;
                return this;
            }

            public Builder WithLogEnabled(bool enabled)
            {
                logEnabled = enabled;
                return this;
            }

            public Builder WithLogLevel(LogLevel level)
            {
                logLevel = level;
                return this;
            }

            /// <summary>
            /// The builder's settings are ignored here: only the key is logged and no session
            /// starts.
            /// </summary>
            public void Build(string apiKey) => Debug.Log("Flurry: started with key " + apiKey);
        }

        public static void SetReportLocation(bool reportLocation) => Debug.Log("Flurry: report location " + reportLocation);

        public static void LogEvent(string eventName) => Debug.Log("Flurry: event " + eventName);
    }
}

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

    public static class NotificationManager
    {
        static readonly List<(DateTime at, string title, string message)> pending = new List<(DateTime, string, string)>();

        static NotificationManager() => UnityEngine.Services.OnReset += () => pending.Clear();

        /// <summary>
        /// The icon and its color are ignored here; only the delay, title and message are kept.
        /// </summary>
        public static int Send(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            pending.Add((DateTime.Now + delay, title, message));
            Debug.Log($"Notification: in {delay:hh\\:mm\\:ss} \"{title}\" \"{message}\" ({pending.Count} pending)");
            return pending.Count;
        }

        public static void CancelAll()
        {
            pending.Clear();
            Debug.Log("Notification: all cancelled");
        }
    }
}

public class NativeSocialShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string text, string url, string subject, Action<bool> callback)
    {
        Debug.Log($"Share: \"{text}\" {url} \"{subject}\"");
        Engine.EndOfFrame(() => callback(true));
    }
}
