using System;
using System.Drawing;
using System.Windows.Forms;
using Obratec.Core;
using Obratec.Core.Collections;
using Obratec.Core.Drawing;
using Obratec.Core.Tools;
using Obratec.DataBinding.Attributes;
using Obratec.DataBinding;
using Obratec.DataBinding.Generic;

namespace MiraTro
{
	/// <summary>
	/// Guided four-point calibration dialog.
	/// </summary>
	public class GuideUserManualCal : Form
	{
		#region private variables

		private ProjectorSet pSet;
		private Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem laser;
		private string laserSerial;

		#endregion

		#region protected variables

		protected readonly double[] array_x = {2.0, 0.0, 1.0, 1.0};
		protected readonly double[] array_y = {0.0, 0.0, 0.5, 0.0};

		protected Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D testCursor;
		protected Obratec.CoreLaser.Targets.ILaserTarget testTarget;
		protected int currentTargetIndex;
		protected bool mouseCaptured;
		protected System.Drawing.Point mousePosition;

		//  for tracking mode
		protected Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D tkCursor;
		protected Obratec.CoreLaser.Targets.ILaserTarget tkTarget;

		protected LocatorCursorType cursorType;
		/// <summary>
		/// Scale from the unit-coordinate icon shapes to galvo units; an icon spanning 0 to 1 spans
		/// 0 to 700.
		/// </summary>
		protected static readonly double trackSize = 700.0;

		/// <summary>
		/// Icon outlines in unit coordinates, scaled by trackSize in GetPolygon2D. yes and no go
		/// out and back along their own strokes, so closing the path adds no new line.
		/// </summary>
		protected static readonly double[] yes_x = {0.0, 0.25, 0.50, 0.75, 1.0, 0.75, 0.50, 0.25};
		protected static readonly double[] yes_y = {0.66, 1.0, 0.66, 0.33, 0.0, 0.33, 0.66, 1.0};
		protected static readonly double[] again_x = {0.0, 0.15, 0.5, 0.85, 1.0, 0.85, 0.5, 0.15};
		protected static readonly double[] again_y = {0.5, 0.85, 1.0, 0.85, 0.5, 0.15, 0.0, 0.15};
		protected static readonly double[] no_x = {0.5, 0.0, 0.5, 0.0, 0.5, 1.0, 0.5, 1.0};
		protected static readonly double[] no_y = {0.5, 1.0, 0.5, 0.0, 0.5, 1.0, 0.5, 0.0};
		protected static readonly double[] box_x = {-0.5, 0.5, 0.5, 0.0, 0.5, -0.5};
		protected static readonly double[] box_y = {-0.5, -0.5, 0.5, 0.0, 0.5, 0.5};

		#endregion // protected variables

		#region public variables

		public Label laserName;
		public string errStatus;
		public bool saveiLScalPts;

		#endregion // public variables

		#region Windows Designer variables

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label currentPtID;
		private System.Windows.Forms.Button buttonAdvanced;
		private System.Windows.Forms.RadioButton trackingRadio;
		private System.Windows.Forms.RadioButton cursorRadio;
		private System.Windows.Forms.Label labelCursorSpeed;
		private System.Windows.Forms.TrackBar trackBarCursorSpeed;
		private System.Windows.Forms.PictureBox targetImage;
		private System.Windows.Forms.Label targetImageLabel;
		private System.Windows.Forms.Label ptIdSmallLabel;

		#endregion // Windows Designer variables

		#region GuideUserManualCal constructor

		public GuideUserManualCal(Obratec.CoreLaser.Projection.Projection3D.ITargetsBasedSystem _laser
									, ProjectorSet _pSet
									, string _laserSerial
								)
		{
			pSet = _pSet;
			laser = _laser;
			laserSerial = _laserSerial;
			errStatus = "";
			saveiLScalPts = false;
			mousePosition = new Point();

			InitializeComponent();

			// Starting multiplier applied to mouse offsets in GuideUserManualCal_MouseMove.
			trackBarCursorSpeed.Value = 4;

			//  initialize targetImage and targetImageLabel
			targetImage.SizeMode = PictureBoxSizeMode.StretchImage;
			targetImageLabel.Text = "";

			// With fewer than four targets the form still opens, but the target labels keep their
			// designer text.
			if (laser.Targets.Count < 4)
			{
				DisplayMessage("Fewer than 4 targets defined.\nCannot run guided calibration.", 
								"Not Enough Targets");
				return;
			}

			UpdateTargetIndex();
		}

		#endregion //GuideUserManualCal constructor

		#region DisplayMessage

		protected void DisplayMessage(string msg, string title)
		{
			MessageBox.Show(this, msg, title,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion // DisplayMessage

		#region GuideNextTarget

		/// <summary>
		/// Starts locating the current target with the selected cursor type. Returns false when
		/// there are no targets, the slot is null or the cursor type is neither mouse nor tracking.
		/// </summary>
		bool GuideNextTarget()
		{

			if (laser.Targets.Count <= 0)
			{
				return false;
			}

			Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[this.currentTargetIndex];
			if (target != null)
			{
				//  initialize galvoLocation to center if uninitialized
				if (target.GalvoLocation.Magnitude < 100.0)
					target.GalvoLocation = target.GalvoLocation = new Obratec.Coordinates.Coord2D(16384.0, 16384.0);

				statusLabel.Text = "Locating Target...";
				statusLabel.Update();

				if (( cursorType == LocatorCursorType.MouseDisplay)
					|| ( cursorType == LocatorCursorType.MouseDirect))
				{
					//  there should be a valid target so locate using mouse
					return(this.UseMouseToLocate());
				}
				else if (cursorType == LocatorCursorType.Tracking)
				{
					//  we are in Tracking mode, start tracking on this target
					return (this.UseCursorToLocate());
				}
			}
			
			//  return false for error
			return(false);
		}

		#endregion // GuideNextTarget

		#region LocateTarget

		/// <summary>
		/// Any exception from Locate counts as failure; the image and name are refreshed only on
		/// success.
		/// </summary>
		protected virtual bool LocateTarget()
		{
			Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[currentTargetIndex];

			try
			{
				target.Locate();

				targetImage.Image = target.Image.GetImage();
				targetImageLabel.Text = target.Name;
				targetImage.Update();
				targetImageLabel.Update();
			}
			catch (Exception e)
			{
				return(false);
			}

			return(true);
		}

		/// <summary>
		/// LocateTarget - this is a generic version of locate target, taking the target on which to
		/// run locate as a parameter, instead of using CurrentTarget
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		protected virtual bool LocateTarget(Obratec.CoreLaser.Targets.ILaserTarget target)
		{
			bool retVal = true;

			try
			{
				target.Locate();
			}
			catch (Exception e)
			{
				retVal = false;
			}

			if (retVal)
			{
				targetImage.Image = target.Image.GetImage();
				targetImageLabel.Text = target.Name;
				targetImage.Update();
				targetImageLabel.Update();
			}

			return (retVal);
		}

		#endregion // LocateTarget

		#region UseMouseToLocate

		/// <summary>
		/// Returns false without change if a mouse locate is already running. Otherwise returns
		/// true once CreateCursor has run; the location itself is taken on the next click in
		/// GuideUserManualCal_MouseDown.
		/// </summary>
		protected bool UseMouseToLocate()
		{
			if ( !mouseCaptured )
			{
				try
				{
					//  test cursor and test target start off as mouse pointer
					//  will be adjusted below to be located at tip of tool
					//  so that final target will be at tool target
					mousePosition = this.PointToClient(Control.MousePosition);
					testTarget = laser.Laser2D.CreateLaserTarget(new ToolTarget("test", new Obratec.Coordinates.Coord3D()));

					Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[this.currentTargetIndex];

					//  initialize test target at tool location, as this is where the
					//  CreateCursor createds the direct mouse cursor, centered
					//  after the move, the final tool target will be at mouse click location
					testTarget = laser.Laser2D.CreateLaserTarget
									(new ToolTarget("test", new Obratec.Coordinates.Coord3D(target.ToolLocation)));

					//  set the test target at the same galvo location as regular target, then create mouse direct cursor
					//  at the location of the testTarget
					testTarget.GalvoLocation = target.GalvoLocation;
					// Same rule as in GuideNextTarget: within 100 units of the origin counts as
					// unset.
					if (testTarget.GalvoLocation.Magnitude < 100.0)
						testTarget.GalvoLocation = new Obratec.Coordinates.Coord2D(16384.0, 16384.0);

					CreateCursor();
				}
				catch (Exception e)
				{
					DisplayMessage(e.Message, "Error");
					return (false);
				}
				return (true);
			}
			else
				return (false);						//  we are already in mouse display mode

		}

		#endregion //UseMouseToLocate

		#region UseCursorToLocate

		protected bool UseCursorToLocate()
		{
			try
			{
				//  set up tracking target at current target
				//  try locating target using tracking cursor, popping up menu
				//  Yes, No, Retry on successfully locate

				Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[this.currentTargetIndex];

				tkTarget = laser.Laser2D.CreateLaserTarget(new ToolTarget(target.Name
										, new Obratec.Coordinates.Coord3D(target.ToolLocation)));

				tkTarget.GalvoLocation = target.GalvoLocation;

				//  need to check against geometry, since calibrated fiducial moved out of range

				//  limiter //
				if (	(this.tkTarget.GalvoLocation.X < tkTarget.Laser.GalvoX.MinimumPosition)
						|| (this.tkTarget.GalvoLocation.X > tkTarget.Laser.GalvoX.MaximumPosition)
						|| (this.tkTarget.GalvoLocation.Y < tkTarget.Laser.GalvoY.MinimumPosition)
						|| (this.tkTarget.GalvoLocation.Y > tkTarget.Laser.GalvoY.MaximumPosition)
					)
				{
					//  start off at a value that is closer to center
					//  without being out of range of any lens that
					//  could be mounted in the laser
					this.tkTarget.GalvoLocation = new Obratec.Coordinates.Coord2D(20000.0, 15000.0);	//  if undefined, start in middle
				}

				if (tkTarget != null)
				{
					this.TrackingToLocate(true);
					return (true);
				}				
			}
			catch (Exception e)
			{
				DisplayMessage(e.Message, "Error");
			}
			return (false);
		}
	
		#endregion UseCursorToLocate

		#region TrackingToLocate

		protected bool TrackingToLocate(bool firstRun)
		{
			//  returns true if the target was accepted, false if the tracking cursor was set up,
			//  the locate failed, or the user rejected the located target

			if (tkTarget == null)
				return (false);

			// With firstRun true the locate step is skipped and only the tracking cursor is set
			// up. A later drop calls back with firstRun false, which locates and asks the user.
			// Inside the do loop, continue jumps to the while test: with retryFlag set it leaves
			// the loop to re-arm the cursor, otherwise it locates again.
			bool retryFlag = false;
			if (!firstRun)
			{
				do 
				{

					//  try to locate current target, then if succesful, ask user if done with this target.
					if (this.LocateTarget(tkTarget))
					{
						//  successful locate, ask user if un-done or done with this target
						//  Yes - add to list, No - mark as unlocated, Retry - below
						switch (ShowYesNoRetryMenu(tkTarget))
						{
							case "Yes":
								//  mark the tracking target valid and copy its galvo location to the current target
								tkTarget.State = Obratec.CoreLaser.Targets.TargetState.Valid;
								// Only an accepted target copies its galvo location back to the
								// list; No and Retry leave the listed target unchanged.
								laser.Targets[currentTargetIndex].GalvoLocation = tkTarget.GalvoLocation;

								currentTargetIndex++;
								// After the fourth accepted target the index wraps to 0 before
								// calibration, so a later run starts at the first target.
								if (currentTargetIndex >= 4)
								{
									this.currentTargetIndex = 0;
									statusLabel.Text = "Calibrating...";
									statusLabel.Update();
									UpdateModelAndRunFullCal();
								}
								else
								{
									statusLabel.Text = 
										string.Format("{0} of 4 done", this.currentTargetIndex);
									statusLabel.Update();
									UpdateTargetIndex();
								}

								return (true);

							case "No":
								//  Mark Unlocked so that the successful locate can be treated as not attempted
								tkTarget.State = Obratec.CoreLaser.Targets.TargetState.Unlocated;
								return (false);

							case "Retry Tracking":
								retryFlag = true;
								continue;			//  leave the do loop and restart tracking

							case "":
								MessageBox.Show(this, "No response from Yes/No/Retry menu, canceling.");
								return (false);

							default:
								continue;			//  unrecognized response, repeat do loop
						}
					}
					else
					{
						//  unsuccessful locate, ask user if wants to re-try locating target, or mark it bad
						switch (ShowNoRetryMenu(tkTarget))
						{
							case "No":
								//  Mark Unlocated so that the regular guided cal UI is not left in a confused state
								tkTarget.State = Obratec.CoreLaser.Targets.TargetState.Unlocated;
								return (false);

							// break only leaves the switch; the while test then ends the loop
							// because retryFlag is set. A choice not listed here repeats the
							// locate.
							case "Retry Tracking":
								retryFlag = true;
								break;

							case "":
								MessageBox.Show(this, "No response from No/Retry menu, canceling.");
								return (false);
						}
					}

				} while (!retryFlag);
			}

			//  must be firstRun or retryFlag set to true
			//  tkTarget Galvo location is current value.  Start tracking cursor from there
			//  create direct cursor at tkTarget location

			//  dispose of old tkCursor and recreate, old one seems to lose its mind after 1 successful drop
			if (tkCursor != null) 
			{
				try
				{
					// The handler is detached so the old cursor no longer calls
					// OnTrackingCursorDropped once a new one is armed.
					tkCursor.Displaying = false;
					((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)tkCursor).Dropped -= EventHandlerShim.Create(new EventHandler(OnTrackingCursorDropped));

					if (tkCursor is IDisposable)
						((IDisposable)tkCursor).Dispose();
    
					tkCursor = null;
				}
				catch (Exception e)
				{
				}
			}

			try
			{
				//  unknown reason for getting exception (Cannot transform coordinates...) error the problem lies within DI parallel
				//  projectors or Core
				tkCursor = ((Obratec.CoreLaser.Lasers.ParallelProjectors.ParallelProjector)tkTarget.Laser).GetDirectCursor();

				((Obratec.CoreLaser.Projection.Projection2D.Controls.ParallelProjectorCursor2D)tkCursor).PulseDelay = 50;
				//  keep larger value for reliable responsiveness to mouse during demos
				((Obratec.CoreLaser.Projection.Projection2D.Controls.ParallelProjectorCursor2D)tkCursor).CursorSize = 0.17;
				((Obratec.CoreLaser.Projection.Projection2D.Controls.ParallelProjectorCursor2D)tkCursor).ProjectingDistance = 10;
			}
			catch (Exception e)
			{
				//  must have been the wrong projector, ignore the change
			}

			try
			{
				((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)tkCursor).Name = tkTarget.Name;
				tkCursor.Location = new Obratec.Coordinates.Coord2D(tkTarget.GalvoLocation);
				tkCursor.Displaying = true;
				((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)tkCursor).Dropped += EventHandlerShim.Create(new EventHandler(OnTrackingCursorDropped));
			}
			catch (Exception e)
			{
			}

			// This path only arms the cursor, so it always returns false; acceptance is reported
			// only from the Yes case above.
			return (false);
		}

		/// <summary>
		/// Runs when the tracking cursor is dropped. sender must be an ICursor2D; its location
		/// becomes the tracking target's galvo location before the locate-and-confirm pass.
		/// </summary>
		protected void OnTrackingCursorDropped(object sender, EventArgs e)
		{
			//  cursor has just been dropped, localize in a second

			Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D c = sender as Obratec.CoreLaser.Projection.Projection2D.Controls.ICursor2D;

			//  save new tracking cursor location to tracking target
			tkTarget.GalvoLocation = c.Location;

			TrackingToLocate(false);
		}

		#endregion // TrackingToLocate

		#region GetPolygon2D

		/// <summary>
		/// Builds one closed polygon from parallel coordinate arrays multiplied by scale. Both
		/// arrays must have the same length; an empty xValues throws on the index Length-1.
		/// </summary>
		protected static Obratec.CoreLaser.Projection.Projection2D.Polygon2D[] 
								GetPolygon2D(double[] xValues, double[] yValues, double scale)
		{
			Obratec.CoreLaser.Projection.Projection2D.Point2D[]
				points = new Obratec.CoreLaser.Projection.Projection2D.Point2D[xValues.Length+1];
			
			for (int i = 0; i < xValues.Length; ++i)
			{
				//  point(0) must be last element for ticket 1648
				points[i+1] = new Obratec.CoreLaser.Projection.Projection2D.Point2D(
					new Obratec.Coordinates.Coord2D(xValues[i], yValues[i]) * scale);
			}

			// Slot 0 repeats the last vertex, so the path starts where it ends and the outline is
			// closed. Example: yes_x/yes_y has 8 vertices, giving 9 points; with scale 700,
			// points[0] and points[8] are both (175, 700).
			points[0] = new Obratec.CoreLaser.Projection.Projection2D.Point2D(
				new Obratec.Coordinates.Coord2D(xValues[xValues.Length-1], yValues[xValues.Length-1]) * scale);

			Obratec.CoreLaser.Projection.Projection2D.Polygon2D[]
						polygons = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D[1];
			polygons[0] = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(points);
			return polygons;
		}

		#endregion // GetPolygon2D

		#region ShowYesNoRetryMenu

		protected string ShowYesNoRetryMenu(Obratec.CoreLaser.Targets.ILaserTarget target)
		{
			//  pop up confirmation w/string to accept
			//  User should be looking at a nice cross-hair
			Obratec.CoreLaser.Projection.Projection2D.Controls.Menu2D cursorMenu = 
							 target.Laser.GetProjectedMenu() as Obratec.CoreLaser.Projection.Projection2D.Controls.Menu2D;
			cursorMenu.Origin = new Obratec.Coordinates.Coord2D(100.0, 100.0) + target.GalvoLocation;

			Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D o = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D(
						"Yes",
						GetPolygon2D(yes_x, yes_y, trackSize)
						);

			Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D c = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D(
						"No",
						GetPolygon2D(no_x, no_y, trackSize)
						);

			Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D again = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D(
						"Retry Tracking",
						GetPolygon2D(again_x, again_y, trackSize)
						);

			cursorMenu.AddRange(new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D[] { o, c, again } );
			
			string res = "";
			// res comes back as the name of the chosen icon, or empty when nothing was chosen. The
			// cases in TrackingToLocate match these names exactly, so renaming an icon needs the
			// matching case renamed.
			pSet.Project2DMenu(cursorMenu, this.laserSerial + "  " + target.Name + " Found", ref res);
			this.Focus();
			// A new menu is built and disposed on every call.
			cursorMenu.Dispose();
			return (res);
		}

		#endregion // ShowYesNoRetryMenu

		#region ShowNoRetryMenu

		protected string ShowNoRetryMenu(Obratec.CoreLaser.Targets.ILaserTarget target)
		{
			//  pop up confirmation w/string to accept
			//  User should be looking at a nice cross-hair

			Obratec.CoreLaser.Projection.Projection2D.Controls.Menu2D cursorMenu = 
				target.Laser.GetProjectedMenu() as Obratec.CoreLaser.Projection.Projection2D.Controls.Menu2D;
			cursorMenu.Origin = new Obratec.Coordinates.Coord2D(100.0, 100.0) + target.GalvoLocation;

			Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D c = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D(
				"No",
				GetPolygon2D(no_x, no_y, trackSize)
				);

			Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D again = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D(
				"Retry Tracking",
				GetPolygon2D(again_x, again_y, trackSize)
				);

			cursorMenu.AddRange(new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D[] { c, again } );
			
			string res = "";
			pSet.Project2DMenu(cursorMenu, this.laserSerial + "  " + target.Name + " Failed", ref res);
			this.Focus();
			cursorMenu.Dispose();
			return (res);
		}
		#endregion // ShowNoRetryMenu

		#region CreateCursor

		protected virtual void CreateCursor()
		{
			try
			{
				if (cursorType == LocatorCursorType.MouseDisplay)
				{
					this.testCursor = this.testTarget.Laser.GetCursor();
					testCursor.Location = new Obratec.Coordinates.Coord2D(testTarget.GalvoLocation);

					Obratec.Coordinates.IPolygon2D _poly = new Obratec.CoreLaser.Projection.Projection2D.Polygon2D(new Obratec.Coordinates.ICoord2D[] {
																													   new Obratec.Coordinates.Coord2D(0, 0),
																													   new Obratec.Coordinates.Coord2D(-100, 0),
																													   new Obratec.Coordinates.Coord2D(100, 0),
																													   new Obratec.Coordinates.Coord2D(0, 0),
																													   new Obratec.Coordinates.Coord2D(0, -100),
																													   new Obratec.Coordinates.Coord2D(0, 100)
																												   } );

					Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D _crossIcon = new Obratec.CoreLaser.Projection.Projection2D.Controls.Icon2D("Cross Icon", new Obratec.Coordinates.IPolygon2D [] { _poly } );
					_crossIcon.MonitorFocus = false;
					((Obratec.CoreLaser.Projection.Projection2D.Controls.Cursor2D)this.testCursor).Add(_crossIcon);
				}
				else if (cursorType == LocatorCursorType.MouseDirect)
				{
					this.testCursor = ((Obratec.CoreLaser.Lasers.ParallelProjectors.ParallelProjector)this.testTarget.Laser).GetDirectMouseCursor();
					testCursor.Location = new Obratec.Coordinates.Coord2D(testTarget.GalvoLocation);
				}

				((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)this.testCursor).TimeOut = 60000;

				// Capture keeps MouseMove and MouseDown arriving at this form while the pointer is
				// hidden. Every path that ends capture also shows the pointer again and clears
				// mouseCaptured.
				this.Capture = true;
				Cursor.Hide();
				mouseCaptured = true;
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

				// put cursor back if something went wrong
				this.mouseCaptured = false;
				Cursor.Show();
				this.Capture = false;
			}
		}

		#endregion //CreateCursor

		#region Escape Key or Mouse Event handlers

		private void GuideUserManualCal_KeyDown(object sender, KeyEventArgs e)
		{

			// KeyPreview is set in InitializeComponent, so Escape reaches this handler even when a
			// child control has focus. Escape drops the test cursor without changing the target
			// index.
			if (e.KeyCode.ToString() == "Escape" && mouseCaptured)
			{
				// put cursor back if it was captured
				try
				{
					//  Cover both mouse and tracking techniques
					if (mouseCaptured)
					{
						this.mouseCaptured = false;
						Cursor.Show();
						this.Capture = false;
						testCursor.Displaying = false;
						testTarget = null;

						if (testCursor is IDisposable)
							((IDisposable)testCursor).Dispose();

						testCursor = null;

						statusLabel.Text = 
							string.Format("{0} of 4 done", this.currentTargetIndex);
						statusLabel.Update();
					}

					if (this.tkCursor != null)
					{
						this.tkCursor.Displaying = false;
						((Obratec.CoreLaser.Projection.Controls.IProjectedCursor)this.tkCursor).Dropped -= EventHandlerShim.Create(new EventHandler(OnTrackingCursorDropped));
						if (tkCursor is IDisposable)
							((IDisposable)tkCursor).Dispose();

						tkCursor = null;

						statusLabel.Text = 
							string.Format("{0} of 4 done", this.currentTargetIndex);
						statusLabel.Update();
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		private void GuideUserManualCal_MouseMove(object sender, MouseEventArgs e)
		{
			if (mouseCaptured)
			{
				try
				{
					// The pointer is warped back to the anchor on every move, so the mouse acts as
					// a relative joystick that never reaches the screen edge. The offset from the
					// anchor, times the speed slider, moves the projected cursor: 3 px right and 2
					// px up at speed 4 adds (12, -8).
					Cursor.Position = this.PointToScreen(mousePosition);
					Obratec.Coordinates.Coord2D orient = new Obratec.Coordinates.Coord2D(e.X - mousePosition.X, e.Y - mousePosition.Y);
					// Warping the pointer can itself raise a MouseMove with zero offset; this
					// check keeps that from counting as motion.
					if(orient.Magnitude > 0) {
						testCursor.IncrementLocation(orient * this.trackBarCursorSpeed.Value);
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// A click while captured ends capture, stores the cursor position on the current target
		/// and locates it. The index advances only if the locate succeeds, so a failed locate
		/// leaves the same target current for another try; the stored galvo location is kept either
		/// way.
		/// </summary>
		private void GuideUserManualCal_MouseDown(object sender, MouseEventArgs e)
		{
			if (mouseCaptured)
			{
				mouseCaptured = false;
				Cursor.Show();
				this.Capture = false;
				Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[this.currentTargetIndex];
				//  use the 2D point measured by the test cursor as the target's galvo location
				target.GalvoLocation = testCursor.Location;
				testCursor.Displaying = false;
				if (LocateTarget(target))
				{
					currentTargetIndex++;
				}
				testTarget = null;
				if (testCursor is IDisposable)
					((IDisposable)testCursor).Dispose();

				testCursor = null;

			}

			//  if we have done 4, run cal now, otherwise go back to starting point for next target
			if (this.currentTargetIndex >= 4)
			{
				// Wrap to 0 so a later run starts at the first target.
				this.currentTargetIndex = 0;
				statusLabel.Text = "Calibrating...";
				statusLabel.Update();
				UpdateModelAndRunFullCal();
			}
			else
			{
				statusLabel.Text = 
					string.Format("{0} of 4 done", this.currentTargetIndex);
				statusLabel.Update();

				UpdateTargetIndex();
			}
		}

		private void GuideUserManualCal_Validated(object sender, System.EventArgs e)
		{

		}

		private void buttonNext_MouseHover(object sender, System.EventArgs e)
		{

		}

		private void buttonNext_MouseLeave(object sender, System.EventArgs e)
		{

		}

		#endregion
	
		#region buttonNext_Click

		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			GuideNextTarget();
		}

		#endregion // buttonNext_Click

		#region UpdateTargetIndex

		/// <summary>
		/// Shows the current target's tool-target name in both labels; currentTargetIndex must be a
		/// valid index into laser.Targets.
		/// </summary>
		private void UpdateTargetIndex()
		{
			if (laser.Targets.Count <= 0)
			{
				return;
			}

			else
			{
				Obratec.CoreLaser.Targets.ILaserTarget target = laser.Targets[this.currentTargetIndex];

				currentPtID.Text = target.ToolTarget.Name;
				ptIdSmallLabel.Text = target.ToolTarget.Name;
				return;
			}
		}

		#endregion // UpdateTargetIndex

		#region UpdateModelAndRunFullCal

		/// <summary>
		/// Requires at least four targets; the first four in laser.Targets are the ones the user
		/// located. Runs a four-point partial calibration on those alone, then restores the full
		/// list with those four marked Valid and runs the full calibration. Each stage reports its
		/// error, re-enables the labels and stops; only the partial stage puts the saved list back.
		/// </summary>
		private void UpdateModelAndRunFullCal()
		{
			currentPtID.Enabled = false;
			ptIdSmallLabel.Enabled = false;
			
			// oldTarget snapshots the whole list in order so it can be restored after the partial
			// calibration.
			int numTarget = laser.Targets.Count;

			//  save the old targets for error recovery
			Obratec.CoreLaser.Targets.ILaserTarget[] oldTarget = 
				new Obratec.CoreLaser.Targets.ILaserTarget[numTarget];
			for (int j = 0; j < numTarget; j++)
			{
				oldTarget[j] = laser.Targets[j];
			}

			//  pbt contains the list of previously cal'd and user input array
			Obratec.CoreLaser.Targets.LaserTargetSet pbt = new Obratec.CoreLaser.Targets.LaserTargetSet();

			for (int i = 0; i < 4; i++)
				pbt.Add(laser.Targets[i]);

			//  for partial cal, need to back out any errors upon pbt values, new galvo should be
			//  based on the model for the frame
			Obratec.CoreLaser.Targets.ILaserTarget[] target = new Obratec.CoreLaser.Targets.ILaserTarget[4];  // get the first 4 target points

			//  remove error from pbt,  current model and tool targets from candidate 4 point set
			for ( int i = 0; i < 4; i++ )
			{
				//  check model validity before attempting to update galvo values using model
				//  if not validly set, we will always assume galvo values from mouse/cnc  injection
				if (laser.Model.Valid)
				{
					try
					{
						pbt[i].GalvoLocation = laser.Model.ToolToGalvo(pbt[i].ToolTarget.Location);
					}
					catch (Exception e)
					{
					}
				}
	
				target[i] = pbt[i];
			}

			//  always do quick cal with existing parameters if model has valid frame parameters
			//  not doing the quick cal means that ill set position parameters may dominate over overall warp or
			//  KeyStoneing

			try
			{
				statusLabel.Text = "Running Partial Calibration...";
				statusLabel.Update();
				laser.Targets.BeginUpdate();
				laser.Targets.Clear();
				laser.Targets.AddRange(target);
				laser.Targets.EndUpdate();

				//  just try to fit these 4 points - use current model
				laser.Calibrator.MinimumTargetCount = 4;
				//  if partial is the only calibration being done, frame parameters will be overlooked
				//  need to unlock position parameters to partial cal is allowed to do something useful for the model
				//  in partial cal
				laser.Model.PositionParametersLocked = false;
				// EnablePrediction and ResetParameters are not reset afterwards, so the full
				// calibration below runs with them still set.
				laser.EnablePrediction = true;
				laser.ResetParameters = true;
				laser.AutoCalibrate();
			}
			catch (Exception ex)
			{
				laser.Targets.Clear();
				laser.Targets.AddRange(oldTarget);
				laser.Targets.EndUpdate();
				errStatus = ex.Message;
				statusLabel.Text = errStatus;

				MessageBox.Show(ex.Message, "4-Point Calibration Error");
				currentPtID.Enabled = true;
				ptIdSmallLabel.Enabled = true;

				return;
			}

			//  if p2p works, run the full cal
			try
			{
				//  put the identified 4 point in as valid
				for (int i = 0; i < 4; i++)
				{
					// Slots 0-3 take the four partially calibrated targets; the remaining slots
					// keep the saved targets, so the full calibration sees every target with the
					// located four first.
					oldTarget[i] = target[i];
					oldTarget[i].State = Obratec.CoreLaser.Targets.TargetState.Valid;
				}

				laser.Targets.BeginUpdate();
				laser.Targets.Clear();
				laser.Targets.AddRange(oldTarget);
				laser.Targets.EndUpdate();
			}
			catch (Exception ex)
			{
				errStatus = ex.Message;
				statusLabel.Text = errStatus;

				MessageBox.Show(ex.Message, "Error Updating Targets");
				currentPtID.Enabled = true;
				ptIdSmallLabel.Enabled = true;

				return;
			}

			try 
			{
				statusLabel.Text = "Running Full Calibration...";
				statusLabel.Update();
				// Must follow the partial calibration, since it predicts the other targets' galvo
				// locations from the model that calibration just fitted.
				UpdateLaserTargetsUsingModel();
				laser.AutoCalibrate();
			}
			catch (Exception ex)
			{
				errStatus = ex.Message;
				statusLabel.Text = errStatus;

				MessageBox.Show(ex.Message, "Calibration Error");
				currentPtID.Enabled = true;
				ptIdSmallLabel.Enabled = true;

				return;
			}

			//  have some parameters with which to project laser on part, give that a try?
			//  cannot do this here as invalid calibration >could< result, must leave up to user.
			{
				// DialogResult is set before Close so the caller of ShowDialog sees success.
				DialogResult = DialogResult.OK;
				errStatus = "Calibration Succeeded";
				statusLabel.Text = errStatus;
				this.Close();
			}
		}

		#endregion // UpdateModelAndRunFullCal

		#region UpdateLaserTargetsUsingModel

		/// <summary>
		/// Re-predicts galvo locations for every target after the first four from the current
		/// model; does nothing if the model is not valid. A failure partway leaves earlier targets
		/// updated, and finally keeps EndUpdate paired with BeginUpdate.
		/// </summary>
		private void UpdateLaserTargetsUsingModel()
		{
			if (!laser.Model.Valid)
				return;

			laser.Targets.BeginUpdate();

			try
			{
				int count = laser.Targets.Count;
				// Starting at 4 leaves the user-located targets as they are.
				for (int i = 4; i < count; i++)
				{
					laser.Targets[i].GalvoLocation = laser.Model.ToolToGalvo(laser.Targets[i].ToolTarget.Location);
				}
			}
			catch (Exception ex) 
			{
			}
			finally 
			{
				laser.Targets.EndUpdate();
			}
		}
		#endregion // UpdateLaserTargetsUsingModel

		#region GuideUserManualCal_Deactivate

		/// <summary>
		/// Focus leaving the form ends any mouse locate, so the pointer is not left hidden and
		/// captured; the cursor position is discarded and the same target stays current.
		/// </summary>
		private void GuideUserManualCal_Deactivate(object sender, System.EventArgs e)
		{
			//  if form is deactivated, end cursor control, restore cursor, dispose test target 
			if (mouseCaptured)
			{
				try
				{
					this.mouseCaptured = false;
					Cursor.Show();
					this.Capture = false;
					this.testCursor.Displaying = false;
					testTarget = null;
					if (testCursor is IDisposable)
						((IDisposable)testCursor).Dispose();
					testCursor = null;

					statusLabel.Text = 
						string.Format("{0} of 4 done", this.currentTargetIndex);
					statusLabel.Update();
				}
				catch (Exception exc)
				{
				}
			}
		}

		#endregion // GuideUserManualCal_Deactivate

		#region buttonAdvanced_Click

		/// <summary>
		/// The guided dialog hides while the manual dialog runs modally. An OK from it is passed on
		/// and closes this form; any other result restarts the guided sequence at the first target.
		/// </summary>
		private void buttonAdvanced_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			DialogResult outcome;

			Obratec.CoreLaser.Lasers.ILaser2D l = laser.Laser2D;
			// A laser without a projector frame is handed to ManualTargetLocation directly; a
			// framed one hands over its frame.
			if (null == l.ProjectorFrame)	// if regular laser
			{
				ManualTargetLocation mtl = new ManualTargetLocation(laser, pSet, laserSerial, this);
				mtl.laserName.Text = "Projector " + l.Name;
				outcome = mtl.ShowDialog();
			}
			else
			{
				Obratec.CoreLaser.Projection.Projection3D.ILaserFrame frm = l.ProjectorFrame;
				ManualTargetLocation mtl = new ManualTargetLocation(frm, pSet, laserSerial, this);
				mtl.laserName.Text = "Framed Projector " + l.Name;
				outcome = mtl.ShowDialog();
			}

			statusLabel.Text = this.errStatus;
			this.Show();

			if (outcome == DialogResult.OK)
			{
				//  pass the result on to the caller of this dialog
				this.DialogResult = outcome;
				this.Close();
			}

			currentTargetIndex = 0;
			UpdateTargetIndex();
		}

		#endregion // buttonAdvanced_Click

		#region cursorRadio_CheckedChanged

		/// <summary>
		/// The mouse option always selects the direct cursor; the speed slider applies only to it.
		/// </summary>
		private void cursorRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			cursorType = LocatorCursorType.MouseDirect;
			this.trackBarCursorSpeed.Enabled = true;
			this.labelCursorSpeed.Enabled = true;
		}

		#endregion // cursorRadio_CheckedChanged

		#region trackingRadio_CheckedChanged

		private void trackingRadio_CheckedChanged(object sender, System.EventArgs e)
		{
			cursorType = LocatorCursorType.Tracking;
			this.trackBarCursorSpeed.Enabled = false;
			this.labelCursorSpeed.Enabled = false;
		}

		#endregion // trackingRadio_CheckedChanged

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion // Dispose

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		
		#region InitializeComponent

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GuideUserManualCal));
			this.laserName = new System.Windows.Forms.Label();
			this.buttonNext = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.currentPtID = new System.Windows.Forms.Label();
			this.buttonAdvanced = new System.Windows.Forms.Button();
			this.trackingRadio = new System.Windows.Forms.RadioButton();
			this.cursorRadio = new System.Windows.Forms.RadioButton();
			this.labelCursorSpeed = new System.Windows.Forms.Label();
			this.trackBarCursorSpeed = new System.Windows.Forms.TrackBar();
			this.targetImage = new System.Windows.Forms.PictureBox();
			this.targetImageLabel = new System.Windows.Forms.Label();
			this.ptIdSmallLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trackBarCursorSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.targetImage)).BeginInit();
			this.SuspendLayout();
			// 
			// laserName
			// 
			this.laserName.AccessibleName = "";
			this.laserName.AutoSize = true;
			this.laserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.laserName.Location = new System.Drawing.Point(18, 9);
			this.laserName.Name = "laserName";
			this.laserName.Size = new System.Drawing.Size(102, 16);
			this.laserName.TabIndex = 26;
			this.laserName.Text = "serial number";
			// 
			// buttonNext
			// 
			this.buttonNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonNext.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.buttonNext.Location = new System.Drawing.Point(6, 36);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(55, 43);
			this.buttonNext.TabIndex = 28;
			this.buttonNext.Text = ">>";
			this.buttonNext.UseVisualStyleBackColor = true;
			this.buttonNext.MouseLeave += new System.EventHandler(this.buttonNext_MouseLeave);
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			this.buttonNext.MouseHover += new System.EventHandler(this.buttonNext_MouseHover);
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = true;
			this.statusLabel.CausesValidation = false;
			this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.statusLabel.Location = new System.Drawing.Point(14, 108);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(130, 15);
			this.statusLabel.TabIndex = 29;
			this.statusLabel.Text = "Hit >> to Locate Target";
			// 
			// currentPtID
			// 
			this.currentPtID.AutoSize = true;
			this.currentPtID.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.currentPtID.Font = new System.Drawing.Font("Microsoft Sans Serif", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.currentPtID.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.currentPtID.Location = new System.Drawing.Point(65, 34);
			this.currentPtID.Name = "currentPtID";
			this.currentPtID.Size = new System.Drawing.Size(110, 42);
			this.currentPtID.TabIndex = 30;
			this.currentPtID.Text = "P100";
			// 
			// buttonAdvanced
			// 
			this.buttonAdvanced.Location = new System.Drawing.Point(85, 365);
			this.buttonAdvanced.Name = "buttonAdvanced";
			this.buttonAdvanced.Size = new System.Drawing.Size(87, 28);
			this.buttonAdvanced.TabIndex = 31;
			this.buttonAdvanced.Text = "Advanced";
			this.buttonAdvanced.UseVisualStyleBackColor = true;
			this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
			// 
			// trackingRadio
			// 
			this.trackingRadio.AutoSize = true;
			this.trackingRadio.Location = new System.Drawing.Point(105, 161);
			this.trackingRadio.Name = "trackingRadio";
			this.trackingRadio.Size = new System.Drawing.Size(67, 17);
			this.trackingRadio.TabIndex = 35;
			this.trackingRadio.TabStop = true;
			this.trackingRadio.Text = "Tracking";
			this.trackingRadio.UseVisualStyleBackColor = true;
			this.trackingRadio.CheckedChanged += new System.EventHandler(this.trackingRadio_CheckedChanged);
			// 
			// cursorRadio
			// 
			this.cursorRadio.AutoSize = true;
			this.cursorRadio.Checked = true;
			this.cursorRadio.Location = new System.Drawing.Point(105, 138);
			this.cursorRadio.Name = "cursorRadio";
			this.cursorRadio.Size = new System.Drawing.Size(55, 17);
			this.cursorRadio.TabIndex = 34;
			this.cursorRadio.TabStop = true;
			this.cursorRadio.Text = "Cursor";
			this.cursorRadio.UseVisualStyleBackColor = true;
			this.cursorRadio.CheckedChanged += new System.EventHandler(this.cursorRadio_CheckedChanged);
			// 
			// labelCursorSpeed
			// 
			this.labelCursorSpeed.AutoSize = true;
			this.labelCursorSpeed.Location = new System.Drawing.Point(23, 168);
			this.labelCursorSpeed.Name = "labelCursorSpeed";
			this.labelCursorSpeed.Size = new System.Drawing.Size(71, 13);
			this.labelCursorSpeed.TabIndex = 33;
			this.labelCursorSpeed.Text = "Cursor Speed";
			// 
			// trackBarCursorSpeed
			// 
			this.trackBarCursorSpeed.Cursor = System.Windows.Forms.Cursors.Hand;
			this.trackBarCursorSpeed.Location = new System.Drawing.Point(12, 131);
			this.trackBarCursorSpeed.Name = "trackBarCursorSpeed";
			this.trackBarCursorSpeed.Size = new System.Drawing.Size(87, 45);
			this.trackBarCursorSpeed.TabIndex = 32;
			// 
			// targetImage
			// 
			this.targetImage.InitialImage = ((System.Drawing.Image)(resources.GetObject("targetImage.InitialImage")));
			this.targetImage.Location = new System.Drawing.Point(15, 195);
			this.targetImage.Name = "targetImage";
			this.targetImage.Size = new System.Drawing.Size(150, 150);
			this.targetImage.TabIndex = 36;
			this.targetImage.TabStop = false;
			// 
			// targetImageLabel
			// 
			this.targetImageLabel.AutoSize = true;
			this.targetImageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.targetImageLabel.Location = new System.Drawing.Point(12, 348);
			this.targetImageLabel.Name = "targetImageLabel";
			this.targetImageLabel.Size = new System.Drawing.Size(35, 13);
			this.targetImageLabel.TabIndex = 37;
			this.targetImageLabel.Text = "label1";
			// 
			// ptIdSmallLabel
			// 
			this.ptIdSmallLabel.AutoSize = true;
			this.ptIdSmallLabel.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.ptIdSmallLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.ptIdSmallLabel.Location = new System.Drawing.Point(67, 87);
			this.ptIdSmallLabel.Name = "ptIdSmallLabel";
			this.ptIdSmallLabel.Size = new System.Drawing.Size(32, 13);
			this.ptIdSmallLabel.TabIndex = 38;
			this.ptIdSmallLabel.Text = "P100";
			// 
			// GuideUserManualCal
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(187, 403);
			this.Controls.Add(this.ptIdSmallLabel);
			this.Controls.Add(this.targetImageLabel);
			this.Controls.Add(this.targetImage);
			this.Controls.Add(this.trackingRadio);
			this.Controls.Add(this.cursorRadio);
			this.Controls.Add(this.labelCursorSpeed);
			this.Controls.Add(this.trackBarCursorSpeed);
			this.Controls.Add(this.buttonAdvanced);
			this.Controls.Add(this.currentPtID);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.laserName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GuideUserManualCal";
			this.Text = "Guided Calibration";
			this.TopMost = true;
			this.Deactivate += new System.EventHandler(this.GuideUserManualCal_Deactivate);
			this.Validated += new System.EventHandler(this.GuideUserManualCal_Validated);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GuideUserManualCal_MouseMove);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GuideUserManualCal_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GuideUserManualCal_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.trackBarCursorSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.targetImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion //InitializeComponent

		#endregion // Windows Form Designer generated code
	}
}
