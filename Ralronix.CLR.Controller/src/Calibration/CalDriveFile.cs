using System;
using System.Globalization;
using System.IO;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Core
{
	/// <summary>
	/// The targets of one calibration view (a "drive file"): nominal points and their readings.
	/// </summary>
	public class CalDriveFile
	{
		private MList<CalDriveFileMeasurement> _measurements = new MList<CalDriveFileMeasurement>();
		private AsiABGTransformationMatrix _transform = new AsiABGTransformationMatrix();
		private int _tag;

		public MList<CalDriveFileMeasurement> Measurements
		{
			get { return _measurements; }
		}

		/// <summary>
		/// The readings without the drift checks (targets measured again at the end), which are
		/// the measurements after the last bounding-box target, if any.
		/// </summary>
		public MList<CalDriveFileMeasurement> MeasurementsMinusDrift
		{
			get
			{
				MList<CalDriveFileMeasurement> list = new MList<CalDriveFileMeasurement>();
				foreach (CalDriveFileMeasurement m in _measurements)
				{
					if (m.TargetType != TargetType.BoundingBox)
						list.Add(m);
				}
				return list;
			}
		}

		/// <summary>
		/// From the nominal (drive file) frame to the instrument frame.
		/// </summary>
		public AsiABGTransformationMatrix Transform
		{
			get { return _transform; }
			set { _transform = value; }
		}

		public int Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Writes the file: a "Transform" line (x, y, z, alpha, beta, gamma), then one line per
		/// target (name, type, front site, complete, az, el, range, nominal x, y, z, temperature,
		/// confidence, search radius), tab separated.
		/// </summary>
		public void Save(string path)
		{
			using (StreamWriter sw = new StreamWriter(path))
			{
				sw.WriteLine(Line("Transform", _transform.Origin.X, _transform.Origin.Y, _transform.Origin.Z,
					_transform.Matrix.Alpha, _transform.Matrix.Beta, _transform.Matrix.Gamma));
				foreach (CalDriveFileMeasurement m in _measurements)
				{
					sw.WriteLine(Line(m.TargetName, m.TargetType, m.FrontSite, m.MeasurementComplete, m.Az, m.El, m.Range,
						m.Xnom, m.Ynom, m.Znom, m.Temperature, m.Confidence, m.SearchRadius));
				}
			}
		}

		/// <summary>
		/// Reads a file written by Save.
		/// </summary>
		public void Load(string path)
		{
			_measurements.Clear();
			foreach (string line in File.ReadAllLines(path))
			{
				string[] f = line.Split('\t');
				if (f[0] == "Transform" && f.Length >= 7)
				{
					_transform.SetTransform(D(f[1]), D(f[2]), D(f[3]), D(f[4]), D(f[5]), D(f[6]));
				}
				else if (f.Length >= 13)
				{
					CalDriveFileMeasurement m = new CalDriveFileMeasurement();
					m.TargetName = f[0];
					m.TargetType = (TargetType)Enum.Parse(typeof(TargetType), f[1]);
					m.FrontSite = bool.Parse(f[2]);
					m.MeasurementComplete = bool.Parse(f[3]);
					m.AER = new AzElRange(D(f[4]), D(f[5]), D(f[6]));
					m.Point = m.AER.ToAsiPoint3D();
					m.PointNom = new AsiPoint3D(D(f[7]), D(f[8]), D(f[9]));
					m.Temperature = D(f[10]);
					m.Confidence = D(f[11]);
					m.SearchRadius = D(f[12]);
					_measurements.Add(m);
				}
			}
		}

		private static string Line(params object[] values)
		{
			return String.Join("\t", Array.ConvertAll(values, delegate(object o) { return Convert.ToString(o, CultureInfo.InvariantCulture); }));
		}

		private static double D(string s)
		{
			return Double.Parse(s, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// One target of a drive file: its nominal point, its reading (raw angles and range) and the
	/// point the reading gives through a compensation.
	/// </summary>
	public class CalDriveFileMeasurement
	{
		private AzElRange _aer = new AzElRange();
		private AsiPoint3D _point = new AsiPoint3D();
		private AsiPoint3D _pointNom = new AsiPoint3D();

		public CalDriveFileMeasurement()
		{
		}

		public CalDriveFileMeasurement(CalDriveFileMeasurement m)
		{
			_aer = new AzElRange(m._aer);
			_point = new AsiPoint3D(m._point);
			_pointNom = new AsiPoint3D(m._pointNom);
			Confidence = m.Confidence;
			Temperature = m.Temperature;
			SearchRadius = m.SearchRadius;
			B89MPE = m.B89MPE;
			B89SignedError = m.B89SignedError;
			FrontSite = m.FrontSite;
			MeasurementComplete = m.MeasurementComplete;
			TargetName = m.TargetName;
			TargetType = m.TargetType;
		}

		/// <summary>
		/// The reading (radians, metres).
		/// </summary>
		public AzElRange AER
		{
			get { return _aer; }
			set { _aer = value; }
		}

		public double Az
		{
			get { return _aer.Az; }
			set { _aer.Az = value; }
		}

		public double El
		{
			get { return _aer.El; }
			set { _aer.El = value; }
		}

		public double Range
		{
			get { return _aer.Range; }
			set { _aer.Range = value; }
		}

		/// <summary>
		/// The measured point (instrument frame).
		/// </summary>
		public AsiPoint3D Point
		{
			get { return _point; }
			set { _point = value; }
		}

		public double X
		{
			get { return _point.X; }
		}

		public double Y
		{
			get { return _point.Y; }
		}

		public double Z
		{
			get { return _point.Z; }
		}

		/// <summary>
		/// The nominal point.
		/// </summary>
		public AsiPoint3D PointNom
		{
			get { return _pointNom; }
			set { _pointNom = value; }
		}

		public double Xnom
		{
			get { return _pointNom.X; }
			set { _pointNom.X = value; }
		}

		public double Ynom
		{
			get { return _pointNom.Y; }
			set { _pointNom.Y = value; }
		}

		public double Znom
		{
			get { return _pointNom.Z; }
			set { _pointNom.Z = value; }
		}

		/// <summary>
		/// Quality of the reading (0-100).
		/// </summary>
		public double Confidence;
		/// <summary>
		/// Head temperature at the reading (°F).
		/// </summary>
		public double Temperature;
		public double SearchRadius;
		public double B89MPE;
		public double B89SignedError;
		/// <summary>
		/// True for a reading in the normal pose, false for one with the head flipped.
		/// </summary>
		public bool FrontSite = true;
		public bool MeasurementComplete;
		public string TargetName = "";
		public TargetType TargetType = TargetType.Tb;

		/// <summary>
		/// With compensate set, Point becomes the reading corrected by the mapper's error model
		/// (AER stays the raw reading). Otherwise the reading is taken as already compensated by
		/// the mapper: AER becomes the raw reading and Point its plain position.
		/// </summary>
		public void Calibrate(bool compensate, TMapper mapper)
		{
			if (compensate)
			{
				_point = mapper.Compensate(_aer).ToAsiPoint3D();
			}
			else
			{
				_aer = mapper.Uncompensate(_aer);
				_point = _aer.ToAsiPoint3D();
			}
		}
	}
}
