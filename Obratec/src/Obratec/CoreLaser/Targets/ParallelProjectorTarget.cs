/*
 * Wraps an ITarget for one ParallelProjector so the projector can locate it. Most properties pass
 * straight through to the wrapped target, but setting GalvoLocation or State also raises
 * PropertyChanged on this object, so bound views see locate results. Locate turns the search box
 * from feet at a distance into galvo counts and has the laser scan a square around the current
 * galvo location. It keeps a TargetImage of that search, then either moves GalvoLocation onto the
 * spot found or marks the target Missing and throws.
 */
using System;
using System.Drawing;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Targets.ParallelProjectorLocators;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Targets
{
	/// <summary>
	/// A target a parallel projector locates itself: it scans a box around GalvoLocation for the
	/// retro-reflector and moves GalvoLocation onto what it found.
	/// </summary>
	public class ParallelProjectorTarget : BindingSource, ILaserTarget
	{
		ParallelProjector	laser;
		ITarget				target;
		TargetLocator		locator	= new TargetLocator();
		TargetPositionError	error	= new TargetPositionError();
		TargetImage			image;

		public ParallelProjectorTarget(ParallelProjector laser, ITarget target)
		{
			this.laser	= laser;
			this.target	= target;
		}

		/// <summary>
		/// Replacing the locator swaps the whole set of search settings and raises no change event.
		/// </summary>
		public TargetLocator Locator
		{
			get { return locator; }
			set { locator = value; }
		}

		public string Name
		{
			get { return target.ToolTarget.Name; }
		}

		public ICoord3D ToolLocation
		{
			get { return target.ToolTarget.Location; }
		}

		public ILaser2D Laser
		{
			get { return laser; }
		}

		public TargetTypes TargetType
		{
			get { return target.TargetType; }
			set { target.TargetType = value; }
		}

		public IToolTarget ToolTarget
		{
			get { return target.ToolTarget; }
		}

		/// <summary>
		/// The setter writes through to the wrapped target and raises "GalvoLocation" even when the
		/// value is unchanged.
		/// </summary>
		public ICoord2D GalvoLocation
		{
			get { return target.GalvoLocation; }
			set
			{
				target.GalvoLocation = value;
				RaiseChangedEvent("GalvoLocation", EventArgs.Empty);
			}
		}

		public TargetState State
		{
			get { return target.State; }
			set
			{
				target.State = value;
				RaiseChangedEvent("State", EventArgs.Empty);
			}
		}

		public TargetPositionError Error
		{
			get { return error; }
			set { error = value; }
		}

		public ITargetImage Image
		{
			get { return image; }
		}

		/// <summary>
		/// The search box is Search.SearchSize feet wide at Search.ProjectingDistance. A target
		/// not found is Missing and the locate throws.
		/// </summary>
		public void Locate()
		{
			// The target is marked Missing before throwing, so listeners see the failure even when
			// the caller handles the exception; the previous image is kept.
			if (GalvoLocation == null)
			{
				State = TargetState.Missing;
				throw new InvalidOperationException("Target " + Name + " has no galvo position to search at");
			}
			// Only the Y gain is read, and it scales both axes of the box.
			double	countsPerRadian	= laser.Parameters["Galvo Gain Y"].Value * 1000.0;
			// Small-angle width: SearchSize 0.5 ft at ProjectingDistance 10 ft is 0.05 rad, which
			// at 20000 counts per radian is 1000 counts wide, so halfBox is 500.
			double	halfBox			= locator.Search.SearchSize / locator.Search.ProjectingDistance * countsPerRadian / 2;
			Coord2D	centre			= new Coord2D(GalvoLocation);
			Coord2D	found			= laser.Locate(centre, halfBox, locator.Search.SlowScan);
			// The image is stored before the found check, so a failed search still leaves an
			// image, with no cross.
			image					= new TargetImage(centre, halfBox, found);
			if (found == null)
			{
				State = TargetState.Missing;
				throw new InvalidOperationException("Target " + Name + " not found");
			}
			// GalvoLocation is set before State, so a handler reacting to "State" already reads
			// the new location.
			GalvoLocation	= found;
			State			= TargetState.Located;
		}
	}

	/// <summary>
	/// The search box of a locate, with the spot found marked by a cross.
	/// </summary>
	public class TargetImage : ITargetImage
	{
		Coord2D	centre;
		double	halfBox;
		Coord2D	found;

		public TargetImage(Coord2D centre, double halfBox, Coord2D found)
		{
			this.centre		= centre;
			this.halfBox	= halfBox;
			this.found		= found;
		}

		public Image GetImage()
		{
			Bitmap bitmap = new Bitmap(128, 128);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Black);
				if (found != null && halfBox > 0)
				{
					// The box maps onto the 128-pixel bitmap with the centre at pixel 64; for
					// example, found 250 counts right of centre with halfBox 500 gives x = 64 +
					// 0.5 * 64 = 96. Y is subtracted so that positive counts point up.
					float x = (float) (64 + (found.X - centre.X) / halfBox * 64);
					float y = (float) (64 - (found.Y - centre.Y) / halfBox * 64);
					g.DrawLine(Pens.Lime, x - 6, y, x + 6, y);
					g.DrawLine(Pens.Lime, x, y - 6, x, y + 6);
				}
			}
			return bitmap;
		}
	}
}
