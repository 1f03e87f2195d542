// Stand-in for the Unity engine: the running application (paths, scene loading, quitting, the log callback).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string s_PersistentDataPath, s_LoadedLevelName = "";

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) Directory.CreateDirectory(s_PersistentDataPath = Path.Combine(Environment.CurrentDirectory, "PersistentData"));
                return s_PersistentDataPath;
            }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        // The host runs the game's server on this machine, so it is always reachable.
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get { return s_LoadedLevelName; } }

        // Each load takes effect at the end of the frame; the Host's scene loader builds the scene.
        public static void LoadLevel(string name) { EngineLoop.QueueLoad(name, false, false); }
        public static void LoadLevelAdditive(string name) { EngineLoop.QueueLoad(name, true, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.QueueLoad(name, false, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.QueueLoad(name, true, true); }

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            foreach (var b in EngineLoop.s_Behaviours.ToArray()) if (!b.m_Destroyed) EngineLoop.CallByName(b, "OnApplicationQuit", null, true);
            PlayerPrefs.Save();
        }
        // No browser here: the URL goes to the log.
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        static bool s_InLog;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_InLog || logMessageReceived == null) return;
            s_InLog = true;
            try { logMessageReceived(condition, stackTrace, type); } finally { s_InLog = false; }
        }
    }
}
