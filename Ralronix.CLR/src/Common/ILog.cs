using System;

namespace Ralronix.CLR.Common
{
    /// <summary>
    /// A named logger. Messages go to the trace listeners (System.Diagnostics.Trace).
    /// </summary>
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }

        void Info(string message);
        void DebugFormat(string format, params object[] args);
        void InfoFormat(string format, params object[] args);
        void WarnFormat(string format, params object[] args);
        void Warn(string message, Exception ex);
    }
}
