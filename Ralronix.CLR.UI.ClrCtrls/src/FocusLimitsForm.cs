/*
 * Every request to the instrument returns a transaction ID that is kept in _nIDWaiting, and
 * OnFocusLimits applies only the answer carrying that ID. The answer event is hooked while a
 * controller is attached and unhooked when it goes. Connecting enables the controls and asks for
 * the limits at once. Dragging a marker only relabels the limits; nothing reaches the instrument
 * until Set Limits.
 */
using System;
using System.Windows.Forms;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Reads the instrument's focus limits when connected, shows them on a FocusLimitsCtrl whose
    /// two markers are dragged to new limits, and sends them with Set Limits. Both requests are
    /// answered by OnFocusLimits with the limits the instrument holds.
    /// </summary>
    internal class FocusLimitsForm : CLRFormBase
    {
        private FocusLimitsCtrl focusLimitsCtrl;
        private System.Windows.Forms.Label lblLimits;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnGet;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.Button btnClose;

        public FocusLimitsForm()
        {
            InitializeComponent();
            // The scale uses the default range until the instrument's own limits arrive.
            focusLimitsCtrl.MaxExtent = AutoFocusInfo.AF_MAX_RANGE;
        }

        protected override void OnControllerConnect()
        {
            base.OnControllerConnect();
            _controller.OnFocusLimits += new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(OnFocusLimits);
        }

        protected override void OnControllerDisconnect()
        {
            base.OnControllerDisconnect();
            _controller.OnFocusLimits -= new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(OnFocusLimits);
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            EnableAllControls(true);
            GetLimits();
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            EnableAllControls(false);
            lblStatus.Text = GetLocalStr("Disconnected");
        }

        private void GetLimits()
        {
            // A negative result means no request was sent, and it is the ClrError code shown in
            // the status line.
            _nIDWaiting = _controller.GetFocusLimits();
            if (_nIDWaiting < 0)
                lblStatus.Text = ClrController.ErrorLookup((ClrError)_nIDWaiting);
        }

        private void OnFocusLimits(object sender, ClrEventArgsTxn<TxnClrFocusLimits> e)
        {
            if (InvokeRequired)
            {
                // The answer may be raised on another thread, so it is passed to the UI thread
                // before any control is touched.
                BeginInvoke(new EventHandler<ClrEventArgsTxn<TxnClrFocusLimits>>(OnFocusLimits), sender, e);
                return;
            }
            // Only the latest request counts: after Get and then Set in quick order, _nIDWaiting
            // holds the Set's ID, so the Get's answer is dropped.
            if (e.TransID != _nIDWaiting)
                return;

            _nIDWaiting = -1;
            // The scale is widened before the markers are placed, so it already reaches the far
            // limit. For example, a MaxLimit of 61.2 rounds up to 62, and the larger of 62 and
            // AF_MAX_RANGE is used.
            if (e.Success)
            {
                // The scale reaches at least to the instrument's far limit.
                focusLimitsCtrl.MaxExtent = Math.Max(AutoFocusInfo.AF_MAX_RANGE, Math.Ceiling(e.Txn.MaxLimit));
                focusLimitsCtrl.Limit1 = e.Txn.MinLimit;
                focusLimitsCtrl.Limit2 = e.Txn.MaxLimit;
                ShowLimits(e.Txn.MinLimit, e.Txn.MaxLimit);
                lblStatus.Text = "";
            }
            else
            {
                lblStatus.Text = e.Error.ErrorString;
            }
        }

        private void ShowLimits(double rMin, double rMax)
        {
            // Without a session there is no display format, so the label stays unchanged.
            if (_session == null)
                return;
            DisplayFormat fmt = _session.Prefs.DisplayFormat;
            lblLimits.Text = String.Format("Min {0} {2}    Max {1} {2}",
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(rMin)),
                fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(rMax)),
                fmt.LinearUnitsSuffix);
        }

        private void focusLimitsCtrl_OnFocusLimitChanged(object sender, FocusLimitEventArgs e)
        {
            ShowLimits(e.Min, e.Max);
        }

        private void btnGet_Click(object sender, EventArgs e)
        {
            GetLimits();
        }

        private void btnSet_Click(object sender, EventArgs e)
        {
            // The markers can cross, so they are sorted: Limit1 40 and Limit2 10 are sent as 10
            // and 40.
            _nIDWaiting = _controller.SetFocusLimits(Math.Min(focusLimitsCtrl.Limit1, focusLimitsCtrl.Limit2),
                Math.Max(focusLimitsCtrl.Limit1, focusLimitsCtrl.Limit2));
            if (_nIDWaiting < 0)
                lblStatus.Text = ClrController.ErrorLookup((ClrError)_nIDWaiting);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.focusLimitsCtrl = new Ralronix.CLR.UI.ClrCtrls.FocusLimitsCtrl();
            this.lblLimits = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnGet = new System.Windows.Forms.Button();
            this.btnSet = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // focusLimitsCtrl
            // 
            this.focusLimitsCtrl.Location = new System.Drawing.Point(12, 12);
            this.focusLimitsCtrl.Name = "focusLimitsCtrl";
            this.focusLimitsCtrl.NumTicks = 13;
            this.focusLimitsCtrl.Size = new System.Drawing.Size(384, 64);
            this.focusLimitsCtrl.TabIndex = 0;
            this.focusLimitsCtrl.OnFocusLimitChanged += new System.EventHandler<Ralronix.CLR.UI.ClrCtrls.FocusLimitEventArgs>(this.focusLimitsCtrl_OnFocusLimitChanged);
            // 
            // lblLimits
            // 
            this.lblLimits.AutoSize = true;
            this.lblLimits.Location = new System.Drawing.Point(12, 84);
            this.lblLimits.Name = "lblLimits";
            this.lblLimits.Size = new System.Drawing.Size(0, 13);
            this.lblLimits.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 104);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(384, 13);
            this.lblStatus.TabIndex = 2;
            // 
            // btnGet
            // 
            this.btnGet.Location = new System.Drawing.Point(159, 126);
            this.btnGet.Name = "btnGet";
            this.btnGet.Size = new System.Drawing.Size(75, 23);
            this.btnGet.TabIndex = 3;
            this.btnGet.Text = "Get Limits";
            this.btnGet.UseVisualStyleBackColor = true;
            this.btnGet.Click += new System.EventHandler(this.btnGet_Click);
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(240, 126);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(75, 23);
            this.btnSet.TabIndex = 4;
            this.btnSet.Text = "Set Limits";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(321, 126);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FocusLimitsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(408, 161);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.btnGet);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblLimits);
            this.Controls.Add(this.focusLimitsCtrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FocusLimitsForm";
            this.ShowInTaskbar = false;
            this.Text = "Focus Limits";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
