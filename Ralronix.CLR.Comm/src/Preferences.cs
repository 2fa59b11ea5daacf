/*
 * Loads user settings from one registry key into public properties when constructed, and SaveToReg
 * writes every property but DisplayFormat back to that key. A missing key or a malformed value
 * does not fail the load; each Get helper returns the default passed to it. Ints and booleans (as
 * 1 or 0) are stored as integer values and doubles as invariant round-trip strings, so the parse
 * helpers read each of them through its string form. DisplayFormat returns a shared instance and
 * is neither read nor saved here.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.Comm
{
	/// <summary>
	/// User preferences of the laser radar software, kept in the registry under
	/// HKCU\Software\Ralronix\CLR\Preferences. A new instance reads the stored values (or the
	/// defaults); SaveToReg writes them all back.
	/// </summary>
	public class Preferences
	{
		private const string c_strKey = @"Software\Ralronix\CLR\Preferences";

		public Preferences()
		{
			// OpenSubKey returns null when the key does not exist yet, for example on a first run,
			// and every helper then yields its default.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(c_strKey);
			try
			{
				DefaultCLRSystem = GetStr(key, "DefaultCLRSystem", "");
				AutoConnectTimeout = GetInt(key, "AutoConnectTimeout", 10000);
				GeneralTimeout = GetInt(key, "GeneralTimeout", 5000);
				// The stored int is cast to Compensation without checking that it names a defined
				// member.
				Compensations = (Compensation)GetInt(key, "Compensations", (int)Compensation.AllOn);
				CrosshairColor = GetStr(key, "CrosshairColor", "Red");
				DefaultToolingBallRadius = GetDouble(key, "DefaultToolingBallRadius", 0.0127);

				LogDirectory = GetStr(key, "LogDirectory", @"C:\CLR\Log\");
				EnvironmentLogEnabled = GetInt(key, "EnvironmentLogEnabled", 1) != 0;
				EnvironmentLogDelay = GetInt(key, "EnvironmentLogDelay", 60);

				AutoTransferEnabled = GetInt(key, "AutoTransferEnabled", 0) != 0;
				AutoTransferRemoteDirectory = GetStr(key, "AutoTransferRemoteDirectory", "/log");
				AutoTransferLocalDirectory = GetStr(key, "AutoTransferLocalDirectory", @"C:\CLR\Log\LR\");
				DeleteRemoteFilesDuringAutoTransfer = GetInt(key, "DeleteRemoteFilesDuringAutoTransfer", 1) != 0;
				FTPDefaultUser = GetStr(key, "FTPDefaultUser", "anonymous");
				FTPDefaultPwd = GetStr(key, "FTPDefaultPwd", "");
				FTPPort = GetInt(key, "FTPPort", 21);

				RelativeMCMCalibrationPasses = GetInt(key, "RelativeMCMCalibrationPasses", 2);
				RelativeMCMValidationPasses = GetInt(key, "RelativeMCMValidationPasses", 1);
				RelativeMCMAzThreshold = GetDouble(key, "RelativeMCMAzThreshold", 5.0);
				RelativeMCMElThreshold = GetDouble(key, "RelativeMCMElThreshold", 5.0);
				RelativeMCMRangeThreshold = GetDouble(key, "RelativeMCMRangeThreshold", 0.00005);
				RelativeMCMCalibrationQuality = GetDouble(key, "RelativeMCMCalibrationQuality", 70.0);
				RelativeMCMValidationQuality = GetDouble(key, "RelativeMCMValidationQuality", 70.0);
				RelativeMCMValidationBacksite = GetInt(key, "RelativeMCMValidationBacksite", 1) != 0;
			}
			finally
			{
				// The key is closed even if a read throws. The null check covers a key that was
				// never found.
				if (key != null) key.Close();
			}
		}

		public void SaveToReg()
		{
			// CreateSubKey opens the key with write access, creating it if needed, so saving also
			// works on a first run.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(c_strKey);
			try
			{
				// Null strings are written as "", so after a reload the property holds "" and not
				// its default. For example, a null LogDirectory comes back as "" rather than the
				// default folder.
				key.SetValue("DefaultCLRSystem", DefaultCLRSystem ?? "");
				key.SetValue("AutoConnectTimeout", AutoConnectTimeout);
				key.SetValue("GeneralTimeout", GeneralTimeout);
				key.SetValue("Compensations", (int)Compensations);
				key.SetValue("CrosshairColor", CrosshairColor ?? "");
				SetDouble(key, "DefaultToolingBallRadius", DefaultToolingBallRadius);

				key.SetValue("LogDirectory", LogDirectory ?? "");
				key.SetValue("EnvironmentLogEnabled", EnvironmentLogEnabled ? 1 : 0);
				key.SetValue("EnvironmentLogDelay", EnvironmentLogDelay);

				key.SetValue("AutoTransferEnabled", AutoTransferEnabled ? 1 : 0);
				key.SetValue("AutoTransferRemoteDirectory", AutoTransferRemoteDirectory ?? "");
				key.SetValue("AutoTransferLocalDirectory", AutoTransferLocalDirectory ?? "");
				key.SetValue("DeleteRemoteFilesDuringAutoTransfer", DeleteRemoteFilesDuringAutoTransfer ? 1 : 0);
				key.SetValue("FTPDefaultUser", FTPDefaultUser ?? "");
				key.SetValue("FTPDefaultPwd", FTPDefaultPwd ?? "");
				key.SetValue("FTPPort", FTPPort);

				key.SetValue("RelativeMCMCalibrationPasses", RelativeMCMCalibrationPasses);
				key.SetValue("RelativeMCMValidationPasses", RelativeMCMValidationPasses);
				SetDouble(key, "RelativeMCMAzThreshold", RelativeMCMAzThreshold);
				SetDouble(key, "RelativeMCMElThreshold", RelativeMCMElThreshold);
				SetDouble(key, "RelativeMCMRangeThreshold", RelativeMCMRangeThreshold);
				SetDouble(key, "RelativeMCMCalibrationQuality", RelativeMCMCalibrationQuality);
				SetDouble(key, "RelativeMCMValidationQuality", RelativeMCMValidationQuality);
				key.SetValue("RelativeMCMValidationBacksite", RelativeMCMValidationBacksite ? 1 : 0);
			}
			finally
			{
				key.Close();
			}
		}

		#region Preferences
		/// <summary>The instrument to connect to: "host:port[,name]".</summary>
		public string DefaultCLRSystem { get; set; }
		/// <summary>Time to keep trying to connect (ms).</summary>
		public int AutoConnectTimeout { get; set; }
		/// <summary>Time to wait for a reply (ms).</summary>
		public int GeneralTimeout { get; set; }
		/// <summary>Compensation requested with positions and measurements.</summary>
		public Compensation Compensations { get; set; }
		/// <summary>Colour name of the video crosshair.</summary>
		public string CrosshairColor { get; set; }
		/// <summary>Radius of the tooling balls (m).</summary>
		public double DefaultToolingBallRadius { get; set; }

		/// <summary>Folder of the local log files, ending with a folder separator.</summary>
		public string LogDirectory { get; set; }
		/// <summary>
		/// Any non-zero stored int reads back as true.
		/// </summary>
		public bool EnvironmentLogEnabled { get; set; }
		/// <summary>Period of the environment log (s).</summary>
		public int EnvironmentLogDelay { get; set; }

		/// <summary>Download the instrument's log files when it reports a full disk.</summary>
		public bool AutoTransferEnabled { get; set; }
		public string AutoTransferRemoteDirectory { get; set; }
		public string AutoTransferLocalDirectory { get; set; }
		public bool DeleteRemoteFilesDuringAutoTransfer { get; set; }
		public string FTPDefaultUser { get; set; }
		public string FTPDefaultPwd { get; set; }
		/// <summary>FTP port of the instrument (21).</summary>
		public int FTPPort { get; set; }

		public int RelativeMCMCalibrationPasses { get; set; }
		public int RelativeMCMValidationPasses { get; set; }
		/// <summary>Azimuth threshold (arc-seconds).</summary>
		public double RelativeMCMAzThreshold { get; set; }
		/// <summary>Elevation threshold (arc-seconds).</summary>
		public double RelativeMCMElThreshold { get; set; }
		/// <summary>Range threshold (m).</summary>
		public double RelativeMCMRangeThreshold { get; set; }
		public double RelativeMCMCalibrationQuality { get; set; }
		public double RelativeMCMValidationQuality { get; set; }
		public bool RelativeMCMValidationBacksite { get; set; }

		/// <summary>
		/// Returns a shared instance rather than a stored value, so SaveToReg does not persist it.
		/// </summary>
		public DisplayFormat DisplayFormat
		{
			get { return DisplayFormat.TheInstance; }
		}
		#endregion

		#region Registry helpers
		private static string GetStr(RegistryKey key, string name, string def)
		{
			// If the key or the value is missing, the default is returned; any other stored type
			// is turned into text with ToString.
			object o = key == null ? null : key.GetValue(name);
			return o == null ? def : o.ToString();
		}

		private static int GetInt(RegistryKey key, string name, int def)
		{
			int n;
			// A missing value passes null to TryParse, which fails and yields the default. A
			// stored DWORD arrives as an int and parses from its text, and a string such as "abc"
			// also falls back to the default.
			return Int32.TryParse(GetStr(key, name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : def;
		}

		private static double GetDouble(RegistryKey key, string name, double def)
		{
			double d;
			// NumberStyles.Float allows a sign, a decimal point and an exponent but no group
			// separators, so "1,5" fails and returns the default.
			return Double.TryParse(GetStr(key, name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : def;
		}

		private static void SetDouble(RegistryKey key, string name, double d)
		{
			// The "R" format writes a string that parses back to the same double. For example,
			// 0.0127 is stored as "0.0127", and GetDouble reads it with the same invariant
			// culture.
			key.SetValue(name, d.ToString("R", CultureInfo.InvariantCulture));
		}
		#endregion
	}
}
