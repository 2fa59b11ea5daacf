using System;
using System.Collections;

namespace Obratec.CoreLaser.Calibration
{
	/// <summary>
	/// One named value of a calibration model, with the value it returns to on reset.
	/// </summary>
	[Serializable]
	public class CalibrationParameter
	{
		string	name;
		double	value;
		double	defaultValue;

		public CalibrationParameter(string name, double defaultValue)
		{
			this.name			= name;
			this.value			= defaultValue;
			this.defaultValue	= defaultValue;
		}

		public string Name
		{
			get { return name; }
		}

		public double Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public double DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
	}

	/// <summary>
	/// Named calibration parameters, in the order they were added.
	/// </summary>
	[Serializable]
	public class CalibrationParameterSet : IEnumerable, ICloneable
	{
		protected ArrayList parameters = new ArrayList();

		public CalibrationParameter this[string name]
		{
			get
			{
				foreach (CalibrationParameter parameter in parameters)
				{
					if (parameter.Name == name)
						return parameter;
				}
				throw new ArgumentException("No parameter " + name, "name");
			}
		}

		public IEnumerator GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		/// <summary>
		/// Puts every parameter back to its default value.
		/// </summary>
		public void Reset()
		{
			foreach (CalibrationParameter parameter in parameters)
				parameter.Value = parameter.DefaultValue;
		}

		public virtual object Clone()
		{
			CalibrationParameterSet copy = (CalibrationParameterSet) MemberwiseClone();
			copy.parameters = new ArrayList();
			foreach (CalibrationParameter parameter in parameters)
			{
				CalibrationParameter p = new CalibrationParameter(parameter.Name, parameter.DefaultValue);
				p.Value = parameter.Value;
				copy.parameters.Add(p);
			}
			return copy;
		}
	}

	/// <summary>
	/// The galvo parameters of a projector: Y gain (counts per milliradian), X/Y gain ratio, X
	/// mid position (counts), Y elevation offset (milliradians) and axis skew, plus the distance
	/// between the two mirrors (feet).
	/// </summary>
	[Serializable]
	public class LaserParameterSet : CalibrationParameterSet
	{
		public LaserParameterSet()
		{
			parameters.Add(new CalibrationParameter("Galvo Gain Y", 25.333));
			parameters.Add(new CalibrationParameter("Galvo Gain Ratio", 1));
			parameters.Add(new CalibrationParameter("Galvo Mid X", 16384));
			parameters.Add(new CalibrationParameter("Galvo ThetaEY", 0));
			parameters.Add(new CalibrationParameter("Galvo Axis Skew", 0));
			parameters.Add(new CalibrationParameter("Mirror Separation", 0));
		}

		public CalibrationParameter MirrorSeparation
		{
			get { return this["Mirror Separation"]; }
		}
	}
}
