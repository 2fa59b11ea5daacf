using System;
using System.Globalization;
using System.IO;
using Ralronix.CLR.Common;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// Writes the session's latest environment readings to a log file (one line per timer
	/// tick), a new file per connection in the session's dated log folder.
	/// </summary>
	public class EnvironmentLog
	{
		public EnvironmentLog(Session session)
		{
			_session = session;
		}

		/// <summary>
		/// Starts a new log file with the next entry.
		/// </summary>
		public void Initialize()
		{
			lock (this)
			{
				_strFileName = null;
				_timeLastLogged = DateTime.MinValue;
			}
		}

		public void Reset()
		{
			Initialize();
		}

		/// <summary>
		/// Appends the latest environment reading, if a new one arrived since the last entry.
		/// </summary>
		public void LogEnvironmentData()
		{
			lock (this)
			{
				TxnClrEnvironment env = _session.MostRecentEnvironment;
				DateTime time = _session.TimeMostRecentEnvironment;
				if (env == null || time == _timeLastLogged)
				{
					return;
				}
				try
				{
					if (_strFileName == null)
					{
						_strFileName = _session.GenerateLogFileName("Environment", "env.csv", true);
						File.AppendAllText(_strFileName, "Time,TemperatureAir,TemperatureHead" + Environment.NewLine);
					}
					File.AppendAllText(_strFileName, String.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss},{1:F2},{2:F2}{3}",
						time, env.TemperatureAir, env.TemperatureHead, Environment.NewLine));
					_timeLastLogged = time;
				}
				catch (Exception ex)
				{
					MError.Dismiss("Unable to write the environment log", ex);
				}
			}
		}

		private Session _session;
		private string _strFileName;
		private DateTime _timeLastLogged;
	}
}
