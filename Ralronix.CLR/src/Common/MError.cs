using System;
using System.Text;

namespace Ralronix.CLR.Common
{
    /// <summary>
    /// Error helpers: an error is a key (e.g. "Timeout", "GetConfigCallFailed") followed by
    /// name/value pairs, which together form the exception's message.
    /// </summary>
    public static class MError
    {
        static readonly ILog log = LogManager.GetLogger();

        /// <summary>
        /// Forms "key (name1=value1, name2=value2)" from a key and name/value pairs.
        /// </summary>
        public static string FormatMessage(string key, object[] nameValuePairs)
        {
            StringBuilder sb = new StringBuilder(key);
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                sb.Append(i == 0 ? " (" : ", ").Append(nameValuePairs[i]).Append('=').Append(nameValuePairs[i + 1]);
            }
            if (nameValuePairs.Length > 1) sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// Always throws an exception for the key and name/value pairs.
        /// </summary>
        public static void Throw(string key, params object[] nameValuePairs)
        {
            throw new ApplicationException(FormatMessage(key, nameValuePairs));
        }

        /// <summary>
        /// Throws a new exception for the key and name/value pairs that wraps inner.
        /// </summary>
        public static void Cascade(string key, Exception inner, params object[] nameValuePairs)
        {
            throw new ApplicationException(FormatMessage(key, nameValuePairs), inner);
        }

        /// <summary>
        /// Passes an exception on to the caller unchanged.
        /// </summary>
        public static void Cascade(Exception ex)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
        }

        /// <summary>
        /// Logs an exception that is handled here and goes no further.
        /// </summary>
        public static void Dismiss(string message, Exception ex)
        {
            log.Warn(message, ex);
        }
    }
}
