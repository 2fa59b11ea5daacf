using System;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.DataBinding;
using Obratec.Logging;

namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents a laser
	/// </summary>
	//---------------------------------------------------------------------
	public class Laser: BindingSource
	{
		#region class variables
		[NonSerialized]
		Log vtkLog = null;

		private string _name;
		private string _serialNumber;
		private double _temperature;
		private DateTime _manufactureDate;
		private bool _useDynamicTiming;

		/// <summary>
		/// Always two slots: index 0 is the X galvo and index 1 the Y galvo.
		/// </summary>
		private LaserGalvo[] _galvos = new LaserGalvo[2];
		private LaserParameterSet _laserParameters;
		private DynTimingData _dynamicTimingData;
		private CertificationHistory _certificationHistory;

		private bool _showCenter;
		private bool _showArea;
		private LaserMenu _projectedMenu;
		private ILaserCursor _projectedCursor;
		#endregion
		//---------------------------------------------------------------------
		/// <summary>
		/// An unnamed laser, as the XML repository reads it back.
		/// </summary>
		//---------------------------------------------------------------------
		private Laser() : this(null)
		{
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Create an instance of this class with the specified data
		/// </summary>
		/// <param name="name">laser name</param>
		//---------------------------------------------------------------------
		public Laser(string name)
		{
			_name = name;
			_certificationHistory = new CertificationHistory();
			_projectedMenu = new LaserMenu(new Obratec.Coordinates.Coord2D(0, 0));
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the name of the Laser.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the serial number of the Laser.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				_serialNumber = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the date the Laser was manufactured.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Editor(typeof(System.Drawing.Design.UITypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.DateTimeConverter))]
		[System.ComponentModel.ReadOnly(true)]
		public virtual DateTime ManufactureDate
		{
			get
			{
				return _manufactureDate;
			}
			set
			{
				_manufactureDate = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the temperature the laser was calibrated at
		/// </summary>
		/// <remarks>I do not think we need this any more</remarks>
		//---------------------------------------------------------------------
		[Obsolete("Not actually connected to anything right now")]
		public virtual double Temperature
		{
			get
			{
				return _temperature;
			}
			set
			{
				_temperature = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the X axis Galvo for this laser.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual LaserGalvo GalvoX
		{
			get
			{
				return _galvos[0];
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the Y axis Galvo for this laser.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual LaserGalvo GalvoY
		{
			get
			{
				return _galvos[1];
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the Dynamic Timing Data for this lasers Galvos
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual DynTimingData DynamicTimingData
		{
			get
			{
				return _dynamicTimingData;
			}
			set
			{
				_dynamicTimingData = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets whether or not to use dynamic timing when projecting.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual bool UseDynamicTiming
		{
			get
			{
				return _useDynamicTiming;
			}
			set
			{
				_useDynamicTiming = value;
			}
		}
	
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the Laser Parameters for this laser.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual LaserParameterSet Parameters
		{
			get
			{
				return _laserParameters;
			}
			set
			{
				_laserParameters = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the certification history for the laser.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual CertificationHistory CertificationHistory
		{
			get
			{
				return _certificationHistory;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets the projected menu for this laser.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual LaserMenu ProjectedMenu
		{
			get
			{
				return _projectedMenu;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the Projected cursor for this laser in galvo coordinate
		/// space.
		/// </summary>
		//---------------------------------------------------------------------
		[System.ComponentModel.Browsable(false)]
		public virtual ILaserCursor ProjectedCursor
		{
			get
			{
				return _projectedCursor;
			}
			set
			{
				// Equals is called on the new value, so assigning null throws. Assigning an equal
				// cursor keeps the existing instance.
				if (!value.Equals(_projectedCursor))
				{
					_projectedCursor = value;
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets whether or not to show the lasty cursor center.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual bool ShowCenter
		{
			get
			{
				return _showCenter;
			}
			set
			{
				_showCenter = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets whether or not to show the bounding box of the laser's
		/// projection.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual bool ShowArea
		{
			get
			{
				return _showArea;
			}
			set
			{
				_showArea = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns the data that is to be serialized from this class
		/// </summary>
		/// <returns></returns>
		//---------------------------------------------------------------------
		public virtual System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
		{
			Laser laser = new Laser(_name);
			laser.SerialNumber = _serialNumber;
			laser.ManufactureDate = _manufactureDate;
			laser.UseDynamicTiming = _useDynamicTiming;
			laser.ShowCenter = _showCenter;
			laser.ShowArea = _showArea;
			dataList.Add(laser);
			return dataList;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Ses the persistent data to the specified object.
		/// </summary>
		/// <param name="data"></param>
		//---------------------------------------------------------------------
		public virtual void SetPersistantData(object data)
		{
			Laser laser = (Laser)data;
			Name = laser.Name;
			SerialNumber = laser.SerialNumber;
			ManufactureDate = laser.ManufactureDate;
			UseDynamicTiming = laser.UseDynamicTiming;
			ShowCenter = laser.ShowCenter;
			ShowArea = laser.ShowArea;
		}
	}
}
