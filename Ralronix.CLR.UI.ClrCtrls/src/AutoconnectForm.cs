/*
 * Resolves the default CLR system preference into an endpoint and an optional host name, starts an
 * asynchronous connect, and shows progress until the connect completes, times out or is cancelled.
 * AutoconnectForm_Load parses the preference and calls BeginConnect. timerAutoconnect_Tick
 * advances the bar and cancels the attempt once the preference timeout is reached. The completion
 * event is marshalled to the UI thread, where OnFinished reports the outcome and closes the form.
 * OnFormClosed detaches the completion handler and cancels an attempt that is still running, so
 * closing the window ends the attempt.
 */
using System;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Comm;
using System.Net;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal partial class AutoconnectForm : CLRFormBase
    {
        /// <summary>
        /// Milliseconds counted so far by the timer, in the same units as Timer.Interval, compared
        /// against Prefs.AutoConnectTimeout.
        /// </summary>
        int _nTimeElapsed;
        /// <summary>
        /// Endpoint built from the preference; it stays null until parsing succeeds and is reset to
        /// null on failure.
        /// </summary>
        IPEndPoint _ipep;
        /// <summary>
        /// Host name taken from after the comma in the preference, or empty when none is given; it
        /// fills the label and is passed to BeginConnect.
        /// </summary>
        string _strHostName = "";
        

        public AutoconnectForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stops the progress timer and asks for cancellation but does not close the form; closing
        /// is left to OnFinished or to the user. With the timer disabled, OnFormClosed will not
        /// call CancelConnection a second time.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            timerAutoconnect.Enabled = false;
            btnCancel.Enabled = false;
            lblRetry.Text = GetLocalStr("CancellingAutoConnect");
            _controller.Session.Connection.CancelConnection();
        }

        private void AutoconnectForm_Load(object sender, EventArgs e)
        {
            // A connection already exists, so the form closes without starting an attempt.
            if (_controller.Session.Connection.Connected)
            {
                Close();
                return;
            }

            // do autoconnect logic here...
            try
            {
                _ipep = null;
                string str = _controller.Session.Prefs.DefaultCLRSystem;

                // Check for missing system name/port
                if (str.Length == 0)
                {
                    throw new Exception(GetLocalStr("NoDefaultCLRSystemSpecified"));
                }

                // See if they only specified CLR.IP:PORT
                if (str.IndexOf(":") > 0)
                {
                    // Grab IP and Port
                    int nColon = str.IndexOf(":");

                    IPAddress ip = null;
                    // A literal IP address is used as is; otherwise the part before the colon is
                    // resolved through DNS and the first returned address is taken. A DNS failure
                    // throws and is handled by the catch below.
                    if (!IPAddress.TryParse(str.Substring(0, nColon), out ip))
                    {
                        IPHostEntry he = Dns.GetHostEntry(str.Substring(0, nColon));
                        if (he != null && he.AddressList.Length > 0)
                            ip = he.AddressList[0];
                    }
                    if (ip == null)
                    {
                        throw new Exception(GetLocalStr("UnableToResolveIPAddrOfDefaultCLRSystem"));
                    }

                    int nPort;
                    int nNextComma = str.IndexOf(",");
                    // Without a comma the port runs to the end of the string. An empty port, as in
                    // "host:", gives a length of 0 and fails TryParse.
                    int nPortLength = nNextComma > 0 ? ((nNextComma - nColon) - 1) : (str.Length - nColon - 1);
                    if (!Int32.TryParse(str.Substring(nColon + 1, nPortLength), out nPort))
                    {
                        throw new Exception(GetLocalStr("UnableToResolvePortNumberOfDefaultCLRSystem"));
                    }
                    _ipep = new IPEndPoint(ip, nPort);

                    if (nNextComma > 0)
                    {
                        _strHostName = str.Substring(nNextComma + 1);
                    }
                    else
                    {
                        _strHostName = "";
                    }
                }
                else
                {
                    throw new Exception(GetLocalStr("IncorrectFormatDefaultCLRSystem"));
                }
            }
            catch (Exception ex)
            {
                // Every parse or lookup failure ends here: the error is shown, the form closes and
                // no connection is started.
                MessageBox.Show(String.Format("{0}\n{1}", GetLocalStr("CouldNotResolveDefaultCLRSystemAddress"), ex.Message),
                    GetLocalStr("AutoConnect"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                _ipep = null;
                _strHostName = null;
                return;
            } // end try

            // Configure state
            lblAttemptingToConnect.Text = String.Format(lblAttemptingToConnect.Text,
                _strHostName.Length > 0 ? _strHostName : GetLocalStr("UnknownStr"),
                _ipep.ToString());

            lblRetry.Text = "";
            _nTimeElapsed = 0;
            progressBar.Minimum = 0;
            // The bar's range is the timeout itself, so the tick handler can write the elapsed
            // time straight into Value.
            progressBar.Maximum = _controller.Session.Prefs.AutoConnectTimeout;

            // Start autoconnect process
            timerAutoconnect.Enabled = true;

            // The handler is subscribed before BeginConnect so that a completion raised during the
            // call is still received.
            _session.Connection.OnBeginConnectComplete += new EventHandler<ConnectionArgs>(Connection_OnBeginConnectComplete);
            _session.Connection.BeginConnect(_ipep, _strHostName, -1);
        }

        private void Connection_OnBeginConnectComplete(object sender, ConnectionArgs e)
        {
            // Detaching first means the handler runs at most once for each subscription.
            _session.Connection.OnBeginConnectComplete -= new EventHandler<ConnectionArgs>(Connection_OnBeginConnectComplete);
            this.BeginInvoke(new EventHandler(OnFinished), this, EventArgs.Empty); // So we don't get errors when cancelling...
        }

        private void OnFinished(object sender, EventArgs e)
        {
            // Runs on the UI thread through BeginInvoke. Stopping the timer first means
            // OnFormClosed finds it disabled and does not cancel a connection that has just
            // finished.
            timerAutoconnect.Enabled = false;

            if (_controller.Session.Connection.Connected)
            {
                lblRetry.Text = GetLocalStr("Connected");
                progressBar.Value = progressBar.Maximum;
            }
            else
            {
                MessageBox.Show(GetLocalStr("AutoConnectCompletelyFailed"), GetLocalStr("AutoConnect"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            progressBar.Value = progressBar.Maximum;

            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaches in case the form closes before the connect completes. A timer that is still
            // enabled means the attempt is pending, so it is cancelled unless it has already
            // connected.
            _session.Connection.OnBeginConnectComplete -= new EventHandler<ConnectionArgs>(Connection_OnBeginConnectComplete);
            if (timerAutoconnect.Enabled)
            {
                timerAutoconnect.Enabled = false;
                if (!_session.Connection.Connected)
                    _session.Connection.CancelConnection();
            }
            base.OnFormClosed(e);
        }
        private void timerAutoconnect_Tick(object sender, EventArgs e)
        {
            // Example: with a 100 ms interval and a 5000 ms timeout, the 50th tick reaches the
            // limit and cancels the attempt.
            _nTimeElapsed += timerAutoconnect.Interval;

            if (_nTimeElapsed >= _controller.Session.Prefs.AutoConnectTimeout)
            {
                timerAutoconnect.Enabled = false;
                _session.Connection.CancelConnection();
            }
            // Math.Min keeps Value within Maximum; ProgressBar would throw if a final tick
            // overshot it.
            progressBar.Value = Math.Min(_controller.Session.Prefs.AutoConnectTimeout, _nTimeElapsed);
        }
    }
}
