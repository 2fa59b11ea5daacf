/*
 * Loads each laser's saved calibration as it is created, then rewrites that file whenever the
 * laser's Parameters property changes. Values are written and parsed with the invariant culture,
 * so files read back the same under any locale.
 */
using System;
using System.Globalization;
using System.IO;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers;
using Obratec.DataBinding;
using Obratec.Resources;

namespace Obratec.PersistedProjectors
{
	/// <summary>
	/// A laser manager that keeps each projector's laser parameters in a file "serial.prm" of its
	/// folder: they are read back when the projector is leased and written when they are set.
	/// </summary>
	public class PersistedLaserManager : LaserManager
	{
		string path;
		string localAddress;

		public PersistedLaserManager(string path, string localAddress)
		{
			this.path			= path;
			this.localAddress	= localAddress;
		}

		string FileName(string serial)
		{
			return Path.Combine(path, serial + ".prm");
		}

		protected override IResource CreateResource(string name)
		{
			ILaser2D laser = base.CreateResource(name) as ILaser2D;
			if (laser == null)
				return null;
			if (File.Exists(FileName(name)))
			{
				LaserParameterSet parameters = new LaserParameterSet();
				foreach (string line in File.ReadAllLines(FileName(name)))
				{
					int equals = line.IndexOf('=');
					// A line with no '=' or one starting with '=' (empty name) is skipped. For
					// example, "Gain=1.5" gives equals 4, name "Gain" and value 1.5.
					if (equals > 0)
					{
						CalibrationParameter parameter = parameters[line.Substring(0, equals)];
						// The loaded value also becomes the parameter's default.
						parameter.Value = parameter.DefaultValue = Double.Parse(line.Substring(equals + 1), CultureInfo.InvariantCulture);
					}
				}
				laser.Parameters = parameters;
			}
			// This subscription is made even when no file exists, so the first change of the
			// parameter set creates the file.
			laser.PropertyChanged += new ChangedEventHandler(Laser_PropertyChanged);
			return laser as IResource;
		}

		void Laser_PropertyChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			// Only replacing the whole set saves it; changes to other properties are ignored.
			if (propertyPath != "Parameters")
				return;
			ILaser2D laser = (ILaser2D) sender;
			using (StreamWriter writer = new StreamWriter(FileName(laser.SerialNumber)))
			{
				// The "R" format keeps enough digits for Double.Parse to return the same value.
				foreach (CalibrationParameter parameter in laser.Parameters)
					writer.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0}={1:R}", parameter.Name, parameter.Value));
			}
		}
	}
}
