// Stand-in for the ad, offer and notification plug-ins (AAds, PlayHaven, Burstly, ANotificationManager) used by the game's scripts; not their code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Ads: no ad network here; each call is recorded in Calls and printed.</summary>
public static class AAds
{
    public static readonly List<string> Calls = new List<string>();

    static void Record(string call)
    {
        Calls.Add(call);
        Engine.Print("ads", call);
    }

    public static class Custom
    {
        /// <summary>Whether an ad of the placement is on screen: none is ever shown here.</summary>
        public static bool IsActive(string placement) { return false; }

        public static void Show(string placement, int width, int height, int flags)
        {
            Record("custom show " + placement + " " + width + "x" + height + " flags " + flags);
        }
    }

    public static class Banner
    {
        public static void Show() { Record("banner show"); }
        public static void Hide() { Record("banner hide"); }
    }

    public static class Tapjoy
    {
        /// <summary>The offer points the user has earned: none here.</summary>
        public static int Points = 0;

        public static void GetPoints() { Record("tapjoy points " + Points); }
        public static void ShowFullScreenAd() { Record("tapjoy full screen ad"); }
        public static void ShowOffers() { Record("tapjoy offer wall"); }

        public static void SpendPoints(int points)
        {
            Points -= points;
            Record("tapjoy spend " + points + ", left " + Points);
        }
    }
}

namespace PlayHaven
{
    public enum PurchaseResolution { Buy, Cancel, Error }

    /// <summary>Content requests of placements: recorded in AAds.Calls and printed (no content here).</summary>
    public static class Content
    {
        public static void Request(string placement, bool blocking)
        {
            AAds.Calls.Add("playhaven " + placement);
            Engine.Print("ads", "playhaven " + placement + (blocking ? " (blocking)" : ""));
        }
    }
}

namespace Zenmetor.Burstly.Internal.API
{
    public class BurstlyAPI
    {
        public static BurstlyAPI Instance = new BurstlyAPI();

        /// <summary>The version of this stand-in's assembly.</summary>
        public string GetSDKVersion() { return typeof(BurstlyAPI).Assembly.GetName().Version.ToString(); }
    }
}

/// <summary>Local notifications: scheduled ones are recorded in Scheduled ("seconds text [data]") and printed (nothing is shown).</summary>
public static class ANotificationManager
{
    public static readonly List<string> Scheduled = new List<string>();
    static bool s_enabled = true;

    public static void SetEnabled(bool enabled)
    {
        s_enabled = enabled;
        Engine.Print("notify", "notifications " + (enabled ? "on" : "off"));
    }

    public static void ScheduleNotificationSecFromNow(int seconds, string text, string data)
    {
        if (!s_enabled)
        {
            Engine.Print("notify", "off, not scheduled: " + text);
            return;
        }
        Scheduled.Add(seconds + " " + text + " [" + data + "]");
        Engine.Print("notify", "in " + seconds + " s: " + text);
    }

    /// <summary>Cancels the scheduled notifications that carry this data.</summary>
    public static void CancelNotifications(string data)
    {
        int n = Scheduled.RemoveAll(s => s.EndsWith(" [" + data + "]"));
        Engine.Print("notify", "cancelled " + n + " [" + data + "]");
    }
}
