/*
 * Pages of the calibration wizard, each a CalCtrl whose CalData is one section of the calibration
 * data, cast by each page to its own section type. The settings page loads its fields from its
 * section each time it is shown and writes them back only when committed. The measurements page
 * adds each chosen drive file straight into its section as a view. The calculation page fetches
 * the instrument's compensation configuration on connect, runs the calculation and sends the
 * result back. Apply requires the Calculation section's IsReadOnly, which a successful Calculate
 * sets.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrSoftware;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Calibration page of a section that the user confirms: committing it (Next) marks the
    /// section complete.
    /// </summary>
    internal class CalSectionCtrl : CalCtrl
    {
        private string _strDescription;

        public CalSectionCtrl(string strDescription)
        {
            _strDescription = strDescription;
        }

        public override string Description
        {
            get { return _strDescription; }
        }

        /// <summary>
        /// The form passes true only when Next moves on, so Prev or a click in the tree leaves the
        /// section's flag as it was.
        /// </summary>
        public override void OnDeactivated(bool bCommit)
        {
            if (bCommit)
                CalData.IsReadOnly = true;
        }
    }

    /// <summary>Calibration settings: kind of calibration and the files it writes.</summary>
    internal class CalSettingsCtrl : CalCtrl
    {
        private ComboBox cboType = new ComboBox();
        private TextBox txtParametersFile = new TextBox();
        private TextBox txtB89LogFile = new TextBox();
        private TextBox txtB89ReferenceLength = new TextBox();

        public CalSettingsCtrl()
        {
            cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the CalType values themselves, so OnActivating can select by value and
            // OnDeactivating can cast SelectedItem straight back.
            cboType.Items.AddRange(new object[] { CalType.Quick, CalType.Angle, CalType.FactoryAngle, CalType.DataCollection, CalType.B89Verifiction });
            AddRow(0, "Calibration type", cboType);
            AddRow(1, "Parameters file", txtParametersFile);
            AddRow(2, "B89 log file", txtB89LogFile);
            AddRow(3, "B89 reference length (m)", txtB89ReferenceLength);
        }

        /// <summary>
        /// Rows sit 30 px apart, and the label is 3 px lower so its text lines up with the
        /// control's; row 2, for example, puts the label at y 63 and the control at y 60, with the
        /// label 140 px wide and the control starting at x 145.
        /// </summary>
        private void AddRow(int nRow, string strLabel, Control ctrl)
        {
            Label lbl = new Label();
            lbl.Text = strLabel;
            lbl.SetBounds(0, 3 + nRow * 30, 140, 20);
            ctrl.SetBounds(145, nRow * 30, 250, 20);
            Controls.Add(lbl);
            Controls.Add(ctrl);
        }

        private CalSettingsData Settings
        {
            get { return (CalSettingsData)CalData; }
        }

        public override string Description
        {
            get { return "Choose the kind of calibration and the files it writes."; }
        }

        /// <summary>
        /// Runs on every activation, so edits made before leaving the page without committing are
        /// replaced by the section's stored values.
        /// </summary>
        public override void OnActivating()
        {
            base.OnActivating();
            cboType.SelectedItem = Settings.CalibrationType;
            txtParametersFile.Text = Settings.ParametersFile;
            txtB89LogFile.Text = Settings.B89LogFile;
            txtB89ReferenceLength.Text = Settings.B89ReferenceLength.ToString();
        }

        public override bool OnDeactivating(bool bCommitting)
        {
            // Leaving without committing is always allowed and stores nothing.
            if (!bCommitting)
                return true;
            double rLength;
            // Double.TryParse without a culture uses the current culture's number format; an empty
            // B89 log file is accepted.
            if (!Double.TryParse(txtB89ReferenceLength.Text, out rLength) || txtParametersFile.Text.Length == 0)
            {
                MessageBox.Show(this, "Enter a parameters file and a B89 reference length.", "Calibration");
                // Returning false makes the form keep this page shown.
                return false;
            }
            Settings.CalibrationType = (CalType)cboType.SelectedItem;
            Settings.ParametersFile = txtParametersFile.Text;
            Settings.B89LogFile = txtB89LogFile.Text;
            Settings.B89ReferenceLength = rLength;
            // The fields are written into the section before it is marked read-only.
            Settings.IsReadOnly = true;
            return true;
        }
    }

    /// <summary>
    /// Calibration measurements: the measured drive files (.mvcmp, from Create Drive File) of the
    /// inner views, the near view and the flying ball bar views.
    /// </summary>
    internal class CalMeasurementsCtrl : CalCtrl
    {
        private ListBox lstViews = new ListBox();
        private Button btnInner = new Button();
        private Button btnOuter = new Button();
        private Button btnFBB = new Button();
        private OpenFileDialog dlgOpen = new OpenFileDialog();

        public CalMeasurementsCtrl()
        {
            lstViews.SetBounds(0, 0, 395, 230);
            btnInner.SetBounds(0, 240, 125, 23);
            btnInner.Text = "Add View...";
            btnInner.Click += new EventHandler(btnInner_Click);
            btnOuter.SetBounds(130, 240, 125, 23);
            btnOuter.Text = "Set Near View...";
            btnOuter.Click += new EventHandler(btnOuter_Click);
            btnFBB.SetBounds(260, 240, 125, 23);
            btnFBB.Text = "Add FBB View...";
            btnFBB.Click += new EventHandler(btnFBB_Click);
            dlgOpen.Filter = "Drive files (*.mvcmp)|*.mvcmp|All files (*.*)|*.*";
            Controls.AddRange(new Control[] { lstViews, btnInner, btnOuter, btnFBB });
        }

        private CalMeasurementsData Measurements
        {
            get { return (CalMeasurementsData)CalData; }
        }

        public override string Description
        {
            get { return "Add the measured drive file of each view."; }
        }

        /// <summary>
        /// Returns null when the dialog is cancelled; the callers then add nothing.
        /// </summary>
        private CalDriveFile OpenDriveFile()
        {
            if (dlgOpen.ShowDialog(this) != DialogResult.OK)
                return null;
            CalDriveFile cdf = new CalDriveFile();
            cdf.Load(dlgOpen.FileName);
            return cdf;
        }

        private void btnInner_Click(object sender, EventArgs e)
        {
            CalDriveFile cdf = OpenDriveFile();
            if (cdf == null)
                return;
            CalMeasView view = new CalMeasView();
            // dlgOpen.FileName still holds the file OpenDriveFile just loaded, so the view is
            // named after it, e.g. "run1" for run1.mvcmp.
            view.Name = Path.GetFileNameWithoutExtension(dlgOpen.FileName);
            view.Targets = cdf;
            Measurements.InnerViews.Add(view);
            // The list only shows labels; the views themselves live in the Measurements section.
            lstViews.Items.Add("View " + view.Name);
        }

        private void btnOuter_Click(object sender, EventArgs e)
        {
            CalDriveFile cdf = OpenDriveFile();
            if (cdf == null)
                return;
            // A new CalMeasViewOuter replaces any earlier near view in the section.
            Measurements.OuterView = new CalMeasViewOuter();
            Measurements.OuterView.Targets = cdf;
            lstViews.Items.Add("Near view " + Path.GetFileNameWithoutExtension(dlgOpen.FileName));
        }

        private void btnFBB_Click(object sender, EventArgs e)
        {
            CalDriveFile cdf = OpenDriveFile();
            if (cdf == null)
                return;
            CalMeasView view = new CalMeasView();
            view.Name = Path.GetFileNameWithoutExtension(dlgOpen.FileName);
            view.Targets = cdf;
            Measurements.FBBViews.Add(view);
            lstViews.Items.Add("FBB view " + view.Name);
        }

        public override void OnDeactivated(bool bCommit)
        {
            // The section is read-only only with at least one inner view; with none a commit sets
            // it to false, even if a near view or FBB views were added.
            if (bCommit)
                Measurements.IsReadOnly = Measurements.InnerViews.Count > 0;
        }
    }

    /// <summary>
    /// Calibration calculation: computes the compensation once every section is complete,
    /// writes the B89 log and puts the result into the compensation configuration.
    /// </summary>
    internal class CalCalculationCtrl : CalCtrl
    {
        private Button btnCalculate = new Button();
        private Button btnB89 = new Button();
        private Button btnApply = new Button();
        private TextBox txtResult = new TextBox();

        public CalCalculationCtrl()
        {
            btnCalculate.SetBounds(0, 0, 125, 23);
            btnCalculate.Text = "Calculate";
            btnCalculate.Click += new EventHandler(btnCalculate_Click);
            btnB89.SetBounds(130, 0, 125, 23);
            btnB89.Text = "Write B89 Log";
            btnB89.Click += new EventHandler(btnB89_Click);
            btnApply.SetBounds(260, 0, 125, 23);
            btnApply.Text = "Apply";
            btnApply.Click += new EventHandler(btnApply_Click);
            txtResult.Multiline = true;
            txtResult.ReadOnly = true;
            txtResult.SetBounds(0, 30, 395, 200);
            Controls.AddRange(new Control[] { btnCalculate, btnB89, btnApply, txtResult });
        }

        private CalCalculationData Calculation
        {
            get { return (CalCalculationData)CalData; }
        }

        public override string Description
        {
            get { return "Compute the compensation from the measurements."; }
        }

        /// <summary>
        /// Reads the instrument's compensation (OnConfiguration), which the calculation compares
        /// with and Apply updates. Not connected, the measurements keep the one they have.
        /// </summary>
        public override void OnControllerConnect()
        {
            base.OnControllerConnect();
            // The handler is attached before the request, so the reply cannot arrive with no
            // handler subscribed.
            Controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);
            if (Connected)
                _nIDWaiting = Controller.GetConfig(ConfigType.Compensation, true);
        }

        public override void OnControllerDisconnect()
        {
            base.OnControllerDisconnect();
            // Removing a new delegate on the same method and instance detaches the handler added
            // in OnControllerConnect.
            Controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<TxnClrConfiguration>>(OnConfiguration);
        }

        private void OnConfiguration(object sender, ClrEventArgsTxn<TxnClrConfiguration> e)
        {
            // Only the reply to the request whose ID GetConfig returned is taken, so other
            // configuration replies are ignored; the result goes into the Measurements section,
            // where Apply later reads it.
            if (_nIDWaiting == e.TransID && e.Success)
                Calculation.ParentData.Measurements.CompensationCfg = (CfgCompensation)e.Txn.ConfigData;
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            if (!Calculation.ReadyForCalcs)
            {
                txtResult.Text = "Complete every section first.";
                return;
            }
            try
            {
                // A status of 0 means success; any other value is shown to the user as it is.
                int nResult = Calculation.PerformCalcs(false);
                if (nResult == 0)
                {
                    // Apply checks this flag, so it stays blocked until a calculation succeeds.
                    Calculation.IsReadOnly = true;
                    txtResult.Text = String.Format("Calculation done. Confidence: {0}", Calculation.CompOut.m_nConf);
                }
                else
                {
                    txtResult.Text = String.Format("Calculation failed with status {0}.", nResult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the calculation are shown in the result box instead of leaving
                // the click handler.
                txtResult.Text = ex.Message;
            }
        }

        private void btnB89_Click(object sender, EventArgs e)
        {
            Calculation.CalcB89();
            // The path shown is the one the settings page stored.
            txtResult.Text = "B89 log written to " + Calculation.ParentData.Settings.B89LogFile;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            if (!Calculation.IsReadOnly)
            {
                txtResult.Text = "Calculate first.";
                return;
            }
            // The compensation configuration sent next is the same object that OnConfiguration
            // filled from the instrument.
            Calculation.SetCfgValues();
            // Without a connection nothing is sent, and the message below is still shown.
            if (Connected)
                Controller.SetConfig(Calculation.ParentData.Measurements.CompensationCfg, false);
            txtResult.Text = "The compensation configuration is updated.";
        }
    }
}
