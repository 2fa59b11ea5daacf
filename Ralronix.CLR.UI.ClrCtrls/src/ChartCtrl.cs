using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.Common;
namespace Ralronix.CLR.UI.ClrCtrls
{
	public class ChartCtrl : UserControl
	{
		readonly Rectangle _rectWin = new Rectangle(-100,-100,1200,1200);
		readonly Rectangle _rectChart = new Rectangle(0,0,1000,1000);
		readonly RectangleF _rectTitle =new Rectangle(0,1000,1200,100);

		Pen _pnBlack,_pnBlackDisabled,_pnBlackDashed;
		Pen[] _pnSeries;
		Brush _brWindow,_brControl,_brBlack,_brBlackDisabled;
		StringFormat _sfCentered;

		// these are axis limits, as opposed to _rXMin and _rXMax, which are data limits.
		double _rXMinAxis, _rXMaxAxis, _rYMinAxis, _rYMaxAxis;

		double _rXMin = 0;
		double _rXMax = 100;
		double _rYMin = 0;
		double _rYMax = 100;
		string _strTitle = ClrUI.GetLocalStr("Title");
		string _strXAxisLabel = ClrUI.GetLocalStr("XAxis");
		string _strYAxisLabel = ClrUI.GetLocalStr("YAxis");


		TxnClrChart[] _data;
		int _numTxnSinceReset;

		Bitmap _bmpBackground;
		/// <summary>
		/// When set, each point gets the shape its series is assigned.
		/// </summary>
		bool _markersOn = false;
		readonly Color[] _seriesColors = new Color[] {Color.Black, Color.Red, Color.Green, Color.Blue, Color.Brown, Color.Orange, Color.Yellow };
		double _bufferXAxisLimitsPercent;

		private System.ComponentModel.IContainer components;

		#region properties
		private Brush TextBrush
		{
			get
			{
				if(!Enabled) return _brBlackDisabled;
				return _brBlack;
			}
		}
		private Pen BlackPen
		{
			get
			{
				if(!Enabled) return _pnBlackDisabled;
				return _pnBlack;
			}
		}
		private Pen SeriesPen(int seriesNum)
		{
			// Colours repeat after seven series, so series 7 is black like series 0.
			int index = seriesNum % _seriesColors.Length;
			if(_pnSeries[index]==null)
				_pnSeries[index] = new Pen(_seriesColors[index],0);
			return _pnSeries[index];
		}
		private DrawMarkerHandler SeriesMarker(int seriesNum)
		{
			// The four marker shapes repeat, so series 4 gets a circle again.
			int index = seriesNum % _markerDrawers.Length;
			return _markerDrawers[index];
		}
		
		/// <summary>
		/// The display name/string for the graph
		/// </summary>
		public string Title
		{
			get {return _strTitle;}
			// A null value is stored as an empty string.
			set {if(_strTitle!=value) {_strTitle = value??""; _bmpBackground = null; Invalidate();}}
		}
		/// <summary>
		/// A flag which can be set to enable or disable marker points on the graph. Ex. 'X' or 'o'.
		/// </summary>
		public bool Markers
		{
			get {return _markersOn;}
			set {if(_markersOn!=value) {_markersOn=value;Invalidate();}}
		}

		/// <summary>
		/// Percent of the graph's x-axis range that is buffered on either side of the axis limits to allow data to "stick out" of its range.
		/// </summary>
		public double XAxisLimitsBuffer
		{
			get { return _bufferXAxisLimitsPercent;}
			set {if(_bufferXAxisLimitsPercent!=value) {_bufferXAxisLimitsPercent = value; Invalidate();}}
		}

		/// <summary>
		/// The label for the horizontal axis.
		/// </summary>
		public string XAxisLabel
		{
			get {return _strXAxisLabel;}
			set {if(_strXAxisLabel!=value) {_strXAxisLabel = value??"" ; Invalidate();}}
		}
		/// <summary>
		/// The label for the vertical axis.
		/// </summary>
		public string YAxisLabel
		{
			get {return _strYAxisLabel;}
			set {if(_strYAxisLabel!=value) {_strYAxisLabel = value??""; Invalidate();}}
		}
		#endregion
		public ChartCtrl()
		{
			_markerDrawers = new DrawMarkerHandler[] {
														 new DrawMarkerHandler(DrawCircleMarker),
														 new DrawMarkerHandler(DrawXMarker), 
														 new DrawMarkerHandler(DrawSquareMarker),
														 new DrawMarkerHandler(DrawPlusMarker) };
			InitializeComponent();
			_pnBlack = new Pen(SystemColors.ControlText,0);
			_pnBlackDisabled = new Pen(SystemColors.GrayText,0);
			_pnBlackDashed = new Pen(SystemColors.ControlText);
			_pnBlackDashed.DashStyle = DashStyle.Dash;
			_brWindow = new SolidBrush(SystemColors.Window);
			_brControl = new SolidBrush(SystemColors.Control);
			_brBlack = new SolidBrush(SystemColors.ControlText);
			_brBlackDisabled = new SolidBrush(SystemColors.GrayText);
			_sfCentered = new StringFormat();
			_sfCentered.Alignment = StringAlignment.Center;
			_sfCentered.LineAlignment = StringAlignment.Center;
			_pnSeries = new Pen[_seriesColors.Length];
			_data = new TxnClrChart[1] {new TxnClrChart()};
		}
		/// <summary>
		/// For given x and y data arrays, will set graph data, labels and scaling.
		/// </summary>
		/// <param name="xData">Array of x values for graph</param>
		/// <param name="yData">Array of y values for graph</param>
		/// <param name="autoScale">Should the graph automatically set its axis limits and rescale?</param>
		public void SetXYData(float[] xData, float[] yData, bool autoScale)
		{
			TxnClrChart data = new TxnClrChart();
			data.X = xData;
			data.Y = yData;
			data.AutoScale = autoScale;
			data.ChartType = ChartType.XY;
			SetData(data);
		}
		/// <summary>
		/// Reset the graph for a set number of data series.
		/// </summary>
		/// <param name="numberOfSeries">How many distinct data series are displayed in this graph?</param>
		public void ResetChart(int numberOfSeries)
		{
			TxnClrChart data = new TxnClrChart();
			data.ChartType = ChartType.LineReset;
			// LineReset carries the number of series in YMax. SetData truncates it to an int and
			// sizes _data with it.
			data.YMax = numberOfSeries; //abuse of y max used to store num series
			SetData(data);
		}
		/// <summary>
		/// For given x and y data arrays to be added to graph. 
		/// </summary>
		/// <param name="xData">Array of x values for graph</param>
		/// <param name="yData">Array of y values for graph</param>
		/// <param name="autoScale">Should the graph automatically set its axis limits and rescale?</param>
		public void AddXYData(float[] xData, float[] yData, bool autoScale)
		{
			TxnClrChart data = new TxnClrChart();
			data.X = xData;
			data.Y = yData;
			data.AutoScale = autoScale;
			data.ChartType = ChartType.XY;
			SetData(data);
		}
		
		/// <summary>
		/// Set graph with given chart info.
		/// </summary>
		/// <param name="txn">Chart data with labels, plotting info.</param>
		public void SetData(TxnClrChart txn)
		{
			lock(this)
			{
				if(txn.ChartType==ChartType.LineReset)
				{
					int numPlots = (int) txn.YMax;
					_data = new TxnClrChart[numPlots];
					// Slot 0 gets an empty placeholder so that paint and DrawXTicks can read
					// _data[0] before any series has arrived.
					_data[0] = new TxnClrChart();
					_numTxnSinceReset = 0;
				}
				else
				{
					// Slots are filled round-robin, so after ResetChart(3) the fifth call since
					// the reset (count 4) lands in slot 1. Only the first call after a reset
					// counts as primary, and it replaces the labels and limits.
					int index = _numTxnSinceReset % _data.Length;
					_data[index] = txn;
					SetAxisLimits(txn,_numTxnSinceReset==0);
					_numTxnSinceReset++;
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Set the graph axis limits to encompass entirety of given data.
		/// Also updates graph labels.
		/// </summary>
		/// <param name="data">The data to be graphed. Possibly multiple series.</param>
		/// <param name="primary">Is this the first series plotted?</param>
		private void SetAxisLimits(TxnClrChart data,bool primary)
		{
			// if primary series, reset title/axis labels
			if(primary)
			{
				Title = data.Title ?? _strTitle;
				_strXAxisLabel = data.XLabel ?? _strXAxisLabel;
				_strYAxisLabel = data.YLabel ?? _strYAxisLabel;
			}

			double yMin = data.YMin;
			double yMax = data.YMax;

			// if ymin==ymax, autoscale
			if(yMin == yMax) data.AutoScale = true;

			// if autoscale, calculate from data
			if(data.AutoScale) Range(data.Y,out yMin,out yMax);

			// a flat series gets half its value (or 1 at zero) either side, so the ticks have a step
			if(yMin == yMax)
			{
				double rPad = yMin != 0 ? Math.Abs(yMin) * 0.5 : 1;
				yMin -= rPad;
				yMax += rPad;
			}

			// if ymin/ymax changed, reset _rYMax and _rYMin
			if((primary && _rYMin != yMin) || _rYMin > yMin)
			{
				_bmpBackground = null; //if our axis limits changed, the background must be redrawn
				_rYMin = yMin;
			}
			if((primary && _rYMax != yMax) || _rYMax < yMax)
			{
				_bmpBackground = null; //if our axis limits changed, the background must be redrawn
				_rYMax = yMax;
			}

			double xMin = 0;
			double xMax = 0;
			switch ( data.ChartType )
			{
				case ChartType.XY:
					Range(data.X,out xMin, out xMax);
					break;
				case ChartType.Line:
					xMin = 0;
					// A Line chart plots Y against its index, 0..Length-1.
					xMax = data.Y.Length-1;
					break;
				case ChartType.XYMarker:
				case ChartType.LineMarker:
					Range(data.X,out xMin,out xMax);
					break;
			}
			// if xmin/xmax changed, reset _rXMax and _rXMin
			if((primary && _rXMin != xMin)	|| _rXMin > xMin)
			{
				_bmpBackground = null; //if our axis limits changed, the background must be redrawn
				_rXMin = xMin;
			}
			if((primary && _rXMax != xMax) || _rXMax < xMax)
			{
				_bmpBackground = null; //if our axis limits changed, the background must be redrawn
				_rXMax = xMax;
			}
			// if axisLimits are 10% greater than data, reset bg to shrink range
			if(_bmpBackground!=null && (_rXMax-_rXMin)*0.9 > xMax-xMin)
			{
				_bmpBackground = null; //if our axis limits changed, the background must be redrawn
				_rXMax = xMax;
				_rXMin = xMin;
			}
		}

		private void ChartCtrl_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				Graphics g = e.Graphics;

				// The margin is at least 50 px, or a tenth of the height. For example, Height 800
				// gives margin 80, so the plot area starts at (120, 80) and is Width-160 by 640.
				int margin = Math.Max(50,Height/10);
				Rectangle rectChart = new Rectangle(margin*3/2,margin,Width - margin*2,Height - margin*2);

				// Ticks and axis limits are only recalculated when the background is rebuilt.
				// Anything that changes the limits must null _bmpBackground, or the plot keeps the
				// old scale.
				if(_bmpBackground==null)
				{
					Bitmap bmpBackground = new Bitmap(Width,Height,g);
					Graphics bg = Graphics.FromImage(bmpBackground);

					bg.FillRectangle(_brControl,new Rectangle(0,0,Width,Height));
					bg.FillRectangle(_brWindow,rectChart);
					bg.DrawRectangle(_pnBlack,rectChart);

					Font ftTitle = new Font("Arial",margin/3,FontStyle.Bold,GraphicsUnit.Pixel);
					bg.DrawString(_strTitle,ftTitle,TextBrush,new RectangleF(0,0,Width,margin),_sfCentered);

					Font ftTicks = new Font("Arial",margin/4,FontStyle.Regular,GraphicsUnit.Pixel);
					DrawYTicks(bg,ftTicks,rectChart,out _rYMinAxis,out _rYMaxAxis);
					DrawXTicks(bg,ftTicks,rectChart,out _rXMinAxis,out _rXMaxAxis);

					bg.Dispose();
					_bmpBackground = bmpBackground;
				}
				g.DrawImage(_bmpBackground,0,0);

				Font axisFt = new Font("Arial",margin/3,FontStyle.Regular,GraphicsUnit.Pixel);
				string axisStr = _strXAxisLabel;
				// For this one title, the number between "kHz (" and " m)" is converted to user
				// length units. For example, "... kHz (2.5 m)" becomes "... kHz (" + formatted
				// value + suffix + ")". If the number does not parse, the label is left unchanged.
				if (axisStr!=null && _strTitle == "IR Power (P-U)")
				{
					int startKhz = axisStr.IndexOf("kHz (");
					int endM = axisStr.IndexOf(" m)");
					// Reformat only valid for title description
					if (startKhz >= 0 && endM >= 0)
					{
						double xUnits = 0.0;
						// 5 is the length of "kHz (". Adding 2 to endM points it at ")", so the
						// bracket is kept and " m" is dropped.
						startKhz = startKhz + 5;
						string xStr = axisStr.Substring(startKhz, endM - startKhz);
						//starting from "M)" sub-string goes to the end of string
						endM = endM + 2;
						// TryParse uses the current culture, so the decimal separator in the label
						// must match it.
						if (double.TryParse(xStr, out xUnits))
						{
							string newString;
							newString = DisplayFormat.TheInstance.FormatLinearToString(DisplayFormat.TheInstance.LinearUnitsToUserUnits(xUnits))
								+ DisplayFormat.TheInstance.LinearUnitsSuffix;

							axisStr = axisStr.Substring(0, startKhz) + newString + axisStr.Substring(endM);
						}
					}
				}
				g.DrawString(axisStr,axisFt,TextBrush,new RectangleF(0,Height-margin*3/5,Width,margin*3/5),_sfCentered);
				// The y label is rotated about a point 2/5 of a margin from the left edge and
				// centred on that point. This transform stays on g, which is why each series
				// resets it.
				g.TranslateTransform(margin*2/5,Height/2);
				g.RotateTransform(-90);
				g.DrawString(_strYAxisLabel,axisFt,TextBrush,new PointF(0,0),_sfCentered);

				if(_data==null) return;
				for(int i=0;i<_data.Length;i++)
				{
					TxnClrChart chartData = _data[i];
					if(chartData!=null)
					{
						g.ResetTransform();
						Pen pn = SeriesPen(i);
						DrawMarkerHandler markerDrawer = SeriesMarker(i);
						// A series with only one array present is plotted against its indices.
						if(chartData.X==null && chartData.Y!=null)
							PlotSeries(pn,chartData.Y,g,rectChart,_rXMinAxis,_rXMaxAxis,_rYMinAxis,_rYMaxAxis,markerDrawer);
						else if(chartData.X!=null && chartData.Y==null)
							PlotSeries(pn,chartData.X,g,rectChart,_rXMinAxis,_rXMaxAxis,_rYMinAxis,_rYMaxAxis,markerDrawer);
						else if(chartData.X!=null && chartData.Y!=null)
							PlotXYSeries(pn,chartData.X,chartData.Y,g,rectChart,_rXMinAxis,_rXMaxAxis,_rYMinAxis,_rYMaxAxis,markerDrawer);
						
					}
				}
			}
			catch(Exception ex)
			{
				MError.Dismiss("Error drawing chart",ex);
			}
		}
		private void DrawYTicks(Graphics g, Font ftTicks, Rectangle rectChart, out double rYAxisMin, out double rYAxisMax)
		{
			// calculate number of divisions
			int maxTicks = Math.Max(rectChart.Height/30,4);

			// now figure out how many digits of precision to display
			double actualRange = _rYMax-_rYMin;
			int p = 4;
			double actualDiv = actualRange/(p-1);
			// Tries every tick count from maxTicks down to 4, rounding the step up to 1, 2 or 5
			// times a power of ten. It keeps the count whose axis overshoots the data least. For
			// example, data 0..93 with n=11 gives step 10, axis 0..100 and overshoot 7, which
			// beats n=4 (step 50, overshoot 57).
			for ( int n=maxTicks ; n>=4 ; n-- )
			{
				double range = (_rYMax-_rYMin)/(n-1);
				double order = Math.Floor(Math.Log10(range));
				range = range / Math.Pow(10,order);
				if(range<=1)
					range = 1;
				else if(range<=2)
					range = 2;
				else if(range<=5)
					range = 5;
				else
					range = 10;
				range = range * Math.Pow(10.0,order);
				rYAxisMax = range * Math.Ceiling(_rYMax/range);
				rYAxisMin = range * Math.Floor(_rYMin/range);
				int divisions = (int) ((rYAxisMax - rYAxisMin)/range + 1);

				if(divisions <= n)
				{
					double actual = (n-1)*range-(_rYMax-_rYMin);
					// A smaller count must win by more than 1e-6, so ties keep the larger count
					// found first.
					if(actual+.000001 < actualRange)
					{
						actualRange = actual;
						p = n;
						actualDiv = range;
					}
				}
			}

			rYAxisMax = actualDiv * Math.Ceiling(_rYMax/actualDiv);
			rYAxisMin = actualDiv * Math.Floor(_rYMin/actualDiv);
			// The step sets the decimal places. A step of 0.05 has exponent -2, so labels use
			// "F2".
			int exponent = (int) Math.Floor(Math.Log10(actualDiv));
			double rRangeAxis = rYAxisMax - rYAxisMin;
			double rTickSpacingY = (double) rectChart.Height / (p-1);
			StringFormat sfRight = new StringFormat();
			sfRight.Alignment = StringAlignment.Far;
			sfRight.LineAlignment = StringAlignment.Center;
			for(int i=0;i<p;i++)
			{
				double rYVal = rYAxisMin + rRangeAxis * ((double) i/(p-1));
				string strVal = rYVal.ToString("F" + (exponent<0 ? -exponent : 0));
				PointF ptY = new PointF(rectChart.Left,rectChart.Bottom-(int) (rTickSpacingY*i));
				g.DrawString(strVal,ftTicks,TextBrush,ptY,sfRight);
				g.DrawLine(_pnBlackDashed,ptY,new PointF(rectChart.Right,ptY.Y));
			}
		}
		private void DrawXTicks(Graphics g, Font ftTicks, Rectangle rectChart, out double rXAxisMin, out double rXAxisMax)
		{
			rXAxisMin = 0;
			rXAxisMax = 0;
			// make sure data is there for axis range calculation
			double range = 0;

			double xMin = 0;
			double xMax = 0;

			if ( _data[0].X==null && _data[0].Y==null) return;

			if ( _data[0].X==null && _data[0].Y!=null)
			{
				// X-only or Y-only series are indexed by position, so the range runs up to the
				// longest length.
				xMin = 0;
				for ( int i=0 ; i<_data.Length ; i++ )
					if(_data[i]!=null) xMax = Math.Max(xMax,_data[i].Y.Length);
			}
			else if ( _data[0].X!=null && _data[0].Y==null)
			{
				xMin = 0;
				for ( int i=0 ; i<_data.Length ; i++ )
					if(_data[i]!=null) xMax = Math.Max(xMax,_data[i].X.Length);
			}
			else if ( _data[0].X!=null && _data[0].Y!=null)
			{
				// Reads only the first and last X of each series, so X values must be ascending.
				// Empty slots are passed over.
				xMin = _data[0].X[0];
				xMax = _data[0].X[_data[0].X.Length-1];
				for ( int i=1 ; i<_data.Length ; i++ )
				{
					if(_data[i]==null) continue;
					xMin = Math.Min(xMin,_data[i].X[0]);
					xMax = Math.Max(xMax,_data[i].X[_data[i].X.Length-1]);
				}
			}

			range = xMax-xMin;
			// The buffer is used as a fraction, not a percent. With data 0..200 and a buffer of
			// 0.05, the axis spans -10..210.
			double bufferAmount = range*XAxisLimitsBuffer;
			xMin = xMin-bufferAmount;
			xMax = xMax+bufferAmount;

			// calculate number of divisions
			int maxTicks = Math.Max(rectChart.Width/50,3);

			// now figure out how many digits of precision to display
			double actualRange = xMax-xMin;
			int p = 3; //Will have at least three ticks along axis, one each on ends and one in the middle.
			double actualDiv = actualRange/(p-1);
			double order;
			int divisions;
			double actual;
			for ( int n = maxTicks ; n >= 3 ; n-- )
			{
				range = (xMax-xMin)/(n-1);
				order = Math.Floor(Math.Log10(range));
				range = range / Math.Pow(10,order);
				if(range<=1)
					range = 1;
				else if(range<=2)
					range = 2;
				else if(range<=5)
					range = 5;
				else
					range = 10;
				range = range * Math.Pow(10.0,order);
				rXAxisMax = range * Math.Ceiling(xMax/range);
				rXAxisMin = range * Math.Floor(xMin/range);
				divisions = (int) ((rXAxisMax - rXAxisMin)/range + 1);
				if(divisions <= n)
				{
					actual = (n-1)*range-(xMax-xMin);
					if(actual+.000001 < actualRange)
					{
						actualRange = actual;
						p = n;
						actualDiv = range;
					}
				}
			}
			double xMinAxis = actualDiv * Math.Floor(xMin/actualDiv);
			double xMaxAxis = actualDiv * Math.Ceiling(xMax/actualDiv);
			// The x axis is drawn over the buffered data limits, not the rounded tick limits. Only
			// the interior ticks sit on rounded values.
			rXAxisMax = xMax; 
			rXAxisMin = xMin;
			int exponent = (int) Math.Floor(Math.Log10(actualDiv));
			double rRangeAxis = xMaxAxis - xMinAxis;
			double rRangeData = xMax - xMin;

			StringFormat sfCenter = new StringFormat();
			sfCenter.Alignment = StringAlignment.Center;
			sfCenter.LineAlignment = StringAlignment.Near;

			for(int i=0;i<p;i++)
			{
				double rXVal;
				int precisionCount = exponent<0 ? -exponent : 0;
				// The end ticks show the exact limits with one extra decimal place.
				if ( i==0 )
				{
					rXVal = xMin;
					precisionCount++;
				}
				else if ( i==p-1 )
				{
					rXVal = xMax;
					precisionCount++;
				}
				else
				{
					rXVal = xMinAxis + rRangeAxis * ((double) i/(p-1));
				}
				string strVal = rXVal.ToString("F" + precisionCount);

				// Ticks are placed by their fraction of the data range, so interior ticks are not
				// evenly spaced when the rounded axis range differs from it.
				double xPct = (rXVal-xMin) / rRangeData;

				PointF ptX = new PointF(rectChart.Left+(int) (xPct*rectChart.Width),rectChart.Bottom+2);
				g.DrawString(strVal,ftTicks,TextBrush,ptX,sfCenter);
				g.DrawLine(_pnBlackDashed,ptX,new PointF(ptX.X,rectChart.Top));
			}
		}
		//plot lines for a series with specified x values in the range [0,n-1]
		private void PlotSeries(Pen pn, float[] vals, Graphics g, Rectangle rcChart, double rXMin, double rXMax, double rYMin, double rYMax, DrawMarkerHandler markerDrawer)
		{
			g.SetClip(rcChart);
			g.ResetTransform();
			g.TranslateTransform(rcChart.Left,rcChart.Bottom);
			// These transforms map data units onto rcChart. The negative y scale flips the axis so
			// that larger values are drawn higher.
			float rFactorX = rcChart.Width / (float) (rXMax - rXMin);
			float rFactorY = -rcChart.Height / (float) (rYMax-rYMin);
			g.ScaleTransform(rFactorX,rFactorY);
			g.TranslateTransform((float) -rXMin,(float) -rYMin);
			
			// _pts is shared between series and reallocated only when the length differs.
			if(_pts == null || _pts.Length!=vals.Length) 
				_pts = new PointF[vals.Length]; //create an array of PointFs for rendering
			for(int i=0;i<vals.Length;i++)
				_pts[i] = new PointF(i,vals[i]);
			
			// DrawLines needs at least two points. A shorter series throws, and the paint
			// handler's catch reports it.
			g.DrawLines(pn,_pts);

			// Dividing by the scale turns a 2 px half-size into data units. PlotXYSeries uses 3 px
			// instead.
			float xSizeOnScreen = 2f/rFactorX;
			float ySizeOnScreen = 2f/rFactorY;
			float hSizeOnScreen = xSizeOnScreen*2;
			float vSizeOnScreen = ySizeOnScreen*2;
			//if drawing markers:
			if(Markers && markerDrawer!=null)
			{
				for(int i=0;i<_pts.Length;i++)
				{
					RectangleF rect = new RectangleF(_pts[i].X-xSizeOnScreen,_pts[i].Y-ySizeOnScreen,hSizeOnScreen,vSizeOnScreen);
					//DRAW MARKER
					markerDrawer(g,pn,rect);
				}
			}
		}

		private PointF[] _pts;
		//plot lines for a series with specified x and y values
		private void PlotXYSeries(Pen pn, float[] arrX, float[] arrY, Graphics g, Rectangle rcChart, double rXMin, double rXMax, double rYMin, double rYMax, DrawMarkerHandler markerDrawer)
		{
			g.SetClip(rcChart);
			g.ResetTransform();
			g.TranslateTransform(rcChart.Left,rcChart.Bottom);
			float rFactorX = rcChart.Width / (float) (rXMax - rXMin);
			float rFactorY = -rcChart.Height / (float) (rYMax-rYMin);
			g.ScaleTransform(rFactorX,rFactorY);
			g.TranslateTransform((float) -rXMin,(float) -rYMin);
			
			if(_pts == null || _pts.Length!=arrX.Length) 
				_pts = new PointF[arrX.Length]; //create an array of PointFs for rendering

			// arrY must have at least as many values as arrX.
			for(int i=0;i<arrX.Length;i++)
				_pts[i] = new PointF(arrX[i],arrY[i]);

			g.DrawLines(pn,_pts);

			float xSizeOnScreen = Math.Abs(3f/rFactorX);
			float ySizeOnScreen = Math.Abs(3f/rFactorY);
			float hSizeOnScreen = xSizeOnScreen*2;
			float vSizeOnScreen = ySizeOnScreen*2;
			//if drawing markers:
			if(Markers && markerDrawer!=null)
			{
				for(int i=0;i<_pts.Length;i++)
				{
					RectangleF rect = new RectangleF(_pts[i].X-xSizeOnScreen,_pts[i].Y-ySizeOnScreen,hSizeOnScreen,vSizeOnScreen);
					//DRAW MARKER
					markerDrawer(g,pn,rect);
				}
			}
		}

		private void ChartCtrl_Resize(object sender, EventArgs e)
		{
			// The background bitmap is sized to the control, so it must be rebuilt after a resize.
			_bmpBackground = null;
			Invalidate();
		}

		/// <summary>
		/// Finds the minimum and maximum values in a given array of floats.
		/// </summary>
		/// <param name="vals">The array to be searched. May be null or 0 length, in which case outputs will be NaN.</param>
		/// <param name="rMin">The output for the minimum value of the array.</param>
		/// <param name="rMax">The output for the maximum value of the array.</param>
		private void Range(float[] vals, out double rMin, out double rMax)
		{
			// Null or empty input gives NaN for both limits.
			rMin = double.NaN;
			rMax = double.NaN;
			if(vals==null || vals.Length==0) return;
			rMin = rMax = vals[0];
			foreach(float val in vals)
			{
				rMin = Math.Min(rMin,val);
				rMax = Math.Max(rMax,val);
			}
		}

		private void ChartCtrl_EnabledChanged(object sender, EventArgs e)
		{
			// The cached title and tick labels use the enabled or disabled text colour, so the
			// background is rebuilt.
			_bmpBackground = null;
			Invalidate();
		}

		private delegate void DrawMarkerHandler(Graphics g, Pen pen, RectangleF location);
		private readonly DrawMarkerHandler[] _markerDrawers;
		private void DrawCircleMarker(Graphics g,Pen pen, RectangleF rect)
		{
			g.DrawEllipse(pen,rect);
		}
		private void DrawSquareMarker(Graphics g, Pen pen, RectangleF rect)
		{
			g.DrawRectangle(pen,rect.Left,rect.Top,rect.Width,rect.Height);
		}

		private void DrawXMarker(Graphics g, Pen pen, RectangleF rect)
		{
			g.DrawLine(pen,new PointF(rect.Left,rect.Top), new PointF(rect.Right,rect.Bottom));
			g.DrawLine(pen,new PointF(rect.Right,rect.Top),new PointF(rect.Left,rect.Bottom));
		}
		private void DrawPlusMarker(Graphics g, Pen pen, RectangleF rect)
		{
			PointF mid = new PointF((rect.Left+rect.Right)/2, (rect.Top+rect.Bottom)/2);
			g.DrawLine(pen, new PointF(mid.X,rect.Top), new PointF(mid.X,rect.Bottom));
			g.DrawLine(pen, new PointF(rect.Right,mid.Y), new PointF(rect.Left,mid.Y));
		}
		/// <summary>
		/// Creates a bitmap image containing a legend to use when describing the plots drawn on the graph.
		/// </summary>
		/// <param name="seriesNames">The series names to display in the legend.</param>
		/// <returns>Returns a bitmap usable as a picture.</returns>
		public Bitmap GenerateLegendBitmap(params string[] seriesNames)
		{
			//Based on number of series names, font, and length of longest series name, figure out how big to make the bitmap.
			Font ftLeg = Font;
			// Each row is a quarter taller than the font. The 25 px added to the width holds the
			// sample line (x 2..18) and the gap before the text at x 22.
			float legRowHeight = ftLeg.GetHeight()*5/4;
			int legHeight = (int) (seriesNames.Length*legRowHeight);
			Graphics tempGraphics = CreateGraphics();
			float legWidth = 0;
			for(int i=0;i<seriesNames.Length;i++)
			{
				SizeF size = tempGraphics.MeasureString(seriesNames[i],ftLeg);
				legWidth = Math.Max(size.Width,legWidth);
			}
			legWidth = (float) Math.Ceiling(legWidth);
			legWidth += 25;
			Bitmap bmpLegend = new Bitmap((int) legWidth,legHeight,CreateGraphics());
			Graphics gLegend = Graphics.FromImage(bmpLegend);
			gLegend.FillRectangle(new SolidBrush(SystemColors.Control),new RectangleF(0,0,legWidth,legHeight));

			float legY = 0;
			for(int i=0;i<seriesNames.Length;i++)
			{
				//draw symbols and such for each row
				Pen pnLeg = SeriesPen(i);
				DrawMarkerHandler markerLeg = SeriesMarker(i);
				// A 6x6 marker centred on the sample line at x 10.
				RectangleF markerRect = new RectangleF(7f,legY + legRowHeight/2 - 3f, 6f,6f);
				if(Markers && markerLeg!=null) markerLeg(gLegend, pnLeg,markerRect);
				gLegend.DrawLine(pnLeg,2,legY + legRowHeight/2,18,legY + legRowHeight/2);
				gLegend.DrawString(seriesNames[i],ftLeg,Brushes.Black,new PointF(22,legY));
				legY += legRowHeight;
			}

			return bmpLegend;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ChartCtrl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Control;
			this.DoubleBuffered = true;
			this.Name = "ChartCtrl";
			this.Resize += new EventHandler(this.ChartCtrl_Resize);
			this.Paint += new PaintEventHandler(this.ChartCtrl_Paint);
			this.EnabledChanged += new EventHandler(this.ChartCtrl_EnabledChanged);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
