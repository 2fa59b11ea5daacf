using System;
using System.Windows.Forms;
using System.Drawing;
using Ralronix.Surveyor.ObjectModel;

namespace Ralronix.Surveyor.Forms
{
    /// <summary>
    /// A thin status bar for one frame: whether it is tracked, where its probe tip is, and the
    /// last point captured with it.
    /// </summary>
    public partial class SimpleFrameStatusForm : Form
    {
        private Frame _frame;
        private FrameData _lastData;

        public SimpleFrameStatusForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The environment may be null (not connected) or lack the frame; the form then says so.
        /// </summary>
        public void Initialize(string frameName, EnvironmentProxy environment)
        {
            lblFrame.Text = frameName;
            Text = frameName;
            if (environment != null)
                _frame = environment.GetFrame(frameName);
            if (_frame == null)
            {
                lblStatus.Text = "Not connected";
                return;
            }
            // Subscribing opens the frame's event socket; closing the form unsubscribes, which
            // closes it again.
            _frame.PositionChanged += frame_PositionChanged;
        }

        /// <summary>
        /// Shows the last known position as the captured point and flags it for a moment.
        /// </summary>
        public void PointCaptured()
        {
            FrameData data = _lastData;
            lblCaptured.Text = data == null ? "Point captured" :
                String.Format("Captured: {0:F3}, {1:F3}, {2:F3}", data.X, data.Y, data.Z);
            lblCaptured.BackColor = Color.LimeGreen;
            timerCaptured.Stop();
            timerCaptured.Start();
        }

        private void frame_PositionChanged(object sender, FramePositionChangedEventArgs e)
        {
            // Events arrive on a socket thread.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(new EventHandler<FramePositionChangedEventArgs>(ShowPosition), sender, e);
        }

        private void ShowPosition(object sender, FramePositionChangedEventArgs e)
        {
            _lastData = e.Data;
            lblStatus.Text = e.Data.Tracking ? "Tracking" : "Not tracking";
            lblStatus.BackColor = e.Data.Tracking ? Color.LimeGreen : Color.OrangeRed;
            lblPosition.Text = String.Format("X {0:F3}  Y {1:F3}  Z {2:F3}", e.Data.X, e.Data.Y, e.Data.Z);
        }

        private void timerCaptured_Tick(object sender, EventArgs e)
        {
            timerCaptured.Stop();
            lblCaptured.BackColor = SystemColors.Control;
        }

        private void SimpleFrameStatusForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_frame != null)
                _frame.PositionChanged -= frame_PositionChanged;
            _frame = null;
        }
    }
}
