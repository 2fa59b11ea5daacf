using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// A configuration set of the instrument: INI-style text, values by [section] and key.
	/// A null section stands for the keys before the first section header.
	/// </summary>
	public class CfgGeneric
	{
		public CfgGeneric()
		{
		}

		public ConfigType ConfigType
		{
			get { return _type; }
			set { _type = value; }
		}

		public string this[string section, string key]
		{
			get
			{
				string val;
				return _values.TryGetValue(Key(section, key), out val) ? val : null;
			}
			set
			{
				string k = Key(section, key);
				if (!_values.ContainsKey(k)) { _order.Add(k); }
				_values[k] = value;
			}
		}

		/// <summary>
		/// Reads a value as a double (invariant culture); NaN when missing.
		/// </summary>
		public double GetDouble(string section, string key)
		{
			double d;
			return Double.TryParse(this[section, key], NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : Double.NaN;
		}

		public void SetDouble(string section, string key, double d)
		{
			this[section, key] = d.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The INI text of this set.
		/// </summary>
		public string Text
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				string strSection = "";
				foreach (string k in _order)
				{
					int i = k.IndexOf('\n');
					string sec = k.Substring(0, i);
					if (sec != strSection)
					{
						sb.Append('[').Append(sec).Append("]\r\n");
						strSection = sec;
					}
					sb.Append(k.Substring(i + 1)).Append('=').Append(_values[k]).Append("\r\n");
				}
				return sb.ToString();
			}
			set
			{
				_values.Clear();
				_order.Clear();
				string strSection = null;
				foreach (string line in (value ?? "").Split('\n'))
				{
					string s = line.Trim();
					if (s.StartsWith("[") && s.EndsWith("]"))
					{
						strSection = s.Substring(1, s.Length - 2);
					}
					else if (s.IndexOf('=') > 0)
					{
						int i = s.IndexOf('=');
						this[strSection, s.Substring(0, i).Trim()] = s.Substring(i + 1).Trim();
					}
				}
			}
		}

		private static string Key(string section, string key)
		{
			return (section ?? "") + "\n" + key;
		}

		private ConfigType _type;
		private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private List<string> _order = new List<string>();
	}

	/// <summary>
	/// Constants and limits of the self test, kept in the compensation configuration.
	/// </summary>
	public class SelfTestConstants
	{
		public double MirrorOffset;
		public double RefArmQualityThreshold;
		public double OffsetDeltaThreshold;
		public double OffsetStdDevThreshold;
		public double MeanQualityThreshold;
	}

	/// <summary>
	/// The compensation configuration: error model parameters (section "Compensation") and
	/// the self test constants (section "SelfTest"), for a firmware version.
	/// </summary>
	public class CfgCompensation : CfgGeneric
	{
		public const string CompensationSection = "Compensation";
		private const string c_SelfTest = "SelfTest";

		public CfgCompensation()
		{
			ConfigType = ConfigType.Compensation;
		}

		public CfgCompensation(uint maj, uint min, uint rev)
			: this()
		{
			MajorVersion = maj;
			MinorVersion = min;
			Revision = rev;
		}

		public uint MajorVersion, MinorVersion, Revision;

		public SelfTestConstants SelfTestConstants
		{
			get
			{
				SelfTestConstants c = new SelfTestConstants();
				c.MirrorOffset = GetDouble(c_SelfTest, "MirrorOffset");
				c.RefArmQualityThreshold = GetDouble(c_SelfTest, "RefArmQualityThreshold");
				c.OffsetDeltaThreshold = GetDouble(c_SelfTest, "OffsetDeltaThreshold");
				c.OffsetStdDevThreshold = GetDouble(c_SelfTest, "OffsetStdDevThreshold");
				c.MeanQualityThreshold = GetDouble(c_SelfTest, "MeanQualityThreshold");
				return c;
			}
			set
			{
				SetDouble(c_SelfTest, "MirrorOffset", value.MirrorOffset);
				SetDouble(c_SelfTest, "RefArmQualityThreshold", value.RefArmQualityThreshold);
				SetDouble(c_SelfTest, "OffsetDeltaThreshold", value.OffsetDeltaThreshold);
				SetDouble(c_SelfTest, "OffsetStdDevThreshold", value.OffsetStdDevThreshold);
				SetDouble(c_SelfTest, "MeanQualityThreshold", value.MeanQualityThreshold);
			}
		}
	}

	/// <summary>
	/// The linearization configuration: the current linearity error.
	/// </summary>
	public class CfgLinearization : CfgGeneric
	{
		public CfgLinearization()
		{
			ConfigType = ConfigType.LINEARIZATION;
		}

		public double CurrentError
		{
			get { return GetDouble("Linearization", "CurrentError"); }
			set { SetDouble("Linearization", "CurrentError", value); }
		}
	}
}
