// Stand-in for the AJavaTools Android helper plug-in used by the game's scripts; not its code.
using UnityEngine;

namespace AJavaTools
{
    public static class Properties
    {
        public static string GetBuildType() { return "google"; }
        public static string GetBuildLocale() { return "default"; }
        public static string GetBuildTag() { return "local"; }
    }

    public static class GameInfo
    {
        public static string GetPackageName() { return "com.example.covershooter"; }
    }

    public static class Internet
    {
        /// <summary>The game's store page: a local address.</summary>
        public static string GetGameURL() { return "http://127.0.0.1/game"; }
    }

    public static class UI
    {
        public static void ShowAlert(string objectName, string callback, string title, string message, string yes, string no, string neutral)
        {
            Engine.Print("alert", title + " | " + message + " [" + yes + "] [" + no + "]" + (neutral == "" ? "" : " [" + neutral + "]"));
        }
    }

    public static class Backup
    {
        /// <summary>How often the game reported changed data to back up.</summary>
        public static int ChangeCount;

        public static void DataChanged() { ChangeCount++; }
    }

    public static class Util
    {
        public static object Activity;

        public static void Init(object activity) { Activity = activity; }

        /// <summary>The package signature check: there is no signed package here, so it is never valid.</summary>
        public static void VerifySignature()
        {
            Engine.Print("signature", "package signature not verified: no signed package");
        }
    }
}
