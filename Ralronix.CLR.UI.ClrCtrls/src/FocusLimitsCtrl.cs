/*
 * A WinForms control that draws a horizontal scale from MinExtent to MaxExtent with tick marks and
 * one or two draggable markers at Limit1 and Limit2. Paint and MouseDown both map a limit value to
 * an x position with the same formula, so changes to that mapping must be made in both places.
 * MouseDown hit-tests the marker images and records the grabbed marker in _nLimSelected. MouseMove
 * converts the mouse x back to a value with ScreenToVal and assigns it to that limit. The limit's
 * setter then repaints and raises OnFocusLimitChanged, and MouseUp ends the drag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel.Design;
using System.CodeDom.Compiler;

using Ralronix.CLR.Core;

namespace Ralronix.CLR.UI.ClrCtrls
{
	/// <summary>
	/// Carries the limit range; the limit setters pass the smaller limit as Min and the larger as
	/// Max.
	/// </summary>
	internal class FocusLimitEventArgs : EventArgs
	{
		public FocusLimitEventArgs (double rMin, double rMax)
		{
			Min = rMin;
			Max = rMax;
		}
		public double Min;
		public double Max;
	}

	internal class FocusLimitsCtrl : UserControl
	{
		// Private vars
		private const int c_nMargin = 12;

		/// <summary>
		/// Four pens in stepped system shades draw the four one-pixel layers of the track groove in
		/// Paint.
		/// </summary>
		private Pen _pnDark;
		private Pen _pnLight;
		private Pen _pnRegular;
		private Pen _pnWhite;

		private Brush _brBlack;
		private Brush _brBlackDisabled;

		private StringFormat _sfTopCenter;
		private StringFormat _sfBottomCenter;

		private Image _imgTick;

		/// <summary>
		/// Paint and MouseDown divide by MaxExtent - MinExtent to place the markers.
		/// </summary>
		private double _rMinExtent;
		private double _rMaxExtent = 20;

		private int _nNumTicks = 10;
		private bool _bSingleLimit;

		/// <summary>
		/// ScreenToVal floors dragged values to multiples of this step.
		/// </summary>
		private double _rResolution = 0.01;
		private double _rLimit1 = 5.0;
		private double _rLimit2 = 15.0;

		/// <summary>
		/// Holds 0 when no marker is grabbed, or 1 or 2 for the marker being dragged. MouseDown
		/// sets it, MouseMove reads it and MouseUp clears it.
		/// </summary>
		private int _nLimSelected;
		public event EventHandler<FocusLimitEventArgs> OnFocusLimitChanged;

		private System.ComponentModel.IContainer components;

		public FocusLimitsCtrl()
		{
			InitializeComponent();

			_pnDark = new Pen(new SolidBrush(SystemColors.ControlDark));
			_pnLight = new Pen(new SolidBrush(SystemColors.ControlLight));
			_pnRegular = new Pen(new SolidBrush(SystemColors.Control));
			_pnWhite = new Pen(new SolidBrush(SystemColors.ControlLightLight));

			_brBlack = new SolidBrush(SystemColors.ControlText);
			_brBlackDisabled = new SolidBrush(SystemColors.GrayText);

			_sfTopCenter = new StringFormat();
			_sfTopCenter.Alignment = StringAlignment.Center;
			_sfTopCenter.LineAlignment = StringAlignment.Near;

			_sfBottomCenter = new StringFormat();
			_sfBottomCenter.Alignment = StringAlignment.Center;
			_sfBottomCenter.LineAlignment = StringAlignment.Far;

			// The image is assigned to the field directly, so the TickImage setter's
			// MakeTransparent step does not run for it.
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FocusLimitsForm));
			_imgTick = ((Image)(resources.GetObject("focusLimitsCtrl.TickImage")));
		}

		private Brush BlackBrush
		{
			get
			{
				// Text is drawn in the system grey text colour while the control is disabled.
				if (Enabled)
					return _brBlack;
				else
					return _brBlackDisabled;
			}
		}

		#region Properties

		public double MinExtent
		{
			get
			{
				return _rMinExtent;
			}
			set
			{
				// The equality guard skips the repaint when the value is unchanged.
				if (_rMinExtent != value)
				{
					_rMinExtent = value;
					Invalidate();
				}
			}
		}
		public double MaxExtent
		{
			get
			{
				return _rMaxExtent;
			}
			set
			{
				if (_rMaxExtent != value)
				{
					_rMaxExtent = value;
					Invalidate();
				}
			}
		}
		public int NumTicks
		{
			get
			{
				return _nNumTicks;
			}
			set
			{
				if (_nNumTicks != value)
				{
					_nNumTicks = value;
					Invalidate();
				}
			}
		}
		public double Limit1
		{
			get
			{
				return _rLimit1;
			}
			set
			{
				if (_rLimit1 != value)
				{
					_rLimit1 = value;
					Invalidate();
					// The event reports the ordered range, so listeners get Min <= Max even after
					// Limit1 is dragged past Limit2. The equality guard above keeps the event from
					// repeating while a drag yields the same floored value.
					if (OnFocusLimitChanged != null)
						OnFocusLimitChanged(this, new FocusLimitEventArgs(Math.Min(Limit1,Limit2),Math.Max(Limit1,Limit2)));
				}
			}
		}
		public double Limit2
		{
			get
			{
				return _rLimit2;
			}
			set
			{
				if (_rLimit2 != value)
				{
					_rLimit2 = value;
					Invalidate();
					if (OnFocusLimitChanged != null)
						OnFocusLimitChanged(this, new FocusLimitEventArgs(Math.Min(Limit1,Limit2),Math.Max(Limit1,Limit2)));
				}
			}
		}
		public bool SingleLimit
		{
			get
			{
				return _bSingleLimit;
			}
			set
			{
				// This setter does not call Invalidate, so the change shows on the next repaint.
				_bSingleLimit = value;
			}
		}
		public Image TickImage
		{
			get
			{
				return _imgTick;
			}
			set
			{
				_imgTick = value;
				// Only Bitmap images are made transparent; other Image types are drawn as they
				// are.
				if (_imgTick is Bitmap)
					((Bitmap)_imgTick).MakeTransparent();
				Invalidate();
			}
		}

		#endregion

		#region Event Handlers

		private void FocusLimitsCtrl_Paint(object sender, PaintEventArgs e)
		{
			Graphics gfx = e.Graphics;

			// Sets the track's y position. At the designer height of 166 this is 83 - 12 = 71, and
			// the groove fills rows 71 to 74.
			int nHalfWay = Height/2 - c_nMargin;
			gfx.DrawLine(_pnDark, new Point(c_nMargin, nHalfWay), new Point(Width - c_nMargin, nHalfWay));
			gfx.DrawLine(_pnLight, new Point(c_nMargin, nHalfWay + 1), new Point(Width - c_nMargin, nHalfWay + 1));
			gfx.DrawLine(_pnRegular, new Point(c_nMargin, nHalfWay + 2), new Point(Width - c_nMargin, nHalfWay + 2));
			gfx.DrawLine(_pnWhite, new Point(c_nMargin, nHalfWay + 3), new Point(Width - c_nMargin, nHalfWay + 3));

			// Width - 24 is the track length between the two 12-pixel margins. At width 384 with
			// 10 ticks, the spacing is 360 / 9 = 40 pixels.
			float rTickSpacing = ((Width - 24) / (float)(NumTicks - 1));

			// draw tick marks
			for(int nTick = 0; nTick < NumTicks; nTick++)
			{
				float x = (c_nMargin - 2) + (nTick * rTickSpacing);
				gfx.DrawLine(_pnDark, x, nHalfWay + 15, x, nHalfWay + 18);
			}

			gfx.DrawString(string.Format("{0:F1}", MinExtent), Font, BlackBrush, (float)c_nMargin, (float)nHalfWay + 20, _sfTopCenter);
			gfx.DrawString(string.Format("{0:F1}", MaxExtent), Font, BlackBrush, (float)Width - c_nMargin, (float)nHalfWay + 20, _sfTopCenter);

			// Maps a value linearly onto the track. With extents 0..20 and width 384, Limit1 = 5
			// gives 5/20 * 360 + 10 = 100, and Limit2 = 15 gives 280.
			float rLimit1Loc = (float) ((Limit1 - MinExtent) / (MaxExtent - MinExtent) * (Width - 24)) + (c_nMargin - 2);
			float rLimit2Loc = (float) ((Limit2 - MinExtent) / (MaxExtent - MinExtent) * (Width - 24)) + (c_nMargin - 2);

			int nHalfnTickW = 0;
			int nHalfnTickH = 0; 
			if(_imgTick != null)
			{
				nHalfnTickW = _imgTick.Width / 2;
				nHalfnTickH = _imgTick.Height / 2;
				// The marker image is centred horizontally on the limit's x position.
				gfx.DrawImage(_imgTick, new PointF(rLimit1Loc - nHalfnTickW, nHalfWay - nHalfnTickH + 2));
				if (!_bSingleLimit)
					gfx.DrawImage(_imgTick, new PointF(rLimit2Loc - nHalfnTickW, nHalfWay - nHalfnTickH + 2));
			}

			string strLimit1 = string.Format("{0:F2}", Limit1);
			string strLimit2 = string.Format("{0:F2}", Limit2);

			Size sz1 = TextRenderer.MeasureText(gfx, strLimit1, Font);
			Size sz2 = TextRenderer.MeasureText(gfx, strLimit2, Font);

			// Both labels are centred on their markers, so they overlap when the markers are
			// closer than half the sum of the label widths.
			int nTxtSpacing = (sz1.Width + sz2.Width) / 2 + 1;

			gfx.DrawString(strLimit1, Font, BlackBrush, rLimit1Loc, (float)nHalfWay - nHalfnTickH + 1, _sfBottomCenter);
			
			if(!_bSingleLimit)
			{
				// When the labels would overlap, the second label goes below the marker instead of
				// above it.
				if(Math.Abs(rLimit1Loc - rLimit2Loc) > nTxtSpacing)
					gfx.DrawString(strLimit2, Font, BlackBrush, rLimit2Loc, (float)nHalfWay - nHalfnTickH + 1, _sfBottomCenter);
				else
					gfx.DrawString(strLimit2, Font, BlackBrush, rLimit2Loc, (float)nHalfWay + nHalfnTickH + 8, _sfTopCenter);
			}
		}

		private void FocusLimitsCtrl_MouseDown(object sender, MouseEventArgs e)
		{
			if (_imgTick == null)
				return;

			int nHalfWay = Height/2 - c_nMargin;

			int nHalfnTickW = _imgTick.Width /2;
			int nHalfnTickH = _imgTick.Height /2;

			// These positions must match those computed in Paint, or clicks will miss the drawn
			// markers.
			float rLimit1Loc = (float) ((Limit1 - MinExtent) / (MaxExtent - MinExtent) * (Width - 24)) + (c_nMargin - 2);
			float rLimit2Loc = (float) ((Limit2 - MinExtent) / (MaxExtent - MinExtent) * (Width - 24)) + (c_nMargin - 2);

			Region Limit1Rgn = new Region(new RectangleF(rLimit1Loc - nHalfnTickW, nHalfWay - nHalfnTickH + 2, _imgTick.Width, _imgTick.Height));
			Region Limit2Rgn = new Region(new RectangleF(rLimit2Loc - nHalfnTickW, nHalfWay - nHalfnTickH + 2, _imgTick.Width, _imgTick.Height));

			// Limit2 is tested first, so the second marker wins when the two overlap. In
			// single-limit mode only Limit1 can be grabbed.
			if(!_bSingleLimit && Limit2Rgn.IsVisible(e.X, e.Y))
			{
				_nLimSelected = 2;
			}
			else if (Limit1Rgn.IsVisible(e.X, e.Y))
			{
				_nLimSelected = 1;
			}
			else
				_nLimSelected = 0; 
		}

		private void FocusLimitsCtrl_MouseMove(object sender, MouseEventArgs e)
		{
			switch(_nLimSelected)
			{
				case 0:
					break;
				case 1:
					// The setter repaints and raises OnFocusLimitChanged on each change.
					Limit1 = ScreenToVal(e.X);
					break;
				case 2:
					Limit2 = ScreenToVal(e.X);
					break;
			}
		}

		private void FocusLimitsCtrl_MouseUp(object sender, MouseEventArgs e)
		{
			// Clearing the selection stops later mouse moves from changing a limit.
			_nLimSelected = 0;
		}

		#endregion

		// Converts screen position to value, chopping off extra values
		// needed for the shape markers
		private double ScreenToVal(int x)
		{
			// Positions beyond either end of the track clamp to the extents.
			if (x <=(c_nMargin - 2))
				return MinExtent;
			else if (x >= Width - c_nMargin)
				return MaxExtent;

			// At width 384 with extents 0..20, x = 192 gives 180 / 360 = 0.5, which scales to
			// 10.0.
			double rXScaled = (double) (x - c_nMargin) / (Width-24);
			double rRetVal = (MaxExtent-MinExtent)*rXScaled + MinExtent;
			rRetVal /= _rResolution;
			// Floor rounds toward negative infinity, so a value of 4.888 becomes 4.88 rather than
			// 4.89.
			rRetVal = Math.Floor(rRetVal);
			rRetVal *= _rResolution;
			return rRetVal;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FocusLimitsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "FocusLimitsCtrl";
			this.Size = new System.Drawing.Size(384, 166);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FocusLimitsCtrl_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FocusLimitsCtrl_MouseMove);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FocusLimitsCtrl_Paint);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FocusLimitsCtrl_MouseUp);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
