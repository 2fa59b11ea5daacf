/*
 * Holds instrument configuration sets as INI-style text and gives typed access to their values.
 * CfgGeneric keeps every value in a case-insensitive dictionary keyed by section and key, plus a
 * list of keys in the order they were first set. Text parses text into these two collections and
 * rebuilds text from them in that order. CfgCompensation and CfgLinearization read and write
 * doubles in fixed sections through GetDouble and SetDouble, so a value set through a property
 * appears in Text, and a value loaded through Text is seen by the properties. Missing values read
 * as NaN, except the compensation parameters, which read as 0.
 */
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

		/// <summary>
		/// Reading a missing value returns null. Writing a new key appends it to the order list.
		/// Writing an existing key, in any letter case, replaces its value but keeps its first
		/// position and spelling in that list.
		/// </summary>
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
				// Checking first keeps each key in _order only once, so Text writes it once even
				// when it is set repeatedly.
				if (!_values.ContainsKey(k)) { _order.Add(k); }
				_values[k] = value;
			}
		}

		/// <summary>
		/// Reads a value as a double (invariant culture); NaN when missing.
		/// </summary>
		public double GetDouble(string section, string key)
		{
			// A missing key gives null, which TryParse rejects, so missing and unparseable values
			// both become NaN. Parsing is culture-independent: "1.5e-3" reads as 0.0015 whatever
			// the thread culture.
			double d;
			return Double.TryParse(this[section, key], NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : Double.NaN;
		}

		public void SetDouble(string section, string key, double d)
		{
			// The round-trip format writes enough digits for GetDouble to read back the same
			// double. For example, 0.1 is written as "0.1" and 1e-5 as "1E-05", which
			// NumberStyles.Float accepts.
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
				// Keys of the null section are stored under "". Starting from "" means they get no
				// header when they come first. If one comes after another section, a "[]" header
				// is written, which the setter reads back as section "" and so as the same null
				// section.
				string strSection = "";
				foreach (string k in _order)
				{
					// Key joins section and key with '\n', so the first '\n' splits them back
					// apart.
					int i = k.IndexOf('\n');
					string sec = k.Substring(0, i);
					// Keys are written in first-set order, not grouped by section, and a header is
					// written whenever the section changes. For example, after parsing
					// "[Compensation] A1=1 [SelfTest] MirrorOffset=2", setting A2 appends a second
					// "[Compensation]" header followed by its line. This comparison is
					// case-sensitive, while lookups are not.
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
				// Assigning replaces the whole set rather than merging into it.
				_values.Clear();
				_order.Clear();
				// Keys that come before any header go into the null section.
				string strSection = null;
				// Null is read as empty text. Splitting on '\n' handles both "\r\n" and "\n" line
				// ends, because Trim then removes the trailing '\r'.
				foreach (string line in (value ?? "").Split('\n'))
				{
					string s = line.Trim();
					// A trimmed line counts as a header only when it both starts with '[' and ends
					// with ']'. "[]" selects the null section again.
					if (s.StartsWith("[") && s.EndsWith("]"))
					{
						strSection = s.Substring(1, s.Length - 2);
					}
					else if (s.IndexOf('=') > 0)
					{
						// Only lines with '=' after their first character reach here, so empty
						// lines, lines without '=', and lines starting with '=' are skipped. The
						// key is everything before the first '=', so the value may itself contain
						// '='.
						int i = s.IndexOf('=');
						// Going through the indexer keeps the order rule: a key repeated in the
						// text keeps its first position and takes its last value.
						this[strSection, s.Substring(0, i).Trim()] = s.Substring(i + 1).Trim();
					}
				}
			}
		}

		private static string Key(string section, string key)
		{
			// A null section and "" map to the same key. The '\n' separator cannot occur in a key
			// parsed by Text, which is what lets Text split it back.
			return (section ?? "") + "\n" + key;
		}

		private ConfigType _type;
		/// <summary>
		/// Ignoring case makes "a1" and "A1", or "[compensation]" and "[Compensation]", the same
		/// entry.
		/// </summary>
		private Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Combined keys, in the order they were first set. Text writes them in this order.
		/// </summary>
		private List<string> _order = new List<string>();
	}

	/// <summary>
	/// Constants and limits of the self test, kept in the compensation configuration.
	/// </summary>
	public class SelfTestConstants
	{
		/// <summary>
		/// Fields read from a set that lacks them hold NaN.
		/// </summary>
		public double MirrorOffset;
		public double RefArmNominal;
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

		/// <summary>
		/// The version numbers are plain fields and are not stored in Text, so they are lost on a
		/// round trip through the text.
		/// </summary>
		public uint MajorVersion, MinorVersion, Revision;

		#region Compensation parameters
		private double Get(string name)
		{
			// A missing or unreadable parameter counts as 0 here, where GetDouble alone would give
			// NaN.
			double d = GetDouble(CompensationSection, name);
			return Double.IsNaN(d) ? 0.0 : d;
		}

		private void Set(string name, double d)
		{
			SetDouble(CompensationSection, name, d);
		}

		/// <summary>
		/// Each parameter is read from and written to the key of the same name in the Compensation
		/// section. Setting a parameter that is not yet present appends it at the end of the order
		/// list, so Text may repeat the section header.
		/// </summary>
		public double A1 { get { return Get("A1"); } set { Set("A1", value); } }
		public double A2 { get { return Get("A2"); } set { Set("A2", value); } }
		public double A3 { get { return Get("A3"); } set { Set("A3", value); } }
		public double Ax { get { return Get("Ax"); } set { Set("Ax", value); } }
		public double Ay { get { return Get("Ay"); } set { Set("Ay", value); } }
		public double D1 { get { return Get("D1"); } set { Set("D1", value); } }
		public double El_ElS { get { return Get("El_ElS"); } set { Set("El_ElS", value); } }
		public double A1_s { get { return Get("A1_s"); } set { Set("A1_s", value); } }
		public double A1_A1 { get { return Get("A1_A1"); } set { Set("A1_A1", value); } }
		public double A1_B1 { get { return Get("A1_B1"); } set { Set("A1_B1", value); } }
		public double A1_A2 { get { return Get("A1_A2"); } set { Set("A1_A2", value); } }
		public double A1_B2 { get { return Get("A1_B2"); } set { Set("A1_B2", value); } }
		public double A1_A2_s { get { return Get("A1_A2_s"); } set { Set("A1_A2_s", value); } }
		public double A1_B2_s { get { return Get("A1_B2_s"); } set { Set("A1_B2_s", value); } }
		public double A1_A3 { get { return Get("A1_A3"); } set { Set("A1_A3", value); } }
		public double A1_B3 { get { return Get("A1_B3"); } set { Set("A1_B3", value); } }
		public double A1_A4 { get { return Get("A1_A4"); } set { Set("A1_A4", value); } }
		public double A1_B4 { get { return Get("A1_B4"); } set { Set("A1_B4", value); } }
		public double A1_A5 { get { return Get("A1_A5"); } set { Set("A1_A5", value); } }
		public double A1_B5 { get { return Get("A1_B5"); } set { Set("A1_B5", value); } }
		public double A1_A6 { get { return Get("A1_A6"); } set { Set("A1_A6", value); } }
		public double A1_B6 { get { return Get("A1_B6"); } set { Set("A1_B6", value); } }
		public double A1_A7 { get { return Get("A1_A7"); } set { Set("A1_A7", value); } }
		public double A1_B7 { get { return Get("A1_B7"); } set { Set("A1_B7", value); } }
		public double A1_A8 { get { return Get("A1_A8"); } set { Set("A1_A8", value); } }
		public double A1_B8 { get { return Get("A1_B8"); } set { Set("A1_B8", value); } }
		public double A1_A9 { get { return Get("A1_A9"); } set { Set("A1_A9", value); } }
		public double A1_B9 { get { return Get("A1_B9"); } set { Set("A1_B9", value); } }
		public double A2_s { get { return Get("A2_s"); } set { Set("A2_s", value); } }
		public double A2_A3 { get { return Get("A2_A3"); } set { Set("A2_A3", value); } }
		public double A2_B3 { get { return Get("A2_B3"); } set { Set("A2_B3", value); } }
		public double A2_A5 { get { return Get("A2_A5"); } set { Set("A2_A5", value); } }
		public double A2_B5 { get { return Get("A2_B5"); } set { Set("A2_B5", value); } }
		public double A2_A7 { get { return Get("A2_A7"); } set { Set("A2_A7", value); } }
		public double A2_B7 { get { return Get("A2_B7"); } set { Set("A2_B7", value); } }
		public double A2_A9 { get { return Get("A2_A9"); } set { Set("A2_A9", value); } }
		public double A2_B9 { get { return Get("A2_B9"); } set { Set("A2_B9", value); } }
		public double A3_s { get { return Get("A3_s"); } set { Set("A3_s", value); } }
		public double A3_A1 { get { return Get("A3_A1"); } set { Set("A3_A1", value); } }
		public double A3_B1 { get { return Get("A3_B1"); } set { Set("A3_B1", value); } }
		public double A3_A2 { get { return Get("A3_A2"); } set { Set("A3_A2", value); } }
		public double A3_B2 { get { return Get("A3_B2"); } set { Set("A3_B2", value); } }
		public double A3_A2_s { get { return Get("A3_A2_s"); } set { Set("A3_A2_s", value); } }
		public double A3_B2_s { get { return Get("A3_B2_s"); } set { Set("A3_B2_s", value); } }
		public double A3_A3 { get { return Get("A3_A3"); } set { Set("A3_A3", value); } }
		public double A3_B3 { get { return Get("A3_B3"); } set { Set("A3_B3", value); } }
		public double A3_A4 { get { return Get("A3_A4"); } set { Set("A3_A4", value); } }
		public double A3_B4 { get { return Get("A3_B4"); } set { Set("A3_B4", value); } }
		public double A3_A5 { get { return Get("A3_A5"); } set { Set("A3_A5", value); } }
		public double A3_B5 { get { return Get("A3_B5"); } set { Set("A3_B5", value); } }
		public double A3_A6 { get { return Get("A3_A6"); } set { Set("A3_A6", value); } }
		public double A3_B6 { get { return Get("A3_B6"); } set { Set("A3_B6", value); } }
		public double A3_A7 { get { return Get("A3_A7"); } set { Set("A3_A7", value); } }
		public double A3_B7 { get { return Get("A3_B7"); } set { Set("A3_B7", value); } }
		public double A3_A8 { get { return Get("A3_A8"); } set { Set("A3_A8", value); } }
		public double A3_B8 { get { return Get("A3_B8"); } set { Set("A3_B8", value); } }
		public double A3_A9 { get { return Get("A3_A9"); } set { Set("A3_A9", value); } }
		public double A3_B9 { get { return Get("A3_B9"); } set { Set("A3_B9", value); } }
		public double Ax_s { get { return Get("Ax_s"); } set { Set("Ax_s", value); } }
		public double Ay_s { get { return Get("Ay_s"); } set { Set("Ay_s", value); } }
		public double D2 { get { return Get("D2"); } set { Set("D2", value); } }
		public double D2_s { get { return Get("D2_s"); } set { Set("D2_s", value); } }
		public double D2_A1 { get { return Get("D2_A1"); } set { Set("D2_A1", value); } }
		public double D2_B1 { get { return Get("D2_B1"); } set { Set("D2_B1", value); } }
		public double X0 { get { return Get("X0"); } set { Set("X0", value); } }
		public double Y0 { get { return Get("Y0"); } set { Set("Y0", value); } }
		public double Az_AzC { get { return Get("Az_AzC"); } set { Set("Az_AzC", value); } }
		public double Az_AzS { get { return Get("Az_AzS"); } set { Set("Az_AzS", value); } }
		public double Az_AzC_s { get { return Get("Az_AzC_s"); } set { Set("Az_AzC_s", value); } }
		public double Az_AzS_s { get { return Get("Az_AzS_s"); } set { Set("Az_AzS_s", value); } }
		public double Az_2AzC { get { return Get("Az_2AzC"); } set { Set("Az_2AzC", value); } }
		public double Az_2AzS { get { return Get("Az_2AzS"); } set { Set("Az_2AzS", value); } }
		public double Az_3AzC { get { return Get("Az_3AzC"); } set { Set("Az_3AzC", value); } }
		public double Az_3AzS { get { return Get("Az_3AzS"); } set { Set("Az_3AzS", value); } }
		public double Az_4AzC { get { return Get("Az_4AzC"); } set { Set("Az_4AzC", value); } }
		public double Az_4AzS { get { return Get("Az_4AzS"); } set { Set("Az_4AzS", value); } }
		public double Az_5AzC { get { return Get("Az_5AzC"); } set { Set("Az_5AzC", value); } }
		public double Az_5AzS { get { return Get("Az_5AzS"); } set { Set("Az_5AzS", value); } }
		public double Az_6AzC { get { return Get("Az_6AzC"); } set { Set("Az_6AzC", value); } }
		public double Az_6AzS { get { return Get("Az_6AzS"); } set { Set("Az_6AzS", value); } }
		public double Az_7AzC { get { return Get("Az_7AzC"); } set { Set("Az_7AzC", value); } }
		public double Az_7AzS { get { return Get("Az_7AzS"); } set { Set("Az_7AzS", value); } }
		public double Az_8AzC { get { return Get("Az_8AzC"); } set { Set("Az_8AzC", value); } }
		public double Az_8AzS { get { return Get("Az_8AzS"); } set { Set("Az_8AzS", value); } }
		public double Az_9AzC { get { return Get("Az_9AzC"); } set { Set("Az_9AzC", value); } }
		public double Az_9AzS { get { return Get("Az_9AzS"); } set { Set("Az_9AzS", value); } }
		public double El_2AzC { get { return Get("El_2AzC"); } set { Set("El_2AzC", value); } }
		public double El_2AzS { get { return Get("El_2AzS"); } set { Set("El_2AzS", value); } }
		public double El_2AzC_s { get { return Get("El_2AzC_s"); } set { Set("El_2AzC_s", value); } }
		public double El_2AzS_s { get { return Get("El_2AzS_s"); } set { Set("El_2AzS_s", value); } }
		public double El_4AzC { get { return Get("El_4AzC"); } set { Set("El_4AzC", value); } }
		public double El_4AzS { get { return Get("El_4AzS"); } set { Set("El_4AzS", value); } }
		public double El_6AzC { get { return Get("El_6AzC"); } set { Set("El_6AzC", value); } }
		public double El_6AzS { get { return Get("El_6AzS"); } set { Set("El_6AzS", value); } }
		public double El_8AzC { get { return Get("El_8AzC"); } set { Set("El_8AzC", value); } }
		public double El_8AzS { get { return Get("El_8AzS"); } set { Set("El_8AzS", value); } }
		public double El_ElC { get { return Get("El_ElC"); } set { Set("El_ElC", value); } }
		public double El_ElS_s { get { return Get("El_ElS_s"); } set { Set("El_ElS_s", value); } }
		public double El_ElC_s { get { return Get("El_ElC_s"); } set { Set("El_ElC_s", value); } }
		public double A_Plus { get { return Get("A_Plus"); } set { Set("A_Plus", value); } }
		public double B_Plus { get { return Get("B_Plus"); } set { Set("B_Plus", value); } }
		public double D_Plus { get { return Get("D_Plus"); } set { Set("D_Plus", value); } }
		public double A_Minus { get { return Get("A_Minus"); } set { Set("A_Minus", value); } }
		public double B_Minus { get { return Get("B_Minus"); } set { Set("B_Minus", value); } }
		public double C_Minus { get { return Get("C_Minus"); } set { Set("C_Minus", value); } }
		public double D_Minus { get { return Get("D_Minus"); } set { Set("D_Minus", value); } }
		public double Tc { get { return Get("Tc"); } set { Set("Tc", value); } }
		#endregion

		/// <summary>
		/// Each get builds a new object from the SelfTest section, so changing its fields alters
		/// nothing until the object is assigned back. Missing constants read as NaN, not 0.
		/// </summary>
		public SelfTestConstants SelfTestConstants
		{
			get
			{
				SelfTestConstants c = new SelfTestConstants();
				c.MirrorOffset = GetDouble(c_SelfTest, "MirrorOffset");
				c.RefArmNominal = GetDouble(c_SelfTest, "RefArmNominal");
				c.RefArmQualityThreshold = GetDouble(c_SelfTest, "RefArmQualityThreshold");
				c.OffsetDeltaThreshold = GetDouble(c_SelfTest, "OffsetDeltaThreshold");
				c.OffsetStdDevThreshold = GetDouble(c_SelfTest, "OffsetStdDevThreshold");
				c.MeanQualityThreshold = GetDouble(c_SelfTest, "MeanQualityThreshold");
				return c;
			}
			set
			{
				// Assigning writes all six constants, so any that were missing are added to the
				// set. A null value throws NullReferenceException here, before anything is
				// written.
				SetDouble(c_SelfTest, "MirrorOffset", value.MirrorOffset);
				SetDouble(c_SelfTest, "RefArmNominal", value.RefArmNominal);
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

		/// <summary>
		/// Unlike the compensation parameters, a missing CurrentError reads as NaN.
		/// </summary>
		public double CurrentError
		{
			get { return GetDouble("Linearization", "CurrentError"); }
			set { SetDouble("Linearization", "CurrentError", value); }
		}
	}
}
