/*
 * Builds a two-column table of labelled text boxes for one drive-file measurement, converting
 * stored lengths and angles into the user's units for display. Only the editable rows keep their
 * text boxes in fields; the read-only rows are never read back. On OK every editable box is parsed
 * and converted back to stored units before anything is assigned, so a bad entry changes nothing.
 * The dialog then stays open and shows the parse message.
 */
using System;
using System.Windows.Forms;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Shows one target of a drive file and edits it in place: name, search radius, az/el/range
    /// (in user units) and temperature. OK writes the edits to the given measurement, the one
    /// held by the drive file, so that an export saves them; Cancel leaves it as it was.
    /// </summary>
    internal class CalDriveFileMeasurementForm : Form
    {
        private CalDriveFileMeasurement _cdfm;
        private DisplayFormat _fmt;
        private TableLayoutPanel _table;
        private TextBox txtName;
        private TextBox txtSearchRadius;
        private TextBox txtAz;
        private TextBox txtEl;
        private TextBox txtRange;
        private TextBox txtTemperature;
        private Button btnOK;
        private Button btnCancel;

        public CalDriveFileMeasurementForm(CalDriveFileMeasurement cdfm, DisplayFormat fmt)
        {
            _cdfm = cdfm;
            _fmt = fmt;
            // Must run before any AddRow call, because AddRow adds controls to _table, which is
            // created here.
            InitializeComponent();

            // Rows appear in call order; with two columns, each label and text box pair fills one
            // row.
            txtName = AddRow("Name", cdfm.TargetName, false);
            AddRow("Type", cdfm.TargetType.ToString(), true);
            txtSearchRadius = AddRow("Search radius (" + fmt.LinearUnitsSuffix + ")", fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.SearchRadius)), false);
            txtAz = AddRow("Azimuth (" + fmt.AngularUnitsSuffix + ")", fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(cdfm.Az)), false);
            txtEl = AddRow("Elevation (" + fmt.AngularUnitsSuffix + ")", fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(cdfm.El)), false);
            txtRange = AddRow("Range (" + fmt.LinearUnitsSuffix + ")", fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.Range)), false);
            AddRow("X, Y, Z (" + fmt.LinearUnitsSuffix + ")", String.Format("{0}, {1}, {2}",
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.X)),
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.Y)),
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.Z))), true);
            AddRow("Nominal X, Y, Z (" + fmt.LinearUnitsSuffix + ")", cdfm.PointNom == null ? "" : String.Format("{0}, {1}, {2}",
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.PointNom.X)),
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.PointNom.Y)),
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(cdfm.PointNom.Z))), true);
            // Temperature is shown and parsed as a plain number, with no unit conversion, unlike
            // the length and angle rows.
            txtTemperature = AddRow("Temperature (F)", cdfm.Temperature.ToString("F2"), false);
            AddRow("Confidence", cdfm.Confidence.ToString(), true);
            AddRow("Measured", cdfm.MeasurementComplete.ToString(), true);
            Text = cdfm.TargetName;
        }

        /// <summary>
        /// The returned box lets btnOK_Click read an editable row back; callers adding read-only
        /// rows discard it.
        /// </summary>
        private TextBox AddRow(string strLabel, string strValue, bool bReadOnly)
        {
            Label lbl = new Label();
            lbl.Text = strLabel;
            lbl.AutoSize = true;
            lbl.Anchor = AnchorStyles.Left;
            TextBox txt = new TextBox();
            txt.Text = strValue;
            txt.ReadOnly = bReadOnly;
            txt.Dock = DockStyle.Fill;
            _table.Controls.Add(lbl);
            _table.Controls.Add(txt);
            return txt;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Every value is parsed before any field is assigned, so a FormatException leaves
                // the measurement exactly as it was.
                double rSearchRadius = _fmt.UserUnitsToLinearUnits(Double.Parse(txtSearchRadius.Text));
                double rAz = _fmt.UserUnitsToAngularUnits(Double.Parse(txtAz.Text));
                double rEl = _fmt.UserUnitsToAngularUnits(Double.Parse(txtEl.Text));
                double rRange = _fmt.UserUnitsToLinearUnits(Double.Parse(txtRange.Text));
                double rTemperature = Double.Parse(txtTemperature.Text);

                _cdfm.TargetName = txtName.Text;
                _cdfm.SearchRadius = rSearchRadius;
                _cdfm.Az = rAz;
                _cdfm.El = rEl;
                _cdfm.Range = rRange;
                _cdfm.Temperature = rTemperature;
                // btnOK has no DialogResult of its own, so the dialog closes with OK only on this
                // path, after every parse has succeeded.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (FormatException ex)
            {
                // The form stays open after the message, so the user can correct the entry and
                // press OK again.
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Enter runs btnOK_Click through AcceptButton, so it goes through the same parsing. Escape
        /// maps to btnCancel, whose DialogResult closes the form without any handler.
        /// </summary>
        private void InitializeComponent()
        {
            this._table = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _table
            // 
            this._table.ColumnCount = 2;
            this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this._table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._table.Location = new System.Drawing.Point(12, 12);
            this._table.Name = "_table";
            this._table.Size = new System.Drawing.Size(400, 300);
            this._table.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(256, 322);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(337, 322);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // CalDriveFileMeasurementForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 357);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this._table);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalDriveFileMeasurementForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
