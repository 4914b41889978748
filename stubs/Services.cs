// Stand-ins for Unity's service APIs that the game's framework hands on to: Analytics, Social (game center),
// Advertisements and iOS store review. Each writes one log line with what it was given and reports success;
// nothing is sent and no ad is shown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social.ReportProgress: " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (callback != null) callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore: " + score + " " + board);
            if (callback != null) callback(true);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show()
        {
            Debug.Log("Advertisement.Show");
        }
    }
}

namespace UnityEngine.iOS
{
    public static class Device
    {
        public static bool RequestStoreReview()
        {
            Debug.Log("Device.RequestStoreReview");
            return true;
        }
    }
}
