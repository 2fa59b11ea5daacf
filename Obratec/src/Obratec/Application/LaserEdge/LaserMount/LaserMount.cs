using System;
using System.ComponentModel;
using System.Collections;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicCustomClass;
using Obratec.LaserEdge.CustomPropertyGrid.DynamicGridItem;
using Obratec.Coordinates;
using Obratec.CoreLaser.Simulation;
using Obratec.DataBinding;

namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class for representing a laser mounting hardware.
	/// </summary>
	//---------------------------------------------------------------------
	[TypeConverter(typeof(DynamicGridItemConverter))]
	public class LaserMount : BindingSource
	{
		#region class variables
		// local identifier for name of this object
		private string _name;

		private Laser _activeLaser;
		private MountType _mountType;
		private bool _gpsEnabled;
		#endregion

		//---------------------------------------------------------------------
		/// <summary>
		/// Default constructor
		/// </summary>
		//---------------------------------------------------------------------
		public LaserMount()
		{
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the name of this laser mount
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
		/// Gets/sets the type of mount that this class represents
		/// </summary>
		//---------------------------------------------------------------------
		public virtual MountType Type
		{
			get
			{
				return this._mountType;
			}
			set
			{
				this._mountType = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the active laser for this class
		/// </summary>
		//---------------------------------------------------------------------
		[Browsable(false)]
		public virtual Laser ActiveLaser
		{
			get 
			{
				return _activeLaser;
			}
			set
			{
					_activeLaser = value;
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets whether or not GPS is enabled
		/// </summary>
		//---------------------------------------------------------------------
		[Browsable(false)]
		public bool GPSEnabled
		{
			get 
			{
				return this._gpsEnabled;
			}
			set
			{
				this._gpsEnabled = value;
			}
		}


		//---------------------------------------------------------------------
		/// <summary>
		/// Returns the data that is to be serialized from this class
		/// </summary>
		/// <returns>a collection of objects that get persisted</returns>
		//---------------------------------------------------------------------
		public virtual System.Collections.ArrayList GetPersistantData(System.Collections.ArrayList dataList)
		{
			LaserMount laserMount = new LaserMount();
			laserMount.Name = _name;
			laserMount.Type = _mountType;
			laserMount.GPSEnabled = _gpsEnabled;
			dataList.Add(laserMount);
			return dataList;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Ses the persistent data to the specified object.
		/// </summary>
		/// <param name="data">object that was read in</param>
		//---------------------------------------------------------------------
		public virtual void SetPersistantData(object data)
		{
			LaserMount laserMount = (LaserMount)data;
			Name = laserMount.Name;
			Type = laserMount.Type;
			GPSEnabled = laserMount.GPSEnabled;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Returns a string that represents this laser mount.
		/// </summary>
		//---------------------------------------------------------------------
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
