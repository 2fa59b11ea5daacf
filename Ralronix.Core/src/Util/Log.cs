/*
 * Wraps a log4net logger for one named component: setting the name picks the logger and saves its
 * current level, so TurnOff can silence it and TurnOn can restore it. Each logging method checks
 * that its level is enabled before writing. Flush, SetRemotingUri and Shutdown act on the whole
 * log4net repository, so they reconfigure every remoting appender or stop logging for all
 * instances, not only this component's logger.
 */
using System;
using System.Diagnostics;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace Ralronix.Core.Util
{
    public class Log
    {
        private string _componentName;
        private ILog _log;
        /// <summary>
        /// The level the logger had when the name was last set. In log4net a null level means it is
        /// inherited from the parent, and TurnOn restores it exactly as saved.
        /// </summary>
        private Level _logLevel;

        public Log(string componentName)
        {
            ComponentName = componentName;
        }

        public string ComponentName
        {
            get { return _componentName; }
            set
            {
                _componentName = value;
                // The cast needs log4net's hierarchy Logger. A new name re-reads the level, which
                // replaces the one saved for the old name.
                _log = LogManager.GetLogger(_componentName);
                _logLevel = ((Logger) _log.Logger).Level;
            }
        }

        public void TurnOn()
        {
            ((Logger) _log.Logger).Level = _logLevel;
        }

        /// <summary>
        /// Shuts down all of log4net, so every Log instance stops writing.
        /// </summary>
        public void Shutdown()
        {
            LogManager.Shutdown();
        }

        public void TurnOff()
        {
            ((Logger) _log.Logger).Level = Level.Off;
        }

        public void Flush()
        {
            Hierarchy h = (Hierarchy) LogManager.GetRepository();
            var appenders = h.GetAppenders();

            foreach (var appender in appenders)
            {
                if (appender is RemotingAppender)
                {
                    RemotingAppender remotingAppender = appender as RemotingAppender;
                    remotingAppender.Flush();
                    // With a buffer of one, each later event is sent as soon as it is logged;
                    // ActivateOptions applies the new size.
                    remotingAppender.BufferSize = 1;
                    remotingAppender.ActivateOptions();
                }
            }
        }

        public void SetRemotingUri(string uri)
        {
            Hierarchy h = (Hierarchy) LogManager.GetRepository();
            var appenders = h.GetAppenders();

            foreach (var appender in appenders)
            {
                if (appender is RemotingAppender)
                {
                    RemotingAppender remotingAppender = appender as RemotingAppender;
                    // A base uri U becomes U/LoggingSink; ActivateOptions makes the appender use
                    // the new sink.
                    remotingAppender.Sink = uri + "/LoggingSink";
                    remotingAppender.ActivateOptions();
                }
            }
        }

        public void Info(string message)
        {
            if (_log.IsInfoEnabled)
            {
                _log.Info(message);
            }
        }

        public void Debug(string message)
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug(message);
            }
        }

        public void Warn(string message)
        {
            if (_log.IsWarnEnabled)
            {
                _log.Warn(message);
            }
        }

        public void Error(string message)
        {
            if (_log.IsErrorEnabled)
            {
                _log.Error(message);
            }
        }

        public void Error(string message, Exception ex)
        {
            if (_log.IsErrorEnabled)
            {
                _log.Error(message, ex);
            }
        }

        public void Fatal(string message)
        {
            if (_log.IsFatalEnabled)
            {
                _log.Fatal(message);
            }
        }

        public void Fatal(string message, Exception ex)
        {
            if (_log.IsFatalEnabled)
            {
                _log.Fatal(message, ex);
            }
        }
    }
}
