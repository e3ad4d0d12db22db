using System;
using System.Collections.Generic;
using System.IO;

namespace Handelabra
{
    /// <summary>
    /// The engine's log. Each message goes to the subscribers of its event, or to the console
    /// when there are none (warnings and errors to standard error). Messages below Level are
    /// dropped, and so are debug messages of a LogName that is not switched on, or while Silent.
    /// </summary>
    public static class Log
    {
        private static readonly HashSet<LogName> _enabledLogNames = new HashSet<LogName>();

        public static event Action<string> DebugDelegate;
        public static event Action<string> WarningDelegate;
        public static event Action<string> ErrorDelegate;

        public static LogLevel Level { get; set; } = LogLevel.Debug;

        /// <summary>
        /// Mutes debug messages while true; the same switch as LogName.Silent.
        /// </summary>
        public static bool Silent
        {
            get { return IsLogNameEnabled(LogName.Silent); }
            set { ToggleLogName(LogName.Silent, value); }
        }

        public static bool IsLogNameEnabled(LogName logName)
        {
            return _enabledLogNames.Contains(logName);
        }

        public static void ToggleLogName(LogName logName, bool enabled)
        {
            if (enabled)
            {
                _enabledLogNames.Add(logName);
            }
            else
            {
                _enabledLogNames.Remove(logName);
            }
        }

        public static void Debug(string message)
        {
            if (!Silent)
            {
                Write(LogLevel.Debug, DebugDelegate, Console.Out, "", message);
            }
        }

        public static void Debug(LogName logName, string message)
        {
            if (IsLogNameEnabled(logName))
            {
                Debug(message);
            }
        }

        public static void Warning(string message)
        {
            Write(LogLevel.Warning, WarningDelegate, Console.Error, "WARNING: ", message);
        }

        public static void Error(string message)
        {
            Write(LogLevel.Error, ErrorDelegate, Console.Error, "ERROR: ", message);
        }

        private static void Write(LogLevel level, Action<string> subscribers, TextWriter console, string consolePrefix, string message)
        {
            if (level < Level)
            {
                return;
            }
            if (subscribers != null)
            {
                subscribers(message);
            }
            else
            {
                console.WriteLine(consolePrefix + message);
            }
        }
    }
}
