using System;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Diagnostic lines of the targets, written to the log as information.
	/// </summary>
	public class DiagnosticLog
	{
		private static DiagnosticLog _instance = new DiagnosticLog();
		private ILog _log = LogManager.GetLogger("DiagnosticLog");

		private DiagnosticLog()
		{
		}

		/// <summary>
		/// The one diagnostic log.
		/// </summary>
		public static DiagnosticLog Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Logs a formatted line.
		/// </summary>
		public void Log(string format, params object[] args)
		{
			if (_log.IsInfoEnabled)
			{
				_log.InfoFormat(format, args);
			}
		}
	}
}
