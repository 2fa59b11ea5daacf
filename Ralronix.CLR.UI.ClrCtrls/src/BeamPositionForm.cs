/*
 * Lets the user read and set the beam's azimuth, elevation and optional range through a small
 * state machine driven by CurrentState. Each assignment to CurrentState resets the cursor, the
 * timeout timer, the status text and the Apply caption. It then sends the request for the new
 * state (GetPosition, DoMove or StopAll) and stores the returned transaction ID in _nIDWaiting.
 * OnPosition acts only on replies carrying that ID and moves the state on, while timerTimeout_Tick
 * handles replies that never come. Controller events are attached in OnControllerConnect, and
 * OnConnected starts the cycle by entering Initializing.
 */
using System;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.Comm;
using System.Threading;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal partial class BeamPositionForm : CLRFormBase
    {
        /// <summary>
        /// Reply codes that OnPosition compares against (int)e.Code.
        /// </summary>
        private const int CodePositionReport = 4364;
        private const int CodeMoveComplete = 4356;
        private const int CodeStopComplete = 4370;

        public BeamPositionForm()
        {
            InitializeComponent();
        }

        protected override void OnControllerConnect()
        {
            base.OnControllerConnect();
            // The handler is attached on connect and removed on disconnect, so position replies
            // reach this form only while a controller is attached.
            _controller.OnPosition += new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
        }
        protected override void OnControllerDisconnect()
        {
            base.OnControllerDisconnect();
            _controller.OnPosition -= new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition);
        }

        private void OnPosition(object sender, ClrEventArgsTxn<TxnClrPosition> e)
        {
            // Position events may arrive off the UI thread. The handler re-posts itself with
            // BeginInvoke so that the controls and the state below are touched only on the UI
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<ClrEventArgsTxn<TxnClrPosition>>(OnPosition), sender, e);
                return;
            }

            // Replies for any transaction other than the one last requested are ignored;
            // _nIDWaiting is -1 when nothing is outstanding.
            if (_nIDWaiting == e.TransID)
            {
                if (CurrentState == State.Initializing && (int)e.Code == CodePositionReport)
                {
                    // Controller values are converted to the user's display units before
                    // formatting, which is the reverse of the conversion DoMove applies when
                    // sending.
                    DisplayFormat fmt = _session.Prefs.DisplayFormat;
                    txtAz.Text = fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(e.Txn.Az));
                    txtEl.Text = fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(e.Txn.El));
                    txtRange.Text = fmt.FormatLinearToString(fmt.LinearUnitsToUserUnits(e.Txn.Range));
                    CurrentState = State.Idle;
                    // Re-runs the load logic to put focus back on the azimuth box with its text
                    // selected.
                    BeamPositionForm_Load(this, EventArgs.Empty);
                    return;
                }

                // A move-complete or stop-complete reply ends either a move or a stop and returns
                // to Idle. Other codes for the same ID are ignored while moving.
                if (CurrentState == State.Moving || CurrentState == State.Stopping)
                {
                    if ((int)e.Code == CodeMoveComplete || (int)e.Code == CodeStopComplete)
                    {
                        CurrentState = State.Idle;
                        return;
                    }
                }

                // While closing, any reply for the awaited transaction is taken as the end of the
                // operation, and the form closes.
                if (CurrentState == State.Closing)
                {
                    Close();
                }
            }
        }

        enum State
        {
            Disconnected,
            Initializing,
            Idle,
            Moving,
            Stopping,
            Closing,
        }

        private State _state;
        /// <summary>
        /// The setter has side effects, so assigning the current value again re-sends the request
        /// for that state; the retry paths rely on this.
        /// </summary>
        private State CurrentState
        {
            get { return _state; }
            set
            {
                Cursor = Cursors.Default;
                // The timer is stopped before the switch so that the request methods below restart
                // it only when a request was actually sent.
                timerTimeout.Enabled = false;
                _state = value;
                lblStatus.Text = "";
                btnApply.Text = GetLocalStr("SetPosition");

                switch (value)
                {
                    case State.Disconnected:
                        EnableAllControls(false);
                        lblStatus.Text = GetLocalStr("Disconnected");
                        // -1 marks no outstanding request. The request methods only store IDs of 0
                        // or more, so late replies are ignored.
                        _nIDWaiting = -1;
                        break;

                    case State.Initializing:
                        Cursor = Cursors.AppStarting;
                        EnableAllControls(false);
                        lblStatus.Text = GetLocalStr("Initializing");
                        // On failure GetPosition assigns CurrentState itself: Retry re-enters
                        // Initializing and Cancel goes to Disconnected. It then returns a negative
                        // ID, so this outer call does not overwrite the ID stored by the nested
                        // one.
                        int nPosID = GetPosition();
                        if (nPosID >= 0)
                            _nIDWaiting = nPosID;
                        break;
                    case State.Idle:
                        EnableAllControls(true);
                        _nIDWaiting = -1;
                        break;
                    // DoMove disables the controls only after the move is accepted, so a parse
                    // error leaves them usable.
                    case State.Moving:
                        Cursor = Cursors.AppStarting;
                        lblStatus.Text = GetLocalStr("MovingPleaseWait");
                        int nMoveID = DoMove();
                        if (nMoveID >= 0)
                            _nIDWaiting = nMoveID;
                        break;
                    case State.Stopping:
                        Cursor = Cursors.AppStarting;
                        EnableAllControls(false);
                        lblStatus.Text = GetLocalStr("StoppingPleaseWait");
                        // StopAll's transaction ID is not stored. _nIDWaiting keeps whatever
                        // request was outstanding before, such as the move being stopped.
                        StopAll();
                        break;
                    case State.Closing:
                        // Closes at once when there is nothing to wait for. Otherwise it stops
                        // motion and lets OnPosition or the timeout close the form.
                        if (!Connected || !_session.IsBusy)
                        {
                            Close();
                        }
                        else
                        {
                            Cursor = Cursors.AppStarting;
                            EnableAllControls(false);
                            lblStatus.Text = GetLocalStr("StoppingPleaseWait");
                            StopAll();
                        }
                        break;
                }
            }
        }

        private int GetPosition()
        {
            // Stays -1 if the first call throws.
            int nID = -1;
            try
            {
                int nPol = 0;
                // Polls up to 99 times, 10 ms apart, while the controller returns a negative
                // result. A persistent error therefore blocks the UI thread for about a second
                // before it is reported.
                int nLoopCount = 99;

                do
                {
                    nID = _controller.GetPosition();
                    Thread.Sleep(10);
                    nPol++;
                } while (nID < 0 && nPol < nLoopCount);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            if (nID < 0) // if error
            {
                // Negative results are ClrError values, and the enum name also serves as the key
                // for the localized message text.
                ClrError nErr = (ClrError)nID;
                if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("CouldNotGetCurrentPositionErr") + GetLocalStr(nErr.ToString()), GetLocalStr("CLRError"),
                            MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                {
                    // Retry re-enters Initializing through the setter, which calls GetPosition
                    // again.
                    CurrentState = State.Initializing;
                }
                else
                {
                    CurrentState = State.Disconnected;
                }
            }
            else
            {
                EnableAllControls(false);
                // The timer starts only after a successful send; if no reply arrives, the
                // Initializing case of timerTimeout_Tick takes over.
                timerTimeout.Enabled = true;
            }

            return nID;
        }

        /// <summary>
        /// Double.Parse follows the current culture. A parse failure shows the message, returns to
        /// Idle and returns -1.
        /// </summary>
        private int DoMove()
        {
            DisplayFormat fmt = _session.Prefs.DisplayFormat;
            // Starts at 0 rather than -1. The controller's result replaces it unless parsing or
            // conversion throws, and in that case the method returns early.
            int nID = 0;
            try
            {
                double dAz = fmt.UserUnitsToAngularUnits(Double.Parse(txtAz.Text));
                double dEl = fmt.UserUnitsToAngularUnits(Double.Parse(txtEl.Text));

                // With range checked, the full three-value position is sent. Otherwise only
                // azimuth and elevation are moved, with a fixed 60.0 as the third argument.
                if (chkRange.Checked)
                {
                    double dRange = fmt.UserUnitsToLinearUnits(Double.Parse(txtRange.Text));
                    nID = _controller.SetPosition(dRange, dAz, dEl);
                }
                else
                {
                    nID = _controller.MoveTo(dAz, dEl, 60.0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                CurrentState = State.Idle;
                return -1;
            }

            if (nID < 0)
            {
                ClrError nErr = (ClrError)nID;

                if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("CouldNotSetCurrentPositionErr") + GetLocalStr(nErr.ToString()),
                    GetLocalStr("CLRError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                {
                    // Retry re-enters Moving, which calls DoMove again and re-reads the text
                    // boxes.
                    CurrentState = State.Moving;
                }
                else
                {
                    CurrentState = State.Idle;
                }
            }
            else
            {
                EnableAllControls(false);
                timerTimeout.Enabled = true;
                // Apply becomes a Stop button and is the one control left enabled, so a second
                // click goes to Stopping through btnApply_Click.
                btnApply.Text = GetLocalStr("Stop");
                btnApply.Enabled = true;
            }

            return nID;
        }

        private void StopAll()
        {
            // If the stop cannot be sent, the user can retry (re-entering Stopping) or give up,
            // which leaves the form Disconnected. A successful send only arms the timeout.
            int nID = _controller.StopAll();

            if (nID < 0)
            {
                ClrError nErr = (ClrError)nID;

                if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("CouldNotSendStopMsgErr") + GetLocalStr(nErr.ToString()),
                    GetLocalStr("CLRError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                {
                    CurrentState = State.Stopping;
                }
                else
                {
                    CurrentState = State.Disconnected;
                }
            }
            else
            {
                timerTimeout.Enabled = true;
            }
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            CurrentState = State.Initializing;
        }
        protected override void OnDisconnected()
        {
            base.OnDisconnected();
            CurrentState = State.Disconnected;
        }

        #region ButtonClicks
        /// <summary>
        /// Clicks in any state other than Idle or Moving are ignored.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (CurrentState == State.Idle)
            {
                CurrentState = State.Moving;
            }
            else if (CurrentState == State.Moving)
            {
                CurrentState = State.Stopping;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // btnClose carries DialogResult.Cancel, which would otherwise close a modal form as
            // soon as it is clicked. Clearing it lets the Closing state decide when to close,
            // after any motion has stopped. Escape reaches here too because btnClose is the
            // CancelButton.
            this.DialogResult = DialogResult.None;
            CurrentState = State.Closing;
        }
        #endregion

        protected override void timerTimeout_Tick(object sender, EventArgs e)
        {
            base.timerTimeout_Tick(sender, e);
            // The timer fires once per arming: each branch re-arms it only when the user chooses
            // Retry, which waits again without resending the request.
            timerTimeout.Enabled = false;

            switch (CurrentState)
            {
                case State.Initializing:
                    if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("TimeOutGettingPosition"), GetLocalStr("TimeoutError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                    {
                        timerTimeout.Enabled = true;
                    }
                    else
                    {
                        CurrentState = State.Disconnected;
                    }
                    break;
                case State.Moving:
                    if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("TimeOutPositionMove"), GetLocalStr("TimeoutError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                    {
                        timerTimeout.Enabled = true;
                    }
                    else
                    {
                        // Giving up on a move sends a stop rather than leaving the beam in motion.
                        CurrentState = State.Stopping;
                    }
                    break;
                case State.Stopping:
                    // An idle session means the stop has finished even though no reply was
                    // matched.
                    if (!_session.IsBusy)
                    {
                        CurrentState = State.Idle;
                    }
                    else if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("TimeOutStopMove"), GetLocalStr("TimeoutError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                    {
                        timerTimeout.Enabled = true;
                    }
                    else
                    {
                        CurrentState = State.Disconnected;
                    }
                    break;
                case State.Closing:
                    // Closing never waits indefinitely: declining the retry closes the form
                    // anyway.
                    if (null == _session || !_session.IsBusy)
                    {
                        Close();
                    }
                    else if (DialogResult.Retry == MessageBox.Show(this, GetLocalStr("TimeoutCLROperation"), GetLocalStr("TimeoutError"),
                        MessageBoxButtons.RetryCancel, MessageBoxIcon.Question))
                    {
                        timerTimeout.Enabled = true;
                    }
                    else
                    {
                        Close();
                    }
                    break;
            }
        }

        private void btnGetPos_Click(object sender, EventArgs e)
        {
            CurrentState = State.Initializing;
        }

        private void BeamPositionForm_Load(object sender, EventArgs e)
        {
            // Called both by the Load event and after each position report.
            txtAz.Focus();
            txtAz.SelectAll();
        }

        private void chkRange_CheckedChanged(object sender, EventArgs e)
        {
            // Focus moves to the range box only when it becomes checked; unchecking leaves focus
            // where it is.
            if (chkRange.Checked)
            {
                txtRange.Focus();
                txtRange.SelectAll();
            }
        }
    }
}
