using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Ralronix.CLR.Common
{
    /// <summary>
    /// Hands out loggers by name. A logger writes "time level name - message" lines to the
    /// trace listeners; the level is read once from the appSettings key "LogLevel"
    /// (Debug, Info, Warn; default Info).
    /// </summary>
    public static class LogManager
    {
        enum Level { Debug, Info, Warn, Off }

        static readonly Level _level = ReadLevel();

        static Level ReadLevel()
        {
            Level level;
            string s = System.Configuration.ConfigurationManager.AppSettings["LogLevel"];
            return Enum.TryParse(s, true, out level) ? level : Level.Info;
        }

        /// <summary>
        /// Returns the logger named after the type whose code calls this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetLogger()
        {
            Type caller = new StackFrame(1, false).GetMethod().DeclaringType;
            return GetLogger(caller == null ? "" : caller.FullName);
        }

        public static ILog GetLogger(string name)
        {
            return new Logger(name);
        }

        class Logger : ILog
        {
            readonly string _name;

            public Logger(string name) { _name = name; }

            public bool IsDebugEnabled { get { return _level <= Level.Debug; } }
            public bool IsInfoEnabled { get { return _level <= Level.Info; } }
            public bool IsWarnEnabled { get { return _level <= Level.Warn; } }

            void Write(string level, string message)
            {
                Trace.WriteLine(String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}", DateTime.Now, level, _name, message));
            }

            public void Info(string message) { if (IsInfoEnabled) Write("INFO", message); }
            public void DebugFormat(string format, params object[] args) { if (IsDebugEnabled) Write("DEBUG", String.Format(format, args)); }
            public void InfoFormat(string format, params object[] args) { if (IsInfoEnabled) Write("INFO", String.Format(format, args)); }
            public void WarnFormat(string format, params object[] args) { if (IsWarnEnabled) Write("WARN", String.Format(format, args)); }
            public void Warn(string message, Exception ex) { if (IsWarnEnabled) Write("WARN", message + ": " + ex); }
        }
    }
}
