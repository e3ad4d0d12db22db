// Stand-in for UnityEngine (Unity's engine runtime): Application, Screen, SystemInfo, PlayerPrefs, Input, Random.
// The platform is the operating system it runs on; there is no display, no graphics device and no input device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
                    : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>True: the program is running (there is no editor).</summary>
        public static bool isPlaying { get { return true; } }

        /// <summary>A folder of this machine kept between runs (created when asked for).</summary>
        public static string persistentDataPath { get { return Folder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)); } }

        public static string temporaryCachePath { get { return Folder(Path.GetTempPath()); } }

        /// <summary>The folder the program runs from.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static bool runInBackground { get; set; }

        /// <summary>
        /// Only stored: no frame loop runs here, so unlike Unity nothing is held to this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>There is no browser to open here.</summary>
        public static void OpenURL(string url) { }

        /// <summary>Ignored, as Unity ignores it in the editor: the host program decides when to end.</summary>
        public static void Quit() { }

        private static string Folder(string root)
        {
            string path = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "ViewStubs");
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>No display: a window of 1024 x 768 until the program sets another size.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1024;

        public static int height { get; private set; } = 768;

        public static bool fullScreen { get; set; }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// Holds only the current window size, where Unity lists every full-screen resolution the
        /// monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = width, height = height } }; } }

        /// <summary>
        /// The new size is readable at once here; Unity applies a resolution change only when the
        /// current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }

    /// <summary>No device is described here: the names are empty and the sizes 0.</summary>
    public static class SystemInfo
    {
        public static string operatingSystem { get { return ""; } }
        public static string deviceModel { get { return ""; } }
        public static string processorType { get { return ""; } }
        public static int processorCount { get { return 0; } }
        public static int systemMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return ""; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return ""; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int maxTextureSize { get { return 0; } }
    }

    /// <summary>Kept in memory; Save writes them to a file under persistentDataPath, which the first read loads.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> loaded;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs"); } }

        private static Dictionary<string, object> values
        {
            get
            {
                if (loaded == null)
                {
                    loaded = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using (var reader = new BinaryReader(File.OpenRead(FilePath)))
                        {
                            for (int count = reader.ReadInt32(); count > 0; count--)
                            {
                                string key = reader.ReadString();
                                char kind = reader.ReadChar();
                                loaded[key] = kind == 'i' ? reader.ReadInt32() : kind == 'f' ? (object)reader.ReadSingle() : reader.ReadString();
                            }
                        }
                    }
                }
                return loaded;
            }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        /// <summary>
        /// Only this call writes the file: Unity also writes PlayerPrefs when the application
        /// quits, but here changes not saved by this call are lost when the process ends.
        /// </summary>
        public static void Save()
        {
            using (var writer = new BinaryWriter(File.Create(FilePath)))
            {
                writer.Write(values.Count);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    writer.Write(pair.Key);
                    switch (pair.Value)
                    {
                        case int i: writer.Write('i'); writer.Write(i); break;
                        case float f: writer.Write('f'); writer.Write(f); break;
                        default: writer.Write('s'); writer.Write((string)pair.Value ?? ""); break;
                    }
                }
            }
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    /// <summary>No input device: nothing is ever pressed or moved.</summary>
    public static class Input
    {
        public static bool anyKeyDown { get { return false; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    /// <summary>No on-screen keyboard here.</summary>
    public class TouchScreenKeyboard
    {
        public static bool isSupported { get { return false; } }
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(0, 0, 0, 0); } }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// Seeds System.Random, whose sequence is not the one Unity's own generator yields for the
        /// same seed, so seeded results differ from Unity's.
        /// </summary>
        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>From 0 to 1, both included.</summary>
        public static float value { get { return (float)(generator.Next(0, (1 << 24) + 1) / (double)(1 << 24)); } }

        /// <summary>From min (included) to max (excluded); min when max is not above it.</summary>
        public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }

        /// <summary>From min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
