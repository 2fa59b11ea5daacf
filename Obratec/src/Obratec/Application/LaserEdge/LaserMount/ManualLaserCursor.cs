using System;
using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.Util;
using Obratec.Coordinates;

namespace Obratec.Application.LaserEdge.LaserMount
{
	//---------------------------------------------------------------------
	/// <summary>
	/// Class that represents a manual laser cursor.
	/// </summary>
  //---------------------------------------------------------------------
  public partial class ManualLaserCursor : BindingList, ILaserCursor
	{
		#region class variables
		private string _name;
		private Coord2D _position;
		private bool _displaying;
		private bool _directcursor;

		private bool boundsExist;
		private double galvoXMin;
		private double galvoXMax;
		private double galvoYMin;
		private double galvoYMax;
		#endregion

		//---------------------------------------------------------------------
		/// <summary>
		/// Constructor to create a manual cursor.
		/// </summary>
		/// <param name="location">where to put the cursor</param>
		//---------------------------------------------------------------------
		public ManualLaserCursor(ICoord2D location)
		{
				this.Location = new Coord2D(location.X, location.Y);
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the name of this cursor
		/// </summary>
		//---------------------------------------------------------------------
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/Sets the position of this cursor in galvo units.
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
		/// An event that is thrown when the cursor is 'dropped'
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
		/// Gets/Sets the cursor's behavior as to whether or not it will follow
		/// the laser (direct cursor) or will stay at the position projected.
		/// </summary>
		//---------------------------------------------------------------------
		public bool DirectCursor
		{
			get
			{
			  return _directcursor;
			}
			set
			{
			  _directcursor = value;
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Sets the bounds of the cursor based on the galvo values
		/// </summary>
		/// <param name="minX">Galvo X - Min</param>
		/// <param name="maxX">Galvo X - Max</param>
		/// <param name="minY">Galvo Y - Min</param>
		/// <param name="maxY">Galvo Y - Max</param>
		//---------------------------------------------------------------------
		public void SetBounds(double minX, double maxX, double minY, double maxY)
		{
			// The minimum is expected to be no greater than the maximum on each axis; the values
			// are not swapped or checked.
			galvoXMin = minX;
			galvoXMax = maxX;
			galvoYMin = minY;
			galvoYMax = maxY;
			boundsExist = true;
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Ensures that cursor stays in bounds when being dropped.
		/// </summary>
		/// <param name="newCoord">new coordinate for cursor</param>
		//---------------------------------------------------------------------
		private Coord2D KeepInBounds(Coord2D newCoord)
		{
			Coord2D coord = new Coord2D();

			// With no bounds set, the caller's own object is returned rather than a copy.
			if(this.boundsExist == false) return newCoord;

			// Each axis is clamped on its own. For example, with X bounds 0 to 100, an X of 120
			// gives 100 and an X of -5 gives 0.
			if (newCoord.X > this.galvoXMax) coord.X = this.galvoXMax;
			else if (newCoord.X < this.galvoXMin) coord.X = this.galvoXMin;
			else coord.X = newCoord.X;

			if (newCoord.Y > this.galvoYMax) coord.Y = this.galvoYMax;
			else if (newCoord.Y < this.galvoYMin) coord.Y = this.galvoYMin;
			else coord.Y = newCoord.Y;

			return coord;
		}
		protected override void AttachChildItem(object item)
		{
			((BindingSource) item).PropertyChanged += SubItem_Changed;
		}
		//---------------------------------------------------------------------
		/// <summary>
		/// Gets/sets the cursor's display state
		/// </summary>
		//---------------------------------------------------------------------
		public virtual bool Displaying
		{
			get { return _displaying; }
			set
			{
				_displaying = value;
				NotifyPropertyChanged("Displaying");
			}
		}




		#region IDisposable Members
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
		#endregion

	}
}
