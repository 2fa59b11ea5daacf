using System;
using System.Collections;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Controls;
using Obratec.CoreLaser.Projection.Text;

namespace Obratec.CoreLaser.Projection.Projection3D.Controls
{
	/// <summary>
	/// A named 3-D figure of a projected menu.
	/// </summary>
	[Serializable]
	public class Icon3D : Object3D
	{
		string name;

		public Icon3D(string name, IPolygon3D[] polygons) : base(polygons)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}

	/// <summary>
	/// Text on a plane given by an origin (start of the baseline), a point along the baseline and
	/// a point above the origin; the character height is the origin's distance to the point above,
	/// smaller when the text would be longer than the baseline. In DriftErrorShowGraphicAndText
	/// mode the text shows only while ShowText is set.
	/// </summary>
	[Serializable]
	public class TextIcon3D : Object3D
	{
		IList			textPolygons;
		TextIconMode	textIconMode	= TextIconMode.NormalDisplay;
		bool			showText;

		public TextIcon3D(string text, ICoord3D origin, ICoord3D xPoint, ICoord3D yPoint) : base(new IPolygon3D[0])
		{
			Coord3D o		= new Coord3D(origin);
			Coord3D x		= new Coord3D(xPoint) - o;
			Coord3D y		= new Coord3D(yPoint) - o;
			Coord3D normal	= x ^ y;
			double	height	= y.Magnitude;
			ObratecFont font = new ObratecFont();
			double	length	= 0;
			foreach (System.Drawing.PointF[] outline in font.GetOutlines(text))
				foreach (System.Drawing.PointF p in outline)
					length = Math.Max(length, p.X);
			if (length * height > x.Magnitude && length > 0)
				height = x.Magnitude / length;
			x.Normalize();
			textPolygons = new ArrayList();
			foreach (IPolygon3D polygon in new TextConverter(font, new TextBase(o, x * height, normal)).ConvertText(text))
				textPolygons.Add(polygon);
		}

		public TextIcon3D(string text, Polygon3D[] plane) : this(text, plane[0].Points[0], plane[0].Points[1], plane[0].Points[2])
		{
		}

		public TextIconMode TextIconMode
		{
			get { return textIconMode; }
			set { textIconMode = value; }
		}

		public bool ShowText
		{
			get { return showText; }
			set { showText = value; }
		}

		protected override IList Polygons
		{
			get { return showText || textIconMode == TextIconMode.NormalDisplay ? textPolygons : new ArrayList(); }
		}
	}

	/// <summary>
	/// A projected menu: the name of the icon the user picked.
	/// </summary>
	public interface IMenu3D
	{
		string SelectedIconName{get;}
		event EventHandler Selected;
	}

	/// <summary>
	/// Icons a laser projects for the user to pick one; Select, called when a pick is seen (held
	/// for ActivationTime milliseconds), raises Selected.
	/// </summary>
	public class Menu3D : IMenu3D, IDisposable
	{
		IDisplayList3D	displayList;
		ICoord3D		origin			= new Coord3D();
		int				activationTime;
		string			selectedIconName;

		public event EventHandler Selected;

		public Menu3D(IDisplayList3D displayList)
		{
			this.displayList = displayList;
		}

		public ICoord3D Origin
		{
			get { return origin; }
			set { origin = value; }
		}

		public int ActivationTime
		{
			get { return activationTime; }
			set { activationTime = value; }
		}

		public string SelectedIconName
		{
			get { return selectedIconName; }
		}

		public void AddRange(Object3D[] icons)
		{
			displayList.AddRange(icons);
		}

		public void Select(string iconName)
		{
			selectedIconName = iconName;
			if (Selected != null)
				Selected(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			displayList.Dispose();
		}
	}
}
