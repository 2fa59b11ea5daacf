/*
 * Lets a user place a laser's targets by hand and then calibrate. Locate creates a projected
 * cursor for the selected row, the arrow buttons nudge it, and Drop copies its position into the
 * target and calls Locate on the target. Drop does nothing until Locate has made a cursor. The
 * single cursor field is shared by all handlers, and every action that ends or replaces the cursor
 * goes through RemoveCursor.
 */
using System;
using System.Windows.Forms;
using Obratec.Coordinates;
using Obratec.CoreLaser.Lasers.ParallelProjectors;
using Obratec.CoreLaser.Projection.Projection2D.Controls;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Targets;
using Obratec.DataBinding;

namespace MiraTro
{
	/// <summary>
	/// Advanced manual target location: every target of the laser (or frame) is listed; the user
	/// picks one, steers the projected cursor onto the reflector with the arrow buttons and drops
	/// it, and the target is located around that spot. Calibrate fits the model to the located
	/// targets. The outcome goes to the owner's errStatus and saveiLScalPts.
	/// </summary>
	public class ManualTargetLocation : Form
	{
		#region private variables

		private ITargetsBasedSystem laser;
		private ProjectorSet pSet;
		private string laserSerial;
		private GuideUserManualCal owner;
		/// <summary>
		/// Null whenever no cursor is shown; MoveCursor and buttonDrop_Click do nothing while it is
		/// null.
		/// </summary>
		private ICursor2D cursor;

		private ListView targetList;
		private Button buttonLocate;
		private Button buttonDrop;
		private Button buttonCalibrate;
		private Button buttonCancel;
		private Button buttonLeft;
		private Button buttonRight;
		private Button buttonUp;
		private Button buttonDown;
		private Label statusLabel;

		#endregion // private variables

		#region public variables

		public Label laserName;

		#endregion // public variables

		public ManualTargetLocation(ITargetsBasedSystem _laser, ProjectorSet _pSet, string serial, GuideUserManualCal _owner)
		{
			laser		= _laser;
			pSet		= _pSet;
			laserSerial	= serial;
			owner		= _owner;
			InitializeComponent();
			LoadTargetList();
		}

		/// <summary>
		/// One row per target: name, state and galvo position.
		/// </summary>
		private void LoadTargetList()
		{
			targetList.BeginUpdate();
			targetList.Items.Clear();
			for (int i = 0; i < laser.Targets.Count; i++)
			{
				ILaserTarget target = laser.Targets[i];
				string galvo = target.GalvoLocation == null ? "" : String.Format("{0:F0}, {1:F0}", target.GalvoLocation.X, target.GalvoLocation.Y);
				ListViewItem item = new ListViewItem(new string[] {target.Name, target.State.ToString(), galvo});
				// The row's Tag holds the target itself, so SelectedTarget can get it back without
				// a lookup by name.
				item.Tag = target;
				targetList.Items.Add(item);
			}
			targetList.EndUpdate();
		}

		private ILaserTarget SelectedTarget
		{
			// With MultiSelect off there is at most one selected row; no selection gives null,
			// which Locate and Drop check.
			get { return targetList.SelectedItems.Count > 0 ? targetList.SelectedItems[0].Tag as ILaserTarget : null; }
		}

		/// <summary>
		/// Projects the cursor where the target is thought to be (the galvo centre when unknown).
		/// </summary>
		private void buttonLocate_Click(object sender, EventArgs e)
		{
			ILaserTarget target = SelectedTarget;
			if (target == null)
				return;
			// Any earlier cursor is hidden and disposed first, so pressing Locate again never
			// leaves two cursors projected.
			RemoveCursor();
			// The cast assumes the target's laser is a ParallelProjector; any other type throws
			// InvalidCastException here.
			cursor = ((ParallelProjector) target.Laser).GetDirectCursor();
			cursor.Location = target.GalvoLocation != null ? new Coord2D(target.GalvoLocation) : new Coord2D(16384.0, 16384.0);
			cursor.Displaying = true;
			statusLabel.Text = "Move the cursor onto " + target.Name + " and drop it.";
		}

		private void MoveCursor(double x, double y)
		{
			if (cursor != null)
				cursor.IncrementLocation(new Coord2D(x, y));
		}

		/// <summary>
		/// Locates the selected target around the cursor.
		/// </summary>
		private void buttonDrop_Click(object sender, EventArgs e)
		{
			ILaserTarget target = SelectedTarget;
			if (target == null || cursor == null)
				return;
			// Copied before RemoveCursor, because that call sets cursor to null.
			target.GalvoLocation = cursor.Location;
			RemoveCursor();
			try
			{
				target.Locate();
			}
			catch (Exception ex)
			{
				// A failed locate marks the target Missing, and the list below is still refreshed
				// to show it.
				target.State = TargetState.Missing;
				statusLabel.Text = ex.Message;
			}
			LoadTargetList();
		}

		private void buttonCalibrate_Click(object sender, EventArgs e)
		{
			RemoveCursor();
			try
			{
				// The unlock is not undone if AutoCalibrate throws.
				laser.Model.PositionParametersLocked = false;
				laser.AutoCalibrate(false);
				owner.errStatus = "Projector " + laserSerial + " calibrated.";
				owner.saveiLScalPts = true;
				// The form closes with OK only on success; on failure it stays open so more
				// targets can be located.
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				owner.errStatus = ex.Message;
				statusLabel.Text = ex.Message;
				LoadTargetList();
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			RemoveCursor();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void RemoveCursor()
		{
			if (cursor != null)
			{
				cursor.Displaying = false;
				((IDisposable) cursor).Dispose();
				cursor = null;
			}
		}

		#region InitializeComponent

		/// <summary>
		/// Each button is 28 pixels high, added to the form and wired to its handler here.
		/// </summary>
		private Button NewButton(string text, int x, int y, int width, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new System.Drawing.Point(x, y);
			button.Size = new System.Drawing.Size(width, 28);
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// One arrow press moves the cursor 20 counts, so three presses of Right from 16384 reach
		/// 16444.
		/// </summary>
		private void InitializeComponent()
		{
			this.laserName = new Label();
			this.laserName.AutoSize = true;
			this.laserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
			this.laserName.Location = new System.Drawing.Point(12, 9);
			this.laserName.Text = "serial number";
			this.Controls.Add(this.laserName);

			this.targetList = new ListView();
			this.targetList.View = View.Details;
			this.targetList.FullRowSelect = true;
			this.targetList.MultiSelect = false;
			this.targetList.HideSelection = false;
			this.targetList.Location = new System.Drawing.Point(12, 34);
			this.targetList.Size = new System.Drawing.Size(300, 200);
			this.targetList.Columns.Add("Target", 100);
			this.targetList.Columns.Add("State", 80);
			this.targetList.Columns.Add("Galvo", 110);
			this.Controls.Add(this.targetList);

			this.buttonLocate = NewButton("Locate", 324, 34, 90, new EventHandler(buttonLocate_Click));
			this.buttonUp = NewButton("^", 354, 72, 30, delegate { MoveCursor(0, 20); });
			this.buttonLeft = NewButton("<", 324, 102, 30, delegate { MoveCursor(-20, 0); });
			this.buttonRight = NewButton(">", 384, 102, 30, delegate { MoveCursor(20, 0); });
			this.buttonDown = NewButton("v", 354, 132, 30, delegate { MoveCursor(0, -20); });
			this.buttonDrop = NewButton("Drop", 324, 168, 90, new EventHandler(buttonDrop_Click));
			this.buttonCalibrate = NewButton("Calibrate", 324, 206, 90, new EventHandler(buttonCalibrate_Click));
			this.buttonCancel = NewButton("Cancel", 324, 244, 90, new EventHandler(buttonCancel_Click));

			this.statusLabel = new Label();
			this.statusLabel.Location = new System.Drawing.Point(12, 244);
			this.statusLabel.Size = new System.Drawing.Size(300, 28);
			this.Controls.Add(this.statusLabel);

			this.ClientSize = new System.Drawing.Size(426, 284);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Manual Target Location";
		}

		#endregion // InitializeComponent
	}
}
