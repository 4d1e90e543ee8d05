// Stand-in for the social and analytics plug-ins (ASocial Facebook/Amazon, Kontagent, Flurry) used by the game's scripts; not their code.
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.ASocial
{
    /// <summary>Facebook sign-in: no network here, Login signs in at once and the state is kept.</summary>
    public static class Facebook
    {
        static bool s_loggedIn;

        public static bool IsLoggedIn() { return s_loggedIn; }

        public static void Login(string[] permissions)
        {
            s_loggedIn = true;
            Engine.Print("facebook", "logged in (" + string.Join(", ", permissions) + ")");
        }

        public static void Logout()
        {
            s_loggedIn = false;
            Engine.Print("facebook", "logged out");
        }

        /// <summary>Wall posts and friend requests sent, one line each.</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void PostToWall(string link, string description, string picture, string linkText, string caption)
        {
            Send("post " + link + " | " + description + " | " + picture + " | " + linkText + " | " + caption);
        }

        public static void SendRequest(string message, string notification)
        {
            Send("request " + message + " | " + notification);
        }

        static void Send(string line)
        {
            Sent.Add(line);
            Engine.Print("facebook", line);
        }
    }

    /// <summary>Amazon game service: synced achievements are recorded in Synced and printed.</summary>
    public static class Amazon
    {
        public static readonly List<string> Synced = new List<string>();

        public static void Sync(string achievement, string data)
        {
            Synced.Add(achievement);
            Engine.Print("amazon", "sync " + achievement);
        }
    }
}

namespace AStats
{
    /// <summary>Analytics: events are recorded in Events and printed.</summary>
    public static class Kontagent
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string eventName, params string[] keyValues)
        {
            string line = eventName + " " + string.Join(" ", keyValues);
            Events.Add(line);
            Engine.Print("stats", line);
        }

        public static void RevenueTracking(int value)
        {
            string line = "revenue " + value;
            Events.Add(line);
            Engine.Print("stats", line);
        }
    }
}

/// <summary>Analytics: events are recorded in Events and printed.</summary>
public static class CFlurry
{
    public static readonly List<string> Events = new List<string>();

    public static void LogEvent(string eventId, Dictionary<string, object> parameters)
    {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, object> p in parameters) pairs.Add(p.Key + "=" + p.Value);
        string line = eventId + " " + string.Join(" ", pairs);
        Events.Add(line);
        Engine.Print("flurry", line);
    }
}
