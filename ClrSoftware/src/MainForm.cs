/*
 * Runs the interactive program window. The constructor builds the menus, status bar and chart in
 * code, and once the form is shown it opens the auto-connect dialog if a default system is set.
 * While a controller is attached, the session's transactions are hooked so chart payloads reach
 * the chart, and connect and disconnect updates keep the connection label and the Disconnect item
 * in step. Menu items open the instrument and calibration dialogs through OpenDialog, which hands
 * each one this window's UI and controller. The Self Test item starts a test or stops the one
 * running; its status events update the status bar and write an HTML log when the test finishes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ralronix.CLR.Comm;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrCtrls;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// Main window of the laser radar program: connects through the auto-connect dialog when
    /// shown, opens each instrument dialog from its menu, charts the data the instrument sends
    /// and runs the self test, whose results go to SelfTest.html in the log directory.
    /// </summary>
    internal class MainForm : CLRFormBase
    {
        private MenuStrip menuStrip;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblConnection;
        private ToolStripStatusLabel lblUnits;
        private ToolStripStatusLabel lblStatus;
        private ToolStripMenuItem mnuDisconnect;
        private ToolStripMenuItem mnuChart;
        private ChartCtrl chartCtrl;
        /// <summary>
        /// Holds the latest self test started, so a second click on Self Test stops it while it
        /// runs instead of starting another.
        /// </summary>
        private SelfTest _selfTest;

        public MainForm()
        {
            InitializeComponent();
        }

        #region Connection

        protected override void OnControllerConnect()
        {
            base.OnControllerConnect();
            // OnControllerDisconnect removes this handler with an equal new delegate, which C#
            // matches by target and method, so the subscription lasts only while a controller is
            // attached.
            _session.OnReceivedTransaction += new EventHandler<TxnEventArgs>(Session_OnReceivedTransaction);
        }

        protected override void OnControllerDisconnect()
        {
            base.OnControllerDisconnect();
            _session.OnReceivedTransaction -= new EventHandler<TxnEventArgs>(Session_OnReceivedTransaction);
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            lblConnection.Text = String.Format("{0} {1} ({2})", GetLocalStr("Connected"),
                _session.Connection.ConnectedHostName, _session.Connection.ConnectedEndPoint);
            mnuDisconnect.Enabled = true;
        }

        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            lblConnection.Text = GetLocalStr("Disconnected");
            mnuDisconnect.Enabled = false;
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Opens the auto-connect dialog as soon as the window first appears, just as the
            // Connect menu item does.
            mnuConnect_Click(sender, e);
        }

        private void mnuConnect_Click(object sender, EventArgs e)
        {
            // With DefaultCLRSystem empty nothing opens; Program sets it when it gets a single
            // host:port argument.
            if (_session.Prefs.DefaultCLRSystem.Length > 0)
                OpenDialog(new AutoconnectForm(), true);
        }

        private void mnuDisconnect_Click(object sender, EventArgs e)
        {
            _session.Connection.Disconnect();
        }

        #endregion

        #region Dialogs

        /// <summary>Gives the dialog this program's UI and controller, then shows it.</summary>
        private void OpenDialog(CLRFormBase form, bool bModal)
        {
            form.UI = UI;
            form.Controller = _controller;
            // A modal dialog is finished once ShowDialog returns, so it is disposed here; a
            // modeless one stays open, owned by this window.
            if (bModal)
            {
                form.ShowDialog(this);
                form.Dispose();
            }
            else
            {
                form.Show(this);
            }
        }

        private void mnuBeamPosition_Click(object sender, EventArgs e)
        {
            OpenDialog(new BeamPositionForm(), false);
        }

        private void mnuFocusLimits_Click(object sender, EventArgs e)
        {
            OpenDialog(new FocusLimitsForm(), false);
        }

        private void mnuVideo_Click(object sender, EventArgs e)
        {
            // The video form takes the controller through its constructor and is not given this
            // window's UI.
            new VideoAccessForm(_controller).Show(this);
        }

        private void mnuCreateDriveFile_Click(object sender, EventArgs e)
        {
            OpenDialog(new CreateDriveFileForm(false, Compensation.Unknown), false);
        }

        private void mnuFlyingBallBarDriveFile_Click(object sender, EventArgs e)
        {
            OpenDialog(new CreateDriveFileForm(true, Compensation.Unknown), false);
        }

        private void mnuCalibration_Click(object sender, EventArgs e)
        {
            OpenDialog(new CalibrationForm(), true);
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            OpenDialog(new AboutForm(), true);
        }

        private void mnuChart_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled Checked when Click fires, so the chart's visibility
            // follows the new tick state.
            chartCtrl.Visible = mnuChart.Checked;
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Chart

        /// <summary>Charts (Stare replies and pushes) go to the chart of the window.</summary>
        private void Session_OnReceivedTransaction(object sender, TxnEventArgs e)
        {
            TxnClrChart chart = e.Txn.Payload as TxnClrChart;
            if (chart == null)
                return;
            // Controls may be touched only from the window's thread, so the update is queued with
            // BeginInvoke; payloads other than TxnClrChart return above.
            BeginInvoke(new MethodInvoker(delegate() { chartCtrl.SetData(chart); }));
        }

        #endregion

        #region Self test

        private void mnuSelfTest_Click(object sender, EventArgs e)
        {
            if (_selfTest != null && _selfTest.Running)
            {
                _selfTest.Stop();
                return;
            }
            _selfTest = new SelfTest(_controller);
            _selfTest.OnStatus += new EventHandler<SelfTestStatusEventArgs>(SelfTest_OnStatus);
            _selfTest.Run();
        }

        private void SelfTest_OnStatus(object sender, SelfTestStatusEventArgs e)
        {
            if (InvokeRequired)
            {
                // Re-posts this same call to the window's thread and returns, so the code below
                // runs only on that thread.
                BeginInvoke(new EventHandler<SelfTestStatusEventArgs>(SelfTest_OnStatus), sender, e);
                return;
            }
            lblStatus.Text = e.StatusMessage;
            // Only the Finished state writes the log; every earlier state just shows its message.
            if (e.State != SelfTest.State.Finished)
                return;

            SelfTestLogFile log = new SelfTestLogFile(_session);
            log.Results = e;
            log.LogfileName = Path.Combine(_session.GenerateLogDirectory(false, DateTime.Now), "SelfTest.html");
            log.LogfileTitle = "Self Test";
            log.UpdateLogFile();
            lblStatus.Text = String.Format("{0} ({1})", e.StatusMessage, log.LogfileName);
        }

        #endregion

        private ToolStripMenuItem MenuItem(string strText, EventHandler onClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(strText);
            // Submenu headers pass null and get no Click handler.
            if (onClick != null)
                item.Click += onClick;
            return item;
        }

        /// <summary>
        /// The Fill-docked chart is added before the strips because docking lays out the last-added
        /// controls first, so the menu and status strips take the top and bottom edges and the
        /// chart fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblConnection = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblUnits = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.chartCtrl = new Ralronix.CLR.UI.ClrCtrls.ChartCtrl();
            this.mnuDisconnect = MenuItem("&Disconnect", new EventHandler(this.mnuDisconnect_Click));
            this.mnuChart = MenuItem("&Chart", new EventHandler(this.mnuChart_Click));
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            ToolStripMenuItem mnuConnection = MenuItem("&Connection", null);
            mnuConnection.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("&Connect...", new EventHandler(this.mnuConnect_Click)),
                this.mnuDisconnect,
                new ToolStripSeparator(),
                MenuItem("E&xit", new EventHandler(this.mnuExit_Click)) });
            ToolStripMenuItem mnuInstrument = MenuItem("&Instrument", null);
            mnuInstrument.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("&Beam Position...", new EventHandler(this.mnuBeamPosition_Click)),
                MenuItem("&Focus Limits...", new EventHandler(this.mnuFocusLimits_Click)),
                MenuItem("&Video...", new EventHandler(this.mnuVideo_Click)),
                MenuItem("&Self Test", new EventHandler(this.mnuSelfTest_Click)) });
            ToolStripMenuItem mnuCalibration = MenuItem("C&alibration", null);
            mnuCalibration.DropDownItems.AddRange(new ToolStripItem[] {
                MenuItem("Create &Drive File...", new EventHandler(this.mnuCreateDriveFile_Click)),
                MenuItem("&Flying Ball Bar Drive File...", new EventHandler(this.mnuFlyingBallBarDriveFile_Click)),
                MenuItem("&Calibration...", new EventHandler(this.mnuCalibration_Click)) });
            ToolStripMenuItem mnuView = MenuItem("&View", null);
            this.mnuChart.CheckOnClick = true;
            this.mnuChart.Checked = true;
            mnuView.DropDownItems.Add(this.mnuChart);
            ToolStripMenuItem mnuHelp = MenuItem("&Help", null);
            mnuHelp.DropDownItems.Add(MenuItem("&About...", new EventHandler(this.mnuAbout_Click)));
            this.menuStrip.Items.AddRange(new ToolStripItem[] { mnuConnection, mnuInstrument, mnuCalibration, mnuView, mnuHelp });
            this.menuStrip.Name = "menuStrip";
            // 
            // statusStrip
            // 
            this.lblConnection.Text = "Disconnected";
            this.lblUnits.Text = "UOLM, UOAM";
            this.lblStatus.Spring = true;
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.lblConnection, this.lblUnits, this.lblStatus });
            this.statusStrip.Name = "statusStrip";
            // 
            // chartCtrl
            // 
            this.chartCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartCtrl.Name = "chartCtrl";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.Add(this.chartCtrl);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.ControlBox = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.Text = "Ralronix CLR.Net";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
