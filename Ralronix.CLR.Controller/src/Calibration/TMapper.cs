using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// The compensation parameters of the instrument (the "Compensation" section of the
	/// compensation configuration, one key per field without its leading d) and the error model
	/// that applies them. Angles in radians, lengths in metres. A raw reading (az, el, r) is
	/// compensated as
	///   az' = az + A1 + Az_AzC cos az + Az_AzS sin az + Az_2AzC cos 2az + Az_2AzS sin 2az
	///         + (C_minus + X0 / r) / cos el + (Ax sin az - Ay cos az) tan el
	///   el' = el + A2 + El_ElS sin el + El_ElC cos el + El_2AzC cos 2az + El_2AzS sin 2az
	///         + Y0 / r + Ax cos az + Ay sin az
	///   r'  = r (1 + A3) + D1
	/// The terms divided by cos el change sign with the head flipped, so readings of one target
	/// from both sides tell them apart.
	/// </summary>
	public class TMapper
	{
		/// <summary>
		/// The parameters of the error model, in the order of GetValues.
		/// </summary>
		public static readonly string[] Names = new string[] {
			"A1", "A2", "A3", "D1", "Ax", "Ay", "X0", "Y0", "Az_AzC", "Az_AzS", "Az_2AzC", "Az_2AzS",
			"El_ElS", "El_ElC", "El_2AzC", "El_2AzS", "C_Minus" };

		private static readonly FieldInfo[] s_allFields = typeof(TMapper).GetFields(BindingFlags.Public | BindingFlags.Instance);
		private static readonly FieldInfo[] s_modelFields = Array.ConvertAll(Names, delegate(string name)
		{
			return typeof(TMapper).GetField("d" + name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
		});

		public double dA1, dA1_a1, dA1_a2, dA1_a2_s, dA1_a3, dA1_a4, dA1_a5, dA1_a6;
		public double dA1_a7, dA1_a8, dA1_a9, dA1_b1, dA1_b2, dA1_b2_s, dA1_b3, dA1_b4;
		public double dA1_b5, dA1_b6, dA1_b7, dA1_b8, dA1_b9, dA1_s, dA2, dA2_a3;
		public double dA2_a5, dA2_a7, dA2_a9, dA2_b3, dA2_b5, dA2_b7, dA2_b9, dA2_s;
		public double dA3, dA3_a1, dA3_a2, dA3_a2_s, dA3_a3, dA3_a4, dA3_a5, dA3_a6;
		public double dA3_a7, dA3_a8, dA3_a9, dA3_b1, dA3_b2, dA3_b2_s, dA3_b3, dA3_b4;
		public double dA3_b5, dA3_b6, dA3_b7, dA3_b8, dA3_b9, dA3_s, dA_minus, dA_plus;
		public double dAx, dAx_s, dAy, dAy_s, dAz_2AzC, dAz_2AzS, dAz_3AzC, dAz_3AzS;
		public double dAz_4AzC, dAz_4AzS, dAz_5AzC, dAz_5AzS, dAz_6AzC, dAz_6AzS, dAz_7AzC, dAz_7AzS;
		public double dAz_8AzC, dAz_8AzS, dAz_9AzC, dAz_9AzS, dAz_AzC, dAz_AzC_s, dAz_AzS, dAz_AzS_s;
		public double dB_minus, dB_plus, dC_minus, dD1, dD2, dD2_a1, dD2_b1, dD2_s;
		public double dD_minus, dD_plus, dEl_2AzC, dEl_2AzC_s, dEl_2AzS, dEl_2AzS_s, dEl_4AzC, dEl_4AzS;
		public double dEl_6AzC, dEl_6AzS, dEl_8AzC, dEl_8AzS, dEl_ElC, dEl_ElC_s, dEl_ElS, dEl_ElS_s;
		public double dTc, dX0, dY0;

		/// <summary>
		/// True once parameters were loaded from a file.
		/// </summary>
		public bool Loaded;

		/// <summary>
		/// Sets every parameter to 0.
		/// </summary>
		public void Reset()
		{
			foreach (FieldInfo f in s_allFields)
			{
				f.SetValue(this, f.FieldType == typeof(bool) ? (object)false : (object)0.0);
			}
		}

		public void CopyFrom(TMapper tm)
		{
			foreach (FieldInfo f in s_allFields)
			{
				f.SetValue(this, f.GetValue(tm));
			}
		}

		/// <summary>
		/// Takes the parameters found in the dictionary, keyed by field name in lower case.
		/// </summary>
		public void FillFromRawDataDictionary(Dictionary<string, double> dict)
		{
			foreach (FieldInfo f in s_allFields)
			{
				double d;
				if (f.FieldType == typeof(double) && dict.TryGetValue(f.Name.ToLower(), out d))
				{
					f.SetValue(this, d);
				}
			}
		}

		/// <summary>
		/// Writes one element per parameter.
		/// </summary>
		public void XmlSerialize(XmlWriter xw)
		{
			foreach (FieldInfo f in s_allFields)
			{
				xw.WriteElementString(f.Name, Convert.ToString(f.GetValue(this), CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Reads the parameter elements up to the end of the enclosing element.
		/// </summary>
		public void XmlDeserialize(XmlReader xr)
		{
			while (xr.MoveToContent() == XmlNodeType.Element)
			{
				FieldInfo f = typeof(TMapper).GetField(xr.Name);
				string s = xr.ReadElementString();
				if (f != null)
				{
					f.SetValue(this, Convert.ChangeType(s, f.FieldType, CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Takes the parameters from a compensation configuration (missing ones are 0).
		/// </summary>
		public void FromCfgCompensation(CfgCompensation cfg)
		{
			foreach (FieldInfo f in s_allFields)
			{
				if (f.FieldType == typeof(double))
				{
					double d = cfg.GetDouble(CfgCompensation.CompensationSection, f.Name.Substring(1));
					f.SetValue(this, Double.IsNaN(d) ? 0.0 : d);
				}
			}
		}

		/// <summary>
		/// Writes the parameters into a compensation configuration.
		/// </summary>
		public void ToCfgCompensation(CfgCompensation cfg)
		{
			foreach (FieldInfo f in s_allFields)
			{
				if (f.FieldType == typeof(double))
				{
					cfg.SetDouble(CfgCompensation.CompensationSection, f.Name.Substring(1), (double)f.GetValue(this));
				}
			}
		}

		/// <summary>
		/// Writes the parameters as "name value" lines.
		/// </summary>
		public void WriteEmbParamFile(string path)
		{
			using (StreamWriter sw = new StreamWriter(path))
			{
				foreach (FieldInfo f in s_allFields)
				{
					if (f.FieldType == typeof(double))
					{
						sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1:R}", f.Name.Substring(1), f.GetValue(this)));
					}
				}
			}
		}

		/// <summary>
		/// The parameters of the error model (Names).
		/// </summary>
		public double[] GetValues()
		{
			return Array.ConvertAll(s_modelFields, delegate(FieldInfo f) { return (double)f.GetValue(this); });
		}

		public void SetValues(double[] values)
		{
			for (int i = 0; i < s_modelFields.Length; i++)
			{
				s_modelFields[i].SetValue(this, values[i]);
			}
		}

		/// <summary>
		/// The compensated reading of a raw one.
		/// </summary>
		public AzElRange Compensate(AzElRange raw)
		{
			double az = raw.Az, el = raw.El, r = raw.Range;
			double ca = Math.Cos(az), sa = Math.Sin(az), c2a = Math.Cos(2 * az), s2a = Math.Sin(2 * az);
			double ce = Math.Cos(el), se = Math.Sin(el);
			double rr = r != 0 ? r : 1.0;
			double dAz = dA1 + dAz_AzC * ca + dAz_AzS * sa + dAz_2AzC * c2a + dAz_2AzS * s2a
				+ (dC_minus + dX0 / rr) / ce + (dAx * sa - dAy * ca) * se / ce;
			double dEl = dA2 + dEl_ElS * se + dEl_ElC * ce + dEl_2AzC * c2a + dEl_2AzS * s2a
				+ dY0 / rr + dAx * ca + dAy * sa;
			return new AzElRange(az + dAz, el + dEl, r * (1 + dA3) + dD1);
		}

		/// <summary>
		/// The raw reading that compensates to the given one (fixed point of Compensate).
		/// </summary>
		public AzElRange Uncompensate(AzElRange compensated)
		{
			AzElRange raw = new AzElRange(compensated);
			for (int i = 0; i < 20; i++)
			{
				AzElRange c = Compensate(raw);
				raw = new AzElRange(raw.Az + compensated.Az - c.Az, raw.El + compensated.El - c.El, raw.Range + compensated.Range - c.Range);
			}
			return raw;
		}
	}
}
