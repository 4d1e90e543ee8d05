// Stand-in for small platform plug-ins and scripts (NativeUtils, Android quality, Scaleform scale mode, BlurEffect) used by the game's scripts, and the plug-ins' main-thread callback queue; not their code.
using System;
using System.Collections.Concurrent;
using UnityEngine;

public static class NativeUtils
{
    public static bool IsNetworkAvailable() { return true; }
    public static long GetCurrentMemoryBytes() { return GC.GetTotalMemory(false); }
}

public enum AndroidQuality { Low, Medium, High }

public static class AndroidQualitySettings
{
    public static AndroidQuality Quality = AndroidQuality.High;

    public static void OverrideQualitySetting(AndroidQuality quality)
    {
        Quality = quality;
        Engine.Print("quality", "android quality " + quality);
    }
}

public enum ScaleformScaleMode { ShowAll, NoBorder }

/// <summary>The camera blur image effect: nothing is rendered here, so it only has its enabled flag.</summary>
public class BlurEffect : MonoBehaviour { }

/// <summary>
/// Runs the plug-ins' answers on the main thread, in the Update of a hidden object, as a plug-in
/// sends its callbacks to the game's scripts.
/// </summary>
internal class PluginCallbacks : MonoBehaviour
{
    static readonly ConcurrentQueue<Action> s_queue = new ConcurrentQueue<Action>();
    static PluginCallbacks s_instance;

    /// <summary>Creates the hidden object if needed; call on the main thread.</summary>
    public static void Ensure()
    {
        if (s_instance != null) return;
        GameObject go = new GameObject("PluginCallbacks");
        UnityEngine.Object.DontDestroyOnLoad(go);
        s_instance = go.AddComponent<PluginCallbacks>();
    }

    /// <summary>Queues an answer for the next frame (from any thread, after Ensure).</summary>
    public static void Enqueue(Action action) { s_queue.Enqueue(action); }

    /// <summary>Ensure and Enqueue (main thread).</summary>
    public static void Post(Action action)
    {
        Ensure();
        s_queue.Enqueue(action);
    }

    void Update()
    {
        int n = s_queue.Count;
        Action action;
        while (n-- > 0 && s_queue.TryDequeue(out action)) action();
    }
}
