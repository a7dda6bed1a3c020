// Stand-in for Unity's UnityEngine.Application and the device statics Screen, SystemInfo, Handheld, Input (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        IPhonePlayer = 8,
        Android = 11,
        WebGLPlayer = 17,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
    }

    public static class Application
    {
        private static string s_dataPath;
        private static string s_persistentDataPath;

        // Links opened by the game, in order (read by the host and tests).
        public static readonly List<string> OpenedUrls = new List<string>();

        // Set when the game asks to quit; the host ends the run.
        public static bool QuitRequested { get; private set; }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Korean;
        public static int targetFrameRate { get; set; } = -1;

        // The project's src folder: env GAME_DATA_PATH, else the nearest folder upward holding src/Assets.
        public static string dataPath
        {
            get { return s_dataPath ?? (s_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? FindDataPath()); }
            set { s_dataPath = value; }
        }

        public static string streamingAssetsPath => dataPath + "/Assets/StreamingAssets";

        // Env PERSISTENT_DATA_PATH, else PersistentData in the current directory; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = s_persistentDataPath ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
            set { s_persistentDataPath = value; }
        }

        private static string FindDataPath()
        {
            for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets"))) return Path.Combine(dir.FullName, "src");
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        // Unloads the current scene and lets PlayerLoop.SceneLoader build the named one (next frame).
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return PlayerLoop.RequestSceneLoad(levelName);
        }

        internal static void ResetState()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
            targetFrameRate = -1;
            Input.s_pressFrame = -1;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Headless";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;

        // A stable id for this install, kept in a file under persistentDataPath.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Handheld
    {
        // Nothing to vibrate here.
        public static void Vibrate()
        {
        }
    }

    // No touches or keys reach the game, except a key the host presses (Android's back key is Escape).
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        internal static int s_pressFrame = -1;

        public static bool multiTouchEnabled { get; set; } = true;

        // The key is down during the next frame.
        public static void PressKey(KeyCode key)
        {
            if (s_pressFrame != Time.frameCount + 1) s_pressed.Clear();
            s_pressFrame = Time.frameCount + 1;
            s_pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_pressFrame == Time.frameCount && s_pressed.Contains(key);
        }
    }
}
