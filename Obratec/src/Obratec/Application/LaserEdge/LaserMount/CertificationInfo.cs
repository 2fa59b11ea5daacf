using System;
using System.Collections;
using System.Collections.Specialized;
using Obratec.Coordinates;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.CoreLaser.Lasers;

namespace Obratec.Application.LaserEdge.LaserMount
{

	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents certification information about a Laser
	/// </summary>
	//---------------------------------------------------------------------
	[Serializable]
	public class CertificationInfo : CollectionBase
	{
		#region class variables
		private HybridDictionary _laserParameters;
		private double _laserTemperature;
		private DateTime _certificationDate;
		private string _toolName;
		private string[] _serialNumbers;
		private string _userName;
		private Coord3D[] _laserPosition;
		#endregion
		//---------------------------------------------------------------------
		/// <summary>
		/// Creates an object instance of this class using the specified values
		/// </summary>
		/// <param name="userName">the user object that is doing the certification</param>
		/// <param name="toolName">the tool object used for the certification</param>
		/// <param name="toolPerspective">the tool object's perspective</param>
		//---------------------------------------------------------------------
		public CertificationInfo(string userName, string toolName, ToolPerspective.ToolPerspective toolPerspective)
		{
			// The date is taken at construction and serves as the key in CertificationHistory. Two
			// records created at the same clock tick collide, and the second one is dropped.
			_certificationDate = System.DateTime.Now;
			_toolName = toolName;
			_userName = userName;
			// The serials, parameters and temperature of the perspective's active laser, and the
			// laser's position in the perspective.
			Laser laser = toolPerspective.LaserMount == null ? null : toolPerspective.LaserMount.ActiveLaser;
			if (laser == null)
			{
				_serialNumbers = new string[1] {"UNNOWN"};
			}
			else
			{
				_serialNumbers = new string[3] {laser.SerialNumber,
					laser.GalvoX == null ? null : laser.GalvoX.SerialNumber,
					laser.GalvoY == null ? null : laser.GalvoY.SerialNumber};
				_laserTemperature = laser.Temperature;
				_laserParameters = new HybridDictionary();
				if (laser.Parameters != null)
				{
					foreach (Obratec.CoreLaser.Calibration.CalibrationParameter parameter in laser.Parameters)
						_laserParameters[parameter.Name] = parameter.Value;
				}
			}
			if (toolPerspective.LaserPosition != null)
				_laserPosition = new Coord3D[2] {new Coord3D(toolPerspective.LaserPosition.Origin), new Coord3D(toolPerspective.LaserPosition.Orientation)};
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the serial number of the laser.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string LaserSerial
		{
			get
			{
				// A missing index throws IndexOutOfRangeException, which is reported as "NOT
				// DEFINED".
				try
				{
					return Convert.ToString(_serialNumbers[0]);
				}
				catch
				{
					return "NOT DEFINED";
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the serial number of the laser's X galvo.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string GalvoSerialX
		{
			get
			{
				try
				{
					return Convert.ToString(_serialNumbers[1]);
				}
				catch
				{
					return "NOT DEFINED";
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the serial number of the laser's Y galvo.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string GalvoSerialY
		{
			get
			{
				try
				{
					return Convert.ToString(_serialNumbers[2]);
				}
				catch
				{
					return "NOT DEFINED";
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the date of the certification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual DateTime CertificationDate
		{
			get
			{
				return _certificationDate;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the tool used for certification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string ToolName
		{
			get
			{
				return _toolName;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the name of the user that did the cerification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string UserName
		{
			get
			{
				return _userName;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the current laser paramters used.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual IDictionary LaserParameters
		{
			get
			{
				return _laserParameters;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the laser's postion based on this instance of certification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ICoord3D LaserPosition
		{
			get
			{
				// Index 0 holds the position and index 1 the orientation. Both throw while the
				// array has not been assigned.
				return _laserPosition[0];
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the laser's orientaion based on this instance of certification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual ICoord3D LaserOrientation
		{
			get
			{
				return _laserPosition[1];
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the laser's temperature based on this instance of certification.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual double LaserTemperature
		{
			get
			{
				return _laserTemperature;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Validate the actions being executed against this Certification Info class
		/// </summary>
		/// <param name="value">the object to be validated</param>
		//---------------------------------------------------------------------
		protected override void OnValidate(object value)
		{
			// Every item added to this collection must be a double; anything else throws
			// ArgumentException.
			if (!(value is double))
				throw new ArgumentException("Only real numbers are valid.", "value");

			base.OnValidate(value);
		}
	}
}
