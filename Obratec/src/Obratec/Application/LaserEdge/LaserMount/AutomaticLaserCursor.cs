using System;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.DataBinding;
using Obratec.Util;
using Obratec.Coordinates;


namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents an automatic laser cursor
	/// </summary>
	//---------------------------------------------------------------------
	public partial class AutomaticLaserCursor : BindingSource, ILaserCursor
	{
		#region class variables

		private string _name;
		private Coord2D _position;
		private bool _displaying;
		private int _pulseDelay;
		private int _timeout;
		private double _cursorSize;
		private double _projectingDistance;
		private Units _units;

		#endregion

		//---------------------------------------------------------------------
		/// <summary>
		/// Constructor to create an automatic cursor
		/// </summary>
		/// <param name="location">where to start</param>
		//---------------------------------------------------------------------
		public AutomaticLaserCursor(ICoord2D location)
		{
			// Copies the coordinates into a new Coord2D so that later changes to the caller's
			// object do not move the cursor.
			this.Location = new Coord2D(location.X, location.Y);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the name of the cursor
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets location of the projected cursor in galvo coordinate space.
		/// </summary>
		//---------------------------------------------------------------------
		public virtual Coord2D Location
		{
			get { return _position; }
			set
			{
				// Equals is called on the new value, so assigning null throws.
				if (!value.Equals(_position))
				{//Check to see if the value actually changed
					_position = value;
					NotifyPropertyChanged("Location");
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets how long (seconds) this cursor can be displayed before
		/// timing out
		/// </summary>
		/// <remarks>Time expects to be in seconds</remarks>
		//---------------------------------------------------------------------
		public int TimeOut
		{
			get { return _timeout; }
			set
			{
				if (!value.Equals(_timeout))
				{
					// Negative timeouts are silently ignored and the old value is kept.
					if (value >= 0)
					{
						_timeout = value;
						// The notification name is "Timeout", not the property name "TimeOut".
						// Listeners must match on this string.
						NotifyPropertyChanged("Timeout");
					}
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the size of the cursor in the projecting distance
		/// </summary>
		/// <remarks>A value of 1.0 should represent 1 unit eg. inch</remarks>
		//---------------------------------------------------------------------
		public double CursorSize
		{
			get { return _cursorSize; }
			set
			{
				if (!value.Equals(_cursorSize))
				{
					_cursorSize = value;
					NotifyPropertyChanged("CursorSize");
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the distance that this cursor will be projected at
		/// </summary>
		/// <remarks>The distance is in the units of the cursor</remarks>
		//---------------------------------------------------------------------
		public double ProjectingDistance
		{
			get { return _projectingDistance; }
			set
			{
				if (!value.Equals(_projectingDistance))
				{
					_projectingDistance = value;
					NotifyPropertyChanged("ProjectingDistance");
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the units for this cursor.
		/// </summary>
		/// <remarks>
		/// The units are currently units but currently not forced to be in
		/// these units when projected.
		/// </remarks>
		//---------------------------------------------------------------------
		public Units Units
		{
			get { return _units; }
			set
			{
				if (!value.Equals(_units))
				{
					_units = value;
					NotifyPropertyChanged("Units");
				}
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the pulse delay to use when projecting this cursor
		/// </summary>
		//---------------------------------------------------------------------
		public int PulseDelay
		{
			get { return _pulseDelay; }
			set
			{
				if (!value.Equals(_pulseDelay))
				{
					_pulseDelay = value;
					NotifyPropertyChanged("PulseDelay");
				}
			}
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// An event that fires when cursor displays
		/// </summary>
		//---------------------------------------------------------------------
		public event EventHandler Dropped;
		//---------------------------------------------------------------------
		/// <summary>
		/// Method to project (drop) the mounted targets
		/// </summary>
		//---------------------------------------------------------------------
		public void Drop()
		{
			StartTimer();

		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets whether or not this cursor is displayed or projected
		/// </summary>
		//---------------------------------------------------------------------
		public virtual bool Displaying
		{
			get { return _displaying; }
			// Only a change to false raises Displaying; switching the cursor on is not announced.
			set
			{
				_displaying = value;
				if (_displaying == false)
				{//Once displayed, the cursor should always keep updating position
					//So we only need to check when its being displayed or not
					NotifyPropertyChanged("Displaying");
				}
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Disposes of the instance of the class
		/// </summary>
		//---------------------------------------------------------------------
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Disposes of the instance of the class.
		/// </summary>
		/// <param name="disposing">true to resources are to be disposed; otherwise, false.</param>
		//---------------------------------------------------------------------
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
		}
	}
}
