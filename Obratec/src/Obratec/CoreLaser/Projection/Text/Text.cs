using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Obratec.Coordinates;
using Obratec.CoreLaser.Projection.Projection3D;

namespace Obratec.CoreLaser.Projection.Text
{
	/// <summary>
	/// The font text is drawn with: the outlines of a sans serif typeface, flattened to polylines.
	/// </summary>
	public class ObratecFont
	{
		const float EmSize = 100f;

		FontFamily family;

		public ObratecFont()
		{
			family = FontFamily.GenericSansSerif;
		}

		/// <summary>
		/// The closed outlines of the text's characters, one polyline each, in character heights:
		/// baseline at y = 0, y up, the text starting at x = 0.
		/// </summary>
		public PointF[][] GetOutlines(string text)
		{
			ArrayList outlines = new ArrayList();
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddString(text, family, (int) FontStyle.Regular, EmSize, new PointF(0, 0), StringFormat.GenericTypographic);
				if (path.PointCount == 0)
					return new PointF[0][];
				path.Flatten();
				float ascent = EmSize * family.GetCellAscent(FontStyle.Regular) / family.GetEmHeight(FontStyle.Regular);
				PointF[] points = path.PathPoints;
				byte[] types = path.PathTypes;
				ArrayList figure = null;
				for (int i = 0; i < points.Length; i++)
				{
					if ((types[i] & 0x07) == 0)
					{
						AddFigure(outlines, figure);
						figure = new ArrayList();
					}
					figure.Add(new PointF(points[i].X / EmSize, (ascent - points[i].Y) / EmSize));
					if ((types[i] & 0x80) != 0)
						figure.Add(figure[0]);
				}
				AddFigure(outlines, figure);
			}
			return outlines.ToArray(typeof(PointF[])) as PointF[][];
		}

		static void AddFigure(ArrayList outlines, ArrayList figure)
		{
			if (figure != null && figure.Count > 1)
				outlines.Add(figure.ToArray(typeof(PointF)));
		}
	}

	/// <summary>
	/// Where 3-D text stands: its start on the baseline, the reading direction U (its length is
	/// the character height) and the normal of its plane.
	/// </summary>
	public class TextBase
	{
		Coord3D position;
		Coord3D uVector;
		Coord3D vVector;

		public TextBase(Coord3D position, Coord3D uVector, Coord3D nVector)
		{
			this.position	= new Coord3D(position);
			this.uVector	= new Coord3D(uVector);
			vVector			= new Coord3D(nVector) ^ this.uVector;
			vVector.Normalize();
			vVector			= vVector * this.uVector.Magnitude;
		}

		/// <summary>
		/// The 3-D point of text coordinates (character heights along U and up).
		/// </summary>
		public Coord3D Place(double u, double v)
		{
			return position + uVector * u + vVector * v;
		}
	}

	/// <summary>
	/// Turns text into 3-D polygons placed on a text base.
	/// </summary>
	public class TextConverter
	{
		ObratecFont	font;
		TextBase	textBase;

		public TextConverter(ObratecFont font, TextBase textBase)
		{
			this.font		= font;
			this.textBase	= textBase;
		}

		public Object3D ConvertText(string text)
		{
			PointF[][]		outlines	= font.GetOutlines(text);
			IPolygon3D[]	polygons	= new IPolygon3D[outlines.Length];
			for (int i = 0; i < outlines.Length; i++)
			{
				Point3D[] points = new Point3D[outlines[i].Length];
				for (int j = 0; j < points.Length; j++)
					points[j] = new Point3D(textBase.Place(outlines[i][j].X, outlines[i][j].Y));
				polygons[i] = new Polygon3D(points);
			}
			return new Object3D(polygons);
		}
	}
}
