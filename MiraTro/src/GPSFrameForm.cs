/*
 * Shows the frames held by a GPSInteractor in a list with name, motion status, position and
 * orientation, coloured red while a frame moves and green when it is stable. Given projection
 * sets, the form also lets the user pick one and assign the selected frame as its laser or tool
 * frame. Without them, it hides those controls and only shows status. Rows are added on the
 * manager's FrameChanged event and updated on each frame's Location change, and both handlers move
 * themselves onto the UI thread and lock frameManager. Dispose removes the subscriptions, and
 * closing the form calls Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using Obratec.Surveyor;
using Obratec.CoreLaser;
using Obratec.Core;
using Obratec.Core.Tracker;
using Obratec.Core.Targets;
using Obratec.Core.XmlSettings;
using Obratec.Core.Math;
using Obratec.Core.SurveyBar;
using Obratec.Core.CameraControlled;
using Obratec.Core.Packets;
using Obratec.Core.Corrections;
using Obratec.DataBinding;
using Obratec.Resources;

namespace MiraTro
{
	public class GPSFrameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView frameList;
		private System.Windows.Forms.ColumnHeader NameHdr;
		private System.Windows.Forms.ColumnHeader PositionHdr;
		private System.Windows.Forms.ColumnHeader OrientationHdr;
		private System.Collections.Hashtable frames = new System.Collections.Hashtable();
		/// <summary>
		/// Source of the frames, and also the lock object taken around each walk of its Frames
		/// table and each list update.
		/// </summary>
		private GPSInteractor frameManager;
		private System.Windows.Forms.ColumnHeader StatusHdr;
		private System.Windows.Forms.ComboBox comboBoxLaser;
		private System.Windows.Forms.Label labelLaser;
		private System.Windows.Forms.Button buttonFrame;
		private System.Windows.Forms.Button buttonTool;
		/// <summary>
		/// Projection set chosen in the combo box. It stays null in the status-only constructor,
		/// where the buttons that use it are hidden.
		/// </summary>
		private ProjectionSet curProj;
		private System.Windows.Forms.ListBox listBoxLaser;
		private System.Windows.Forms.Button buttonClose;
    
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public GPSFrameForm( GPSInteractor frameManager,ref ProjectionSet [] projSet )
		{
			InitializeComponent();
			this.frameManager = frameManager;
			foreach( ProjectionSet proj in projSet)
			{
				comboBoxLaser.Items.Add(proj);
			}
			// Setting SelectedIndex to 0 raises SelectedIndexChanged, which sets curProj and fills
			// listBoxLaser. The items must be added first, and projSet must hold at least one set
			// or this assignment throws.
			comboBoxLaser.SelectedIndex=0;
			frameManager.FrameChanged +=new System.EventHandler(frameManager_FrameChanged);
			// Runs the handler once so frames that already exist are listed before any
			// FrameChanged arrives.
			frameManager_FrameChanged(this,System.EventArgs.Empty);

		}

		public GPSFrameForm( GPSInteractor frameManager )
		{
			InitializeComponent();
			this.frameManager = frameManager;	
			this.Text = "Frame Status";
			// With the side controls hidden, the list is stretched to the client area less 30
			// pixels each way; a 992 by 428 client area gives 962 by 398.
			frameList.Size = this.ClientSize-new Size(30,30);
			labelLaser.Hide();
			comboBoxLaser.Hide();
			buttonFrame.Hide();
			buttonTool.Hide();
			listBoxLaser.Hide();
			frameManager.FrameChanged +=new System.EventHandler(frameManager_FrameChanged);
			frameManager_FrameChanged(this,System.EventArgs.Empty);

		}

		/// <summary>
		/// Adds a row for each frame whose name is not yet listed and subscribes to that frame's
		/// changes; rows are never removed here. When called from another thread, it re-runs itself
		/// on the UI thread through Invoke and returns.
		/// </summary>
		protected void frameManager_FrameChanged(object sender, System.EventArgs args)
		{

			if(frameList.InvokeRequired)
			{
				EventHandler handler = new EventHandler(frameManager_FrameChanged);
				Invoke(handler,new object[]{sender,args});
				return;
			}
			lock( frameManager )
			{
				frameList.BeginUpdate();
				foreach( FrameResource res in frameManager.Frames.Values)
				{
					// An exception for one frame skips only that frame, and the remaining frames
					// are still listed.
					try
					{
						if(res == null)
							continue;
						if( IsNewFrame(res.Name) )
						{
							// Subscribing only when the row is first added keeps a frame from
							// getting the handler twice when FrameChanged fires again.
							res.PropertyChanged += new ChangedEventHandler(this.FrameLocationChanged);
							ListViewItem item  = frameList.Items.Add(res.Name);
							item.Tag = res;

							FrameResourceContext context = res.GetLocation();
							// Subitems follow the column order Name, Status, Position,
							// Orientation. This status placeholder is replaced just below from
							// context.Moving.
							item.SubItems.Add("In Motion");
							item.SubItems.Add(string.Format("({0:F4}, {1:F4}, {2:F4})", context.Tx, context.Ty, context.Tz));
							// Angles are converted from radians to degrees, so an Rx of π/2 shows
							// as 90.0000.
							item.SubItems.Add(string.Format("({0:F4}, {1:F4}, {2:F4})", context.Rx/Math.PI*180, context.Ry/Math.PI*180, context.Rz/Math.PI*180));

							if(context.Moving)
							{
								item.SubItems[1].Text = "In Motion";
								item.BackColor = Color.Red;
							}
							else
							{
								item.SubItems[1].Text = "Stable";
								item.BackColor = Color.Green;
							}	
						}
					}
					catch(Exception){}
				}
				frameList.EndUpdate();
				frameList.Refresh();
			}
		}

		/// <summary>
		/// Compares row text only, so frames are keyed by name, and two frames with the same name
		/// share one row.
		/// </summary>
		protected bool IsNewFrame( string frameName )
		{
			foreach( ListViewItem item in frameList.Items)
			{
				if( item.Text == frameName )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reacts only to the Location property, with the new pose passed as the event arguments.
		/// If sender is not a FrameResource or the arguments are not a FrameResourceContext, no row
		/// changes.
		/// </summary>
		private void FrameLocationChanged(IBindingSource sender, string propertyPath, EventArgs arguments)
		{
			if(propertyPath=="Location")
			{

				if(frameList.InvokeRequired)
				{
					FramePropertyChnagedCallback handler = new FramePropertyChnagedCallback(FrameLocationChanged);
					Invoke(handler,new object[]{sender,propertyPath,arguments});
					return;
				}
				lock(frameManager)
				{
					FrameResource res = sender as FrameResource;
					FrameResourceContext context = arguments as FrameResourceContext;
                    if((context != null) && (res != null))
                    {
                        string resName = res.Name;

                        frameList.BeginUpdate();
                        foreach( ListViewItem item in frameList.Items)
                        {
                            // Only the first row with a matching name is updated, and then the
                            // loop stops.
                            if(item.Text == resName)
                            {
                                item.SubItems[1].Text = "In Motion";
                                item.SubItems[2].Text = string.Format("({0:F4}, {1:F4}, {2:F4})", context.Tx, context.Ty, context.Tz);
                                item.SubItems[3].Text = string.Format("({0:F4}, {1:F4}, {2:F4})", context.Rx/Math.PI*180, context.Ry/Math.PI*180, context.Rz/Math.PI*180);

                                if(context.Moving)
                                {
                                    item.SubItems[1].Text = "In Motion";
                                    item.BackColor = Color.Red;
                                }
                                else
                                {
                                    item.SubItems[1].Text = "Stable";
                                    item.BackColor = Color.Green;
                                }
                                break;
                            }
                        }
                        frameList.EndUpdate();
                    }
				}
				frameList.Refresh();
			}

		}
		/// <summary>
		/// Removes this form's handler from each frame in the manager and from FrameChanged before
		/// the base dispose runs. A new delegate compares equal to the one added, so -= finds it,
		/// and frames that were never subscribed are left as they were. Errors while unsubscribing
		/// are ignored.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			lock( frameManager )
			{
				Hashtable frames = frameManager.Frames;
				try
				{
					foreach(FrameResource res in frames.Values)
					{
						res.PropertyChanged -= new ChangedEventHandler(this.FrameLocationChanged);
					}
					frameManager.FrameChanged -= new System.EventHandler(frameManager_FrameChanged);
				}
				catch(Exception){}
			}
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.frameList = new System.Windows.Forms.ListView();
            this.NameHdr = new System.Windows.Forms.ColumnHeader();
            this.StatusHdr = new System.Windows.Forms.ColumnHeader();
            this.PositionHdr = new System.Windows.Forms.ColumnHeader();
            this.OrientationHdr = new System.Windows.Forms.ColumnHeader();
            this.comboBoxLaser = new System.Windows.Forms.ComboBox();
            this.labelLaser = new System.Windows.Forms.Label();
            this.buttonFrame = new System.Windows.Forms.Button();
            this.buttonTool = new System.Windows.Forms.Button();
            this.listBoxLaser = new System.Windows.Forms.ListBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // frameList
            // 
            this.frameList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.frameList.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.frameList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameHdr,
            this.StatusHdr,
            this.PositionHdr,
            this.OrientationHdr});
            this.frameList.FullRowSelect = true;
            this.frameList.Location = new System.Drawing.Point(10, 10);
            this.frameList.MultiSelect = false;
            this.frameList.Name = "frameList";
            this.frameList.Size = new System.Drawing.Size(813, 408);
            this.frameList.TabIndex = 0;
            this.frameList.UseCompatibleStateImageBehavior = false;
            this.frameList.View = System.Windows.Forms.View.Details;
            // 
            // NameHdr
            // 
            this.NameHdr.Text = "Name";
            this.NameHdr.Width = 145;
            // 
            // StatusHdr
            // 
            this.StatusHdr.Text = "Status";
            this.StatusHdr.Width = 122;
            // 
            // PositionHdr
            // 
            this.PositionHdr.Text = "Position";
            this.PositionHdr.Width = 250;
            // 
            // OrientationHdr
            // 
            this.OrientationHdr.Text = "Orientation";
            this.OrientationHdr.Width = 250;
            // 
            // comboBoxLaser
            // 
            this.comboBoxLaser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxLaser.FormattingEnabled = true;
            this.comboBoxLaser.Location = new System.Drawing.Point(840, 153);
            this.comboBoxLaser.Name = "comboBoxLaser";
            this.comboBoxLaser.Size = new System.Drawing.Size(142, 21);
            this.comboBoxLaser.TabIndex = 1;
            this.comboBoxLaser.SelectedIndexChanged += new System.EventHandler(this.comboBoxlaser_SelectedIndexChanged);
            // 
            // labelLaser
            // 
            this.labelLaser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLaser.Location = new System.Drawing.Point(837, 128);
            this.labelLaser.Name = "labelLaser";
            this.labelLaser.Size = new System.Drawing.Size(145, 22);
            this.labelLaser.TabIndex = 3;
            this.labelLaser.Text = "Currently Selected Laser ";
            this.labelLaser.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonFrame
            // 
            this.buttonFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFrame.Location = new System.Drawing.Point(840, 10);
            this.buttonFrame.Name = "buttonFrame";
            this.buttonFrame.Size = new System.Drawing.Size(142, 35);
            this.buttonFrame.TabIndex = 4;
            this.buttonFrame.Text = "Add as A Laser Frame";
            this.buttonFrame.UseVisualStyleBackColor = true;
            this.buttonFrame.Click += new System.EventHandler(this.buttonFrame_Click);
            // 
            // buttonTool
            // 
            this.buttonTool.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTool.Location = new System.Drawing.Point(840, 62);
            this.buttonTool.Name = "buttonTool";
            this.buttonTool.Size = new System.Drawing.Size(142, 34);
            this.buttonTool.TabIndex = 5;
            this.buttonTool.Text = "Add as A Tool Frame";
            this.buttonTool.UseVisualStyleBackColor = true;
            this.buttonTool.Click += new System.EventHandler(this.buttonTool_Click);
            // 
            // listBoxLaser
            // 
            this.listBoxLaser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxLaser.FormattingEnabled = true;
            this.listBoxLaser.Location = new System.Drawing.Point(840, 186);
            this.listBoxLaser.Name = "listBoxLaser";
            this.listBoxLaser.Size = new System.Drawing.Size(142, 95);
            this.listBoxLaser.TabIndex = 6;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(861, 365);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(101, 40);
            this.buttonClose.TabIndex = 7;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // GPSFrameForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(992, 428);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.listBoxLaser);
            this.Controls.Add(this.buttonTool);
            this.Controls.Add(this.buttonFrame);
            this.Controls.Add(this.labelLaser);
            this.Controls.Add(this.comboBoxLaser);
            this.Controls.Add(this.frameList);
            this.Name = "GPSFrameForm";
            this.Text = "Metrology Frame Set up";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GPSFrameForm_FormClosed);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds listBoxLaser from the current set's laser and tool frames, and does nothing
		/// while curProj is null.
		/// </summary>
		private void UpdateCurrentLaserFrames()
		{
			if(curProj !=null)
			{
				listBoxLaser.Items.Clear();
				if(curProj.LaserFrameResource != null)
				{
					string name = "Laser Frame:   "+curProj.LaserFrameResource.Name;
					listBoxLaser.Items.Add(name);
				}
				if(curProj.ToolFrameResource!=null)
				{
					string name = "Tool Frame:   "+curProj.ToolFrameResource.Name;
					listBoxLaser.Items.Add(name);
				}
			}
		}
		private void comboBoxlaser_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ProjectionSet tmp = comboBoxLaser.SelectedItem as ProjectionSet;
			if(tmp !=null)
			{
				curProj = tmp;
				UpdateCurrentLaserFrames();
			}
		}

		private void buttonFrame_Click(object sender, System.EventArgs e)
		{
			if(frameList.SelectedItems.Count>0)
			{
				// MultiSelect is off, so the first selected item is the only one. Its Tag holds
				// the FrameResource stored when the row was added.
				FrameResource tmp = frameList.SelectedItems[0].Tag as FrameResource;
				if(tmp !=null)
				{
					curProj.SetUpFrameSystem(tmp);
					UpdateCurrentLaserFrames();
				}
			}
			else
			{
				MessageBox.Show("Please select a frame to add to");
			}
		}

		private void buttonTool_Click(object sender, System.EventArgs e)
		{
			if(frameList.SelectedItems.Count>0)
			{
				FrameResource tmp = frameList.SelectedItems[0].Tag as FrameResource;
				if(tmp !=null)
				{
					curProj.SetUpToolSystem(tmp);
					UpdateCurrentLaserFrames();
				}
			}
			else
			{
				MessageBox.Show("Please select a frame to add to");
			}
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Closing, including through buttonClose, disposes the form so the frame and manager
		/// events stop calling into it.
		/// </summary>
		private void GPSFrameForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			Dispose(true);
		}


    }
}
