/*
 * Builds a calibration drive file: an ordered list of targets (a trihedral first unless in flying
 * ball bar mode, then tooling balls). The user measures each target through the controller and
 * exports or imports the list as a file. Create and Import fill _cdf.Measurements and listView1
 * together, and each list item's Tag refers to the same measurement object, so anything written
 * through the list changes the file. Measure only issues the command; results come back through
 * controller events, which write into the selected measurement and then select the next incomplete
 * target. A successful trihedral measurement sets the transform that Move To needs and that later
 * tooling-ball results use for their nominal points.
 */
using System ;
using System.Windows.Forms ;
using System.Media ;
using System.Drawing ;
using Ralronix.CLR.Core ;
using Ralronix.CLR.Comm ;
using Ralronix.CLR.Controller ;

namespace Ralronix.CLR.UI.ClrCtrls
{

    internal class CreateDriveFileForm : CLRFormBase
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The file being built. Create and Import replace it, and Export saves it. Its
        /// Measurements must stay in step with the Tags of listView1's items.
        /// </summary>
        private Ralronix.CLR.Core.CalDriveFile _cdf = new Ralronix.CLR.Core.CalDriveFile();
        /// <summary>
        /// Set from the trihedral's position and angles. Multiply maps a stored nominal point to
        /// the point Move To drives to, and InverseMultiply turns a measured tooling-ball point
        /// back into a nominal point.
        /// </summary>
        private Ralronix.CLR.MathLibCS.AsiABGTransformationMatrix _transform = new Ralronix.CLR.MathLibCS.AsiABGTransformationMatrix();
        /// <summary>
        /// When true, the list carries no trihedral entry, and Import strips one from a loaded
        /// file.
        /// </summary>
        private bool _isFlyingBallBar;
        /// <summary>
        /// Stays false until a trihedral measurement succeeds. Until then Move To returns without
        /// doing anything.
        /// </summary>
        private bool _bTransValid;
        /// <summary>
        /// When not Compensation.Unknown, this value replaces the session's compensation setting
        /// for the duration of a measure or move command, and the previous setting is then put
        /// back.
        /// </summary>
        private Compensation _initialCompensation;
        private Button buttonProperties;
        private Button buttonExport;
        private Button buttonImport;
        private Button buttonMeasure;
        private Button buttonMoveTo;
        private NumericUpDown numericUpDown1;
        private Label label1;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private Button buttonCreate;
        private OpenFileDialog openFileDialog1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private SaveFileDialog saveFileDialog1;

        public CreateDriveFileForm(
            bool isFlyingBallBar,
            Ralronix.CLR.Core.Compensation initComp)
        {
            _isFlyingBallBar = isFlyingBallBar;
            _initialCompensation = initComp;
            InitializeComponent();
            // The title is set after InitializeComponent because that method assigns "Create Drive
            // File" to Text and would overwrite it.
            if (_isFlyingBallBar)
            {
                this.Text = "Flying Ball Bar Drive File";
            }

        }

        protected override void OnConnected()
        {
            base.OnConnected();
            // Controls are enabled or disabled to follow the connection state.
            EnableAllControls(true);
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            EnableAllControls(false);
        }

        private void buttonMeasure_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected. The else branch also runs when
            // the form is not connected, so disconnection is reported as nothing selected.
            if (Connected && listView1.SelectedItems.Count > 0)
            {
                ListViewItem item = listView1.SelectedItems[0];
                CalDriveFileMeasurement cdfm = item.Tag as CalDriveFileMeasurement;
                if (cdfm != null)
                {
                    // Saves the current setting so that the override below can be undone after the
                    // command, whichever target type ran.
                    Compensation previousCompensation =
 _controller.Session.Prefs.Compensations;
                    if (_initialCompensation !=  Compensation.Unknown)
                    {
                        _controller.Session.Prefs.Compensations = _initialCompensation;
                    }
                    if (cdfm.TargetType == TargetType.Tb)
                    {
                        // A negative return means the command itself failed and is read as a
                        // ClrError. The measured values arrive later in
                        // _controller_OnMeasuredToolingBall.
                        int err = this.Controller.MeasureToolingBall(cdfm.SearchRadius);
                        if (err < 0)
                        {                            
                            string msg = string.Format(ClrUI.GetLocalStr("FailedToMeasureTbBecause"), ClrController.ErrorLookup((ClrError)err));
                            MessageBox.Show(msg, ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else if (cdfm.TargetType == TargetType.Tri)
                    {
                        int err = this.Controller.MeasureTrihedral();
                        if (err < 0)
                        {
                            string msg = string.Format(ClrUI.GetLocalStr("FailedToMeasureTriBecause"), ClrController.ErrorLookup((ClrError)err));
                            MessageBox.Show(msg, ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    // Restores the session's compensation setting, including after a reported
                    // error.
                    _controller.Session.Prefs.Compensations = previousCompensation;
                }
            }
            else
            {
                MessageBox.Show(ClrUI.GetLocalStr("NothingSelectedToMeasure"), ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void buttonMoveTo_Click(object sender, EventArgs e)
        {
            if (!_bTransValid)
            {
                return;
            }

            if (Connected && listView1.SelectedItems.Count > 0)
            {
                ListViewItem item = listView1.SelectedItems[0];
                CalDriveFileMeasurement cdfm = item.Tag as CalDriveFileMeasurement;
                if (cdfm != null)
                {
                    // A zero range is refused before any move is sent.
                    if (cdfm.Range == 0)
                    {
                        MessageBox.Show(ClrUI.GetLocalStr("CannotMoveToRange0"), ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                    
                    // Starts from the stored az/el/range. If transforming the nominal point gives
                    // a point more than 1e-7 from the origin, that point's AzElRange replaces all
                    // three values; a result at the origin keeps the stored values.
                    double az = cdfm.Az ;
                    double el = cdfm.El ; ;
                    double range = cdfm.Range ;
                    MathLibCS.AsiPoint3D anchorCorrPoint = _transform.Multiply(cdfm.PointNom) ;
                    if (anchorCorrPoint.Distance(new Ralronix.CLR.MathLibCS.AsiPoint3D()) > 0.0000001)
                    {
                        MathLibCS.AzElRange anchorCorrAer = new Ralronix.CLR.MathLibCS.AzElRange(anchorCorrPoint);
                        az = anchorCorrAer.Az ;
                        el = anchorCorrAer.El ;
                        range = anchorCorrAer.Range ;
                    }

                    Compensation previousCompensation =
                        _controller.Session.Prefs.Compensations;
                    if (_initialCompensation != Compensation.Unknown)
                    {
                        _controller.Session.Prefs.Compensations =
                            _initialCompensation;
                    }
                    // The arguments go in the order range, azimuth, elevation.
                    this.Controller.SetPositionBlock(
                        range,
                        az,
                        el);
                    _controller.Session.Prefs.Compensations =
                        previousCompensation;

                }
            }
            else
            {
                MessageBox.Show(ClrUI.GetLocalStr("NothingSelectedToMoveTo"), ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            // The designer limits numericUpDown1 to 1 through 1000000, so the count normally
            // starts at 1 or more.
            int count = Convert.ToInt32(numericUpDown1.Value);
            if ( count <= 0 )
            {
                MessageBox.Show(this, "Please enter a valid number of toolingballs.");
            }
            // Asks before discarding any existing targets and their measurements; answering No
            // leaves both the list and _cdf untouched.
            if (listView1.Items.Count > 0)
            {
                DialogResult res = MessageBox.Show(this, "There are targets in the list.  Do you want to clear them?", "Create Drive File", MessageBoxButtons.YesNo);
                if (res == DialogResult.No)
                {
                    return;
                }
            }
            // The list and the file are reset together so that item Tags and Measurements describe
            // the same objects.
            ClearTargetList();
            _cdf = new CalDriveFile();
            // For example, with a count of 3 the non-flying list becomes Tri, Tb1, Tb2, Tb3, and
            // the flying list becomes Tb1, Tb2, Tb3.
            if (!_isFlyingBallBar)
            {
                CalDriveFileMeasurement tri = new CalDriveFileMeasurement();
                tri.TargetType = TargetType.Tri;
                tri.TargetName = "Tri";
                _cdf.Measurements.Add(tri);

                ListViewItem lvi = new ListViewItem(tri.TargetName);
                lvi.Tag = tri;
                listView1.Items.Add(lvi);
            }
            for (int c = 0; c < count; ++c)
            {
                int num = c + 1;
                string name = "Tb" + num.ToString();
                CalDriveFileMeasurement cdfm = new CalDriveFileMeasurement();
                cdfm.TargetType = TargetType.Tb;
                cdfm.TargetName = name;
                // Each tooling ball starts with the session's default search radius, which Measure
                // passes to MeasureToolingBall.
                cdfm.SearchRadius = this.Controller.Session.Prefs.DefaultToolingBallRadius;
                _cdf.Measurements.Add(cdfm);

                ListViewItem lvi = new ListViewItem(cdfm.TargetName);
                lvi.Tag = cdfm;
                listView1.Items.Add(lvi);
            }

         }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            if ( openFileDialog1.ShowDialog() == DialogResult.OK )
            {
                // A fresh file object is loaded so that nothing from the previous file carries
                // over.
                _cdf = new Ralronix.CLR.Core.CalDriveFile();
                _cdf.Load(openFileDialog1.FileName);

                // Only the first entry is checked. In flying mode a leading trihedral is removed;
                // otherwise a blank trihedral is inserted at index 0 if the file does not start
                // with one.
                if (_cdf.Measurements.Count > 0)
                {
                    if (_isFlyingBallBar && _cdf.Measurements[0].TargetType == TargetType.Tri)
                    {
                        _cdf.Measurements.RemoveAt(0);
                    }
                    else if (!_isFlyingBallBar && _cdf.Measurements[0].TargetType != TargetType.Tri)
                    {
                        CalDriveFileMeasurement tri = new CalDriveFileMeasurement();
                        tri.TargetType = TargetType.Tri;
                        tri.TargetName = "Tri";
                        _cdf.Measurements.Insert(0, tri);
                    }
                }
                // The list is rebuilt from Measurements after the adjustment above, so item order
                // matches the file.
                ClearTargetList();
                foreach (CalDriveFileMeasurement cdfm in _cdf.Measurements)
                {
                    ListViewItem lvi = new ListViewItem(cdfm.TargetName);
                    lvi.Tag = cdfm;
                    listView1.Items.Add(lvi);
                }
            }
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            // Repeats the default extension that InitializeComponent also sets.
            saveFileDialog1.DefaultExt = "mvcmp";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                _cdf.Save(saveFileDialog1.FileName);
            }
        }

        private void buttonProperties_Click(object sender, EventArgs e)
        {
            if (this.Connected && listView1.SelectedItems.Count > 0)
            {
                ListViewItem item = listView1.SelectedItems[0];
                CalDriveFileMeasurement cdfm = item.Tag as CalDriveFileMeasurement;
                // The dialog receives the same measurement object held in _cdf, so any edits it
                // makes reach the exported file.
                CalDriveFileMeasurementForm frm = new CalDriveFileMeasurementForm(cdfm, this.Controller.Session.Prefs.DisplayFormat);
                frm.ShowDialog(this);
            }
        }

        private void ClearTargetList()
        {
            listView1.Items.Clear();
        }

        private void listView1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            CalDriveFileMeasurement item = listView1.Items[e.Index].Tag as CalDriveFileMeasurement;
            // Blocks user toggling: an item cannot be checked until its measurement is complete,
            // and a checked item cannot be unchecked. Setting item.Checked in the event handlers
            // also raises this event, which is why MeasurementComplete is set before item.Checked
            // there.
            if ( !item.MeasurementComplete || e.CurrentValue == CheckState.Checked )
            {
                e.NewValue = e.CurrentValue;
            }
        }

        protected override void OnControllerConnect()
        {
            base.OnControllerConnect();
            // These subscriptions are paired with the removals in OnControllerDisconnect.
            _controller.OnMeasuredToolingBall += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredToolingBall);
            _controller.OnMeasuredTrihedral += new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(_controller_OnMeasuredTrihedral);
        }

        private void _controller_OnMeasuredToolingBall(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
        {
            // Controller events may arrive off the UI thread. The call is re-posted with the same
            // arguments through BeginInvoke and handled again on the UI thread.
            if (this.InvokeRequired)
            {
                EventHandler<ClrEventArgsTxn<TxnClrMeasure>> handler = new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredToolingBall);
                object[] args = new object[] { sender, e };
                this.BeginInvoke(handler, args);
                return;
            }
            bool success = false;
            // A result is accepted only with a selected item, a successful transaction and a
            // quality of at least 50.
            if (listView1.SelectedItems.Count > 0 && e.Success && e.Txn.Quality >= 50)
            {
                success = true;
                ListViewItem item = listView1.SelectedItems[0];
                CalDriveFileMeasurement cdfm = item.Tag as CalDriveFileMeasurement;
                cdfm.Az = e.Txn.Az1;
                cdfm.El = e.Txn.El1;
                cdfm.Range = e.Txn.Range1;
                cdfm.Confidence = e.Txn.Quality;
                Ralronix.CLR.MathLibCS.AsiPoint3D p3 = cdfm.AER.ToAsiPoint3D();
                // The measured point is mapped back to nominal coordinates with the trihedral
                // transform, so Move To's Multiply can return to it.
                Ralronix.CLR.MathLibCS.AsiPoint3D nomPt = _transform.InverseMultiply(p3);
                cdfm.PointNom = nomPt;

                cdfm.MeasurementComplete = true;
                // Uses the head temperature from the most recent environment reading, or 24 when
                // there is none, passed through CelsiusToFahrenheit.
                cdfm.Temperature = DisplayFormat.CelsiusToFahrenheit(_controller.Session.MostRecentEnvironment != null ? _controller.Session.MostRecentEnvironment.TemperatureHead : 24);
                item.Checked = true;

                // Selects the first incomplete target in list order so that the next Measure acts
                // on it. If every target is complete, nothing stays selected.
                listView1.SelectedItems.Clear();
                foreach (ListViewItem lvi in listView1.Items)
                {
                    cdfm = lvi.Tag as CalDriveFileMeasurement;
                    if (!cdfm.MeasurementComplete)
                    {
                        listView1.Focus();
                        lvi.Selected = true;
                        break;
                    }
                }

                SystemSounds.Exclamation.Play();
            }
            if (!success)
            {
                // When the transaction succeeded but the quality was too low, or nothing was
                // selected, the quality value is looked up as an error code; otherwise the
                // transaction's error text is shown.
                string msg = string.Format( ClrUI.GetLocalStr("FailedToMeasureTbBecause"), 
                    e.Success ? ClrController.ErrorLookup((ClrError)(int)e.Txn.Quality) :
                    e.Error.ErrorString);
                MessageBox.Show(msg, ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // OnMeasuredTrihedral
        private void _controller_OnMeasuredTrihedral(object sender, ClrEventArgsTxn<TxnClrMeasureTrihedral> e)
        {
            // Same marshalling to the UI thread as the tooling-ball handler.
            if (this.InvokeRequired)
            {
                EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>> handler = new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(_controller_OnMeasuredTrihedral);
                object[] args = new object[] { sender, e };
                this.BeginInvoke(handler, args);
                return;
            }
            bool success = false;
            // The trihedral needs a quality strictly above 50.
            if (listView1.SelectedItems.Count > 0 && e.Success && e.Txn.Quality > 50.0)
            {
                success = true;
                // The trihedral's reference number is stored on the drive file itself.
                _cdf.Tag = e.Txn.ReferenceNumber;
                ListViewItem item = listView1.SelectedItems[0];
                CalDriveFileMeasurement cdfm = item.Tag as CalDriveFileMeasurement;
                cdfm.Az = e.Txn.Az;
                cdfm.El = e.Txn.El;
                cdfm.Range = e.Txn.Range;
                cdfm.Temperature = DisplayFormat.CelsiusToFahrenheit(_controller.Session.MostRecentEnvironment != null ? _controller.Session.MostRecentEnvironment.TemperatureHead : 24);

                Ralronix.CLR.MathLibCS.AzElRange aer = new Ralronix.CLR.MathLibCS.AzElRange(cdfm.Az, cdfm.El, cdfm.Range);
                Ralronix.CLR.MathLibCS.AsiPoint3D p3 = aer.ToAsiPoint3D();

                // The trihedral's position in XYZ, together with its alpha, beta and gamma angles,
                // sets the transform saved in the file and the form's own copy used by Move To and
                // the tooling-ball handler.
                _cdf.Transform.SetTransform(
                    p3.X, p3.Y, p3.Z, e.Txn.Alpha, e.Txn.Beta, e.Txn.Gamma);
                _transform.SetTransform(p3.X, p3.Y, p3.Z, e.Txn.Alpha, e.Txn.Beta, e.Txn.Gamma);

                // Enables Move To from this point on.
                _bTransValid = true;
                cdfm.Confidence = e.Txn.Quality;
                cdfm.MeasurementComplete = true;
                item.Checked = true;

                listView1.SelectedItems.Clear();

                foreach (ListViewItem lvi in listView1.Items)
                {
                    cdfm = lvi.Tag as CalDriveFileMeasurement;
                    if (!cdfm.MeasurementComplete)
                    {
                        listView1.Focus();
                        lvi.Selected = true;
                        break;
                    }
                }
                SystemSounds.Exclamation.Play();
            }
            if (!success)
            {                
                // A successful transaction with low quality gets a fixed failure text instead of
                // an error lookup.
                string msg = string.Format(ClrUI.GetLocalStr("FailedToMeasureTriBecause"), (e.Success) ? ClrUI.GetLocalStr("TrihedralMeasurementFailure") : e.Error.ErrorString);
                MessageBox.Show(msg, ClrUI.GetLocalStr("CLRError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnControllerDisconnect()
        {
            base.OnControllerDisconnect();
            // Removal works with new delegate instances because delegates compare equal when their
            // target and method match.
            _controller.OnMeasuredToolingBall -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredToolingBall);
            _controller.OnMeasuredTrihedral -= new EventHandler<ClrEventArgsTxn<TxnClrMeasureTrihedral>>(_controller_OnMeasuredTrihedral);
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context menu runs the same path as the Properties button.
            buttonProperties_Click(sender, e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container owns the context menu strip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonProperties = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonMeasure = new System.Windows.Forms.Button();
            this.buttonMoveTo = new System.Windows.Forms.Button();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonProperties
            // 
            this.buttonProperties.Location = new System.Drawing.Point(141, 234);
            this.buttonProperties.Name = "buttonProperties";
            this.buttonProperties.Size = new System.Drawing.Size(70, 25);
            this.buttonProperties.TabIndex = 7;
            this.buttonProperties.Text = "Properties";
            this.buttonProperties.UseVisualStyleBackColor = true;
            this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(141, 197);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(70, 25);
            this.buttonExport.TabIndex = 6;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.Location = new System.Drawing.Point(141, 171);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new System.Drawing.Size(70, 25);
            this.buttonImport.TabIndex = 5;
            this.buttonImport.Text = "Import";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonMeasure
            // 
            this.buttonMeasure.Location = new System.Drawing.Point(141, 11);
            this.buttonMeasure.Name = "buttonMeasure";
            this.buttonMeasure.Size = new System.Drawing.Size(70, 25);
            this.buttonMeasure.TabIndex = 1;
            this.buttonMeasure.Text = "Measure";
            this.buttonMeasure.UseVisualStyleBackColor = true;
            this.buttonMeasure.Click += new System.EventHandler(this.buttonMeasure_Click);
            // 
            // buttonMoveTo
            // 
            this.buttonMoveTo.Location = new System.Drawing.Point(141, 39);
            this.buttonMoveTo.Name = "buttonMoveTo";
            this.buttonMoveTo.Size = new System.Drawing.Size(70, 25);
            this.buttonMoveTo.TabIndex = 2;
            this.buttonMoveTo.Text = "Move To";
            this.buttonMoveTo.UseVisualStyleBackColor = true;
            this.buttonMoveTo.Click += new System.EventHandler(this.buttonMoveTo_Click);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(141, 101);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(70, 20);
            this.numericUpDown1.TabIndex = 3;
            this.numericUpDown1.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(141, 83);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Number of TBs";
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(10, 10);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(124, 247);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView1_ItemCheck);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 120;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.propertiesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(135, 26);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // buttonCreate
            // 
            this.buttonCreate.Location = new System.Drawing.Point(141, 124);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(70, 25);
            this.buttonCreate.TabIndex = 4;
            this.buttonCreate.Text = "Create";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "mvcmp";
            this.openFileDialog1.Filter = "Drive Files|*.mvcmp|All files|*.*";
            this.openFileDialog1.Title = "Import Drive File";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "mvcmp";
            this.saveFileDialog1.Filter = "Drive Files|*.mvcmp|All files|*.*";
            this.saveFileDialog1.Title = "Export Drive File";
            // 
            // CreateDriveFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(227, 266);
            this.ControlBox = true;
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.buttonMoveTo);
            this.Controls.Add(this.buttonMeasure);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonProperties);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(233, 298);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(233, 298);
            this.Name = "CreateDriveFileForm";
            this.ShowInTaskbar = false;
            this.Text = "Create Drive File";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
