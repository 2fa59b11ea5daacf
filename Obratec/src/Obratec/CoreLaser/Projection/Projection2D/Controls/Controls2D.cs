using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Controls;
using Obratec.CoreLaser.Projection.Text;
using Obratec.DataBinding;

namespace Obratec.CoreLaser.Projection.Projection2D.Controls
{
	/// <summary>
	/// A named 2-D figure, drawn relative to the origin of the cursor or menu it is in.
	/// </summary>
	[Serializable]
	public class Icon2D : Object2D
	{
		string name;

		public Icon2D(string name, IPolygon2D[] polygons) : base(polygons)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// Text drawn at Origin (galvo counts) beside its icon polygons. The text is one sixth of the
	/// icon's height, or 200 counts without an icon.
	/// </summary>
	[Serializable]
	public class TextIcon2D : Object2D
	{
		string			text;
		Coord2D			origin			= new Coord2D();
		bool			showIconWithText = true;
		bool			showText		= true;
		TextIconMode	textIconMode	= TextIconMode.NormalDisplay;

		public TextIcon2D(string text, Polygon2D[] polygons) : base(polygons)
		{
			this.text = text;
		}

		public Coord2D Origin
		{
			get { return origin; }
			set { origin = value; }
		}

		public bool ShowIconWithText
		{
			get { return showIconWithText; }
			set { showIconWithText = value; }
		}

		public bool ShowText
		{
			get { return showText; }
			set { showText = value; }
		}

		public TextIconMode TextIconMode
		{
			get { return textIconMode; }
			set { textIconMode = value; }
		}

		public override IEnumerator GetEnumerator()
		{
			ArrayList drawn = new ArrayList();
			double top = double.MinValue, bottom = double.MaxValue;
			foreach (Polygon2D polygon in polygons)
			{
				if (showIconWithText)
					drawn.Add(polygon.Offset(origin));
				foreach (Coord2D p in polygon.Points)
				{
					top		= Math.Max(top, p.Y);
					bottom	= Math.Min(bottom, p.Y);
				}
			}
			if (showText || textIconMode == TextIconMode.NormalDisplay)
			{
				double height = top > bottom ? (top - bottom) / 6 : 200;
				Coord2D start = new Coord2D(origin.X, origin.Y + (top > bottom ? top : 0) + height / 2);
				foreach (PointF[] outline in new ObratecFont().GetOutlines(text))
				{
					ICoord2D[] points = new ICoord2D[outline.Length];
					for (int i = 0; i < outline.Length; i++)
						points[i] = new Coord2D(start.X + outline[i].X * height, start.Y + outline[i].Y * height);
					drawn.Add(new Polygon2D(points));
				}
			}
			return drawn.GetEnumerator();
		}
	}

	/// <summary>
	/// A cursor in galvo counts.
	/// </summary>
	public interface ICursor2D : IBindingSource
	{
		bool Displaying{get;set;}
		Coord2D Location{get;set;}
		void IncrementLocation(ICoord2D offset);
	}

	/// <summary>
	/// A projected cursor: while Displaying (from creation on), the laser draws its icons (a cross
	/// when it has none) at Location. Drop, or the time out, raises Dropped.
	/// </summary>
	public class Cursor2D : BindingSource, ICursor2D, IProjectedCursor, IDisposable
	{
		DisplayList2D	displayList;
		ArrayList		icons		= new ArrayList();
		Coord2D			location	= new Coord2D(16384, 16384);
		bool			displaying	= true;
		string			name		= "";
		int				timeOut;
		Timer			timer;

		public event EventHandler Dropped;

		public Cursor2D(DisplayList2D displayList)
		{
			this.displayList = displayList;
		}

		public void Add(Icon2D icon)
		{
			icons.Add(icon);
			Redraw();
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public int TimeOut
		{
			get { return timeOut; }
			set { timeOut = value; }
		}

		public bool Displaying
		{
			get { return displaying; }
			set
			{
				displaying = value;
				if (timer != null)
					timer.Dispose();
				timer = displaying && timeOut > 0 ? new Timer(new TimerCallback(TimedOut), null, timeOut, Timeout.Infinite) : null;
				Redraw();
				RaiseChangedEvent("Displaying", EventArgs.Empty);
			}
		}

		public Coord2D Location
		{
			get { return new Coord2D(location); }
			set
			{
				location = new Coord2D(value);
				Redraw();
				RaiseChangedEvent("Location", EventArgs.Empty);
			}
		}

		public void IncrementLocation(ICoord2D offset)
		{
			Location = location + offset;
		}

		/// <summary>
		/// Half the width of the cross drawn when the cursor has no icons, in counts.
		/// </summary>
		protected virtual double CrossSize
		{
			get { return 100; }
		}

		/// <summary>
		/// The user dropped the cursor where it is.
		/// </summary>
		public void Drop()
		{
			if (timer != null)
				timer.Dispose();
			timer = null;
			if (Dropped != null)
				Dropped(this, EventArgs.Empty);
		}

		void TimedOut(object state)
		{
			Drop();
		}

		void Redraw()
		{
			ArrayList drawn = new ArrayList();
			if (displaying)
			{
				if (icons.Count == 0)
				{
					double s = CrossSize;
					drawn.Add(new Object2D(new IPolygon2D[] {
						new Polygon2D(new ICoord2D[] {location + new Coord2D(-s, 0), location + new Coord2D(s, 0)}),
						new Polygon2D(new ICoord2D[] {location + new Coord2D(0, -s), location + new Coord2D(0, s)})}));
				}
				foreach (Icon2D icon in icons)
				{
					ArrayList moved = new ArrayList();
					foreach (Polygon2D polygon in icon)
						moved.Add(polygon.Offset(location));
					drawn.Add(new Object2D(moved.ToArray(typeof(IPolygon2D)) as IPolygon2D[]));
				}
			}
			displayList.Replace(drawn);
		}

		public void Dispose()
		{
			if (timer != null)
				timer.Dispose();
			displayList.Dispose();
		}
	}

	/// <summary>
	/// The cursor a parallel projector draws itself: a cross CursorSize feet wide at
	/// ProjectingDistance, blinking every PulseDelay milliseconds.
	/// </summary>
	public class ParallelProjectorCursor2D : Cursor2D
	{
		int		pulseDelay;
		double	cursorSize			= 0.17;
		double	projectingDistance	= 10;
		double	countsPerRadian;

		public ParallelProjectorCursor2D(DisplayList2D displayList, double countsPerRadian) : base(displayList)
		{
			this.countsPerRadian = countsPerRadian;
		}

		public int PulseDelay
		{
			get { return pulseDelay; }
			set { pulseDelay = value; }
		}

		public double CursorSize
		{
			get { return cursorSize; }
			set { cursorSize = value; }
		}

		public double ProjectingDistance
		{
			get { return projectingDistance; }
			set { projectingDistance = value; }
		}

		protected override double CrossSize
		{
			get { return cursorSize / projectingDistance * countsPerRadian / 2; }
		}
	}

	/// <summary>
	/// A projected menu: the name of the icon the user picked.
	/// </summary>
	public interface IMenu2D : IBindingSource
	{
		string SelectedIconName{get;}
		event EventHandler Selected;
	}

	/// <summary>
	/// Icons a laser draws at Origin (galvo counts) for the user to pick one. Select, called when
	/// the pick is seen, raises Selected.
	/// </summary>
	public class Menu2D : BindingSource, IMenu2D, IDisposable
	{
		DisplayList2D	displayList;
		ArrayList		icons	= new ArrayList();
		Coord2D			origin;
		string			selectedIconName;

		public event EventHandler Selected;

		public Menu2D(ICoord2D origin)
		{
			this.origin = new Coord2D(origin);
		}

		public Menu2D(DisplayList2D displayList) : this(new Coord2D())
		{
			this.displayList = displayList;
		}

		public Coord2D Origin
		{
			get { return origin; }
			set
			{
				origin = new Coord2D(value);
				Redraw();
			}
		}

		public int Count
		{
			get { return icons.Count; }
		}

		public Icon2D this[int index]
		{
			get { return icons[index] as Icon2D; }
		}

		public string SelectedIconName
		{
			get { return selectedIconName; }
		}

		public void AddRange(Icon2D[] newIcons)
		{
			icons.AddRange(newIcons);
			Redraw();
		}

		public void Select(string iconName)
		{
			selectedIconName = iconName;
			if (Selected != null)
				Selected(this, EventArgs.Empty);
		}

		void Redraw()
		{
			if (displayList == null)
				return;
			ArrayList drawn = new ArrayList();
			foreach (Icon2D icon in icons)
			{
				ArrayList moved = new ArrayList();
				foreach (Polygon2D polygon in icon)
					moved.Add(polygon.Offset(origin));
				drawn.Add(new Object2D(moved.ToArray(typeof(IPolygon2D)) as IPolygon2D[]));
			}
			displayList.Replace(drawn);
		}

		public void Dispose()
		{
			if (displayList != null)
				displayList.Dispose();
		}
	}
}
