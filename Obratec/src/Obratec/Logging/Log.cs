using System;
using System.IO;
using log4net;

namespace Obratec.Logging
{
	/// <summary>
	/// A named log over log4net. Write appends a line to a log file of its own.
	/// </summary>
	public class Log
	{
		private static object fileLock = new object();
		private string _name;
		private ILog _log;

		public Log(string name)
		{
			_name = name;
			_log = LogManager.GetLogger(name);
		}

		/// <summary>
		/// The file Write appends to for this log: the log's name with ".log", in the temporary
		/// folder.
		/// </summary>
		public string LogFileName
		{
			get { return Path.Combine(Path.GetTempPath(), _name + ".log"); }
		}

		public void Debug(string message)
		{
			_log.Debug(message);
		}

		public void Info(string message)
		{
			_log.Info(message);
		}

		public void Error(string message, Exception exception)
		{
			_log.Error(message, exception);
		}

		/// <summary>
		/// Appends the message to the file, prefixed with its level, and passes it to the log.
		/// </summary>
		public void Write(string message, string fileName, int level)
		{
			lock (fileLock)
			{
				File.AppendAllText(fileName, level + " " + message + Environment.NewLine);
			}
			_log.Info(message);
		}
	}
}
