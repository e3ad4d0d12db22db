// Stand-in for UnityEngine (Unity's engine runtime): Debug (to the console), Time, KeyCode, script attributes.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>True when this stand-in was built in the Debug configuration.</summary>
#if DEBUG
        public static bool isDebugBuild { get { return true; } }
#else
        public static bool isDebugBuild { get { return false; } }
#endif

        public static void Log(object message) { Write(Console.Out, "", message, null); }
        public static void Log(object message, Object context) { Write(Console.Out, "", message, context); }
        public static void LogWarning(object message) { Write(Console.Out, "Warning: ", message, null); }
        public static void LogWarning(object message, Object context) { Write(Console.Out, "Warning: ", message, context); }
        public static void LogError(object message) { Write(Console.Error, "Error: ", message, null); }
        public static void LogError(object message, Object context) { Write(Console.Error, "Error: ", message, context); }
        public static void LogException(Exception exception) { Write(Console.Error, "Exception: ", exception, null); }
        public static void LogException(Exception exception, Object context) { Write(Console.Error, "Exception: ", exception, context); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        /// <summary>Pauses the editor in Unity; there is no editor here.</summary>
        public static void Break() { }

        private static void Write(System.IO.TextWriter writer, string kind, object message, Object context)
        {
            writer.WriteLine(kind + (message ?? "Null") + (ReferenceEquals(context, null) ? "" : " [" + context.name + "]"));
        }
    }

    /// <summary>Seconds since the program started; frames are taken as 60 a second.</summary>
    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time { get { return (float)clock.Elapsed.TotalSeconds; } }

        public static float deltaTime { get { return 1f / 60f; } }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319
    }

    /// <summary>The component needs one of this type on its GameObject (Unity adds it in the editor).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { this.m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { this.menuItem = itemName; }

        public string menuItem { get; }
    }
}
