/*
 * Hosts native video from video.dll inside this window and rotates it in response to keyboard hook
 * events. The parameterless constructor only builds the form. The controller constructor also
 * subscribes to configuration and keyboard events and requests the manual rotation configuration.
 * Load starts the video and FormClosing closes it, and each of them tolerates a missing library.
 * Dispose and the finalizer remove the same subscriptions, because the keyboard hook is a shared
 * instance that would otherwise keep a reference to this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using System.Diagnostics;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Unit test form for video screen
    /// </summary>
    class VideoAccessForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private ClrController _controller;

        public VideoAccessForm()
        {
            InitializeComponent();
        }

        private void VideoAccessForm_Load(object sender, EventArgs e)
        {
                // Start video
                bool flipHorizontal = true;
                bool invertedScanner = false;
                int nStatus;

                try
                {
                    // The form's Handle is passed so the native code renders into this window, and
                    // the handle already exists when Load runs.
                    nStatus = StartVideo(this.Handle, flipHorizontal, invertedScanner);
                }
                catch (DllNotFoundException ex)
                {
                    // The native video library is not installed: the form says so in its title.
                    Text = String.Format("{0} - {1}", Text, ex.Message);
                }
        }


        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void PauseVideo();

        #region DLL_DECLS
        /// <summary>
        /// These entry points are resolved on first call, so a missing video.dll surfaces as
        /// DllNotFoundException at the call site, where Load and FormClosing catch it.
        /// </summary>
        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern int StartVideo(IntPtr handle, bool flipHorizontal, bool invertedScanner);

        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void CloseVideo();

        [DllImport("video.dll", CharSet = CharSet.Auto)]
        public static extern void SetRotation(double rotation);

        #endregion

        private void VideoAccessForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            MessageBox.Show("Unloading form...");
            try
            {
                // Without the library CloseVideo throws DllNotFoundException, which is swallowed
                // so the form still closes.
                CloseVideo();
            }
            catch (DllNotFoundException)
            {
            }
        }


 
        /// <summary>
        /// Holds the value GetConfig returned in the controller constructor, and stays -1 when the
        /// parameterless constructor was used.
        /// </summary>
        private int _nIDWaiting = -1;
        private bool IsDirectX9cOrAbove()
        {
            return true;
        }

        private void RestorePreviousWindowPosition()
        {

        }

        private void SetCrosshairColor()
        {

        }

        private bool LoadCameraConfiguration()
        {
            bool b = false;
            return b;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a newly created delegate works because delegate equality compares
                // target and method, so this detaches the handler added in the constructor.
                KeyboardHookClr.Instance.OnKeyboardEvent -= new EventHandler<KeyboardClrEventArgs>(OnKeyboardEvent);
                // _controller is null when the form was built with the parameterless constructor.
                if (_controller != null)
                    _controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrConfiguration>>(OnConfiguration);
            }
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VideoAccessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "VideoAccessForm";
            this.Text = "Video";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoAccessForm_FormClosing);
            this.Load += new System.EventHandler(this.VideoAccessForm_Load);
            this.ResumeLayout(false);
        }

        #region Constructor
        public VideoAccessForm(ClrController controller)
        {
            InitializeComponent();
            _controller = controller;
            // Subscribing before calling GetConfig means the configuration handler is already
            // wired when the request goes out.
            _controller.OnConfiguration += new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrConfiguration>>(OnConfiguration);
            
            KeyboardHookClr.Instance.OnKeyboardEvent += new EventHandler<KeyboardClrEventArgs>(OnKeyboardEvent);

            _nIDWaiting = _controller.GetConfig(Core.ConfigType.eRotationManual, true);

        }

        void OnKeyboardEvent(object sender, KeyboardClrEventArgs e)
        {
            Trace.WriteLine(String.Format("{0} {1} {2}", e.Action.ToString(), e.AzIncrement.ToString(), e.ElIncrement.ToString()));

            // Update video rotation
            if (e.Action == KeyboardAction.MoveIncrement)
            {
                // Only MoveIncrement actions reach SetRotation, and the rotation applied is this
                // local value.
                double db = 0;
                Trace.WriteLine(String.Format("Current Az: {0}", db));
                SetRotation(db);

            }
        }

        void OnConfiguration(object sender, ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrConfiguration> e)
        {
            // The controller may raise this event off the UI thread, so BeginInvoke queues the
            // same handler on the form's thread. The return stops the original call from also
            // showing the message box.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrConfiguration>>(OnConfiguration),
                    sender,
                    e);
                return;
            }

            MessageBox.Show("GotConfiguration...");
        }

#endregion

        /// <summary>
        /// Acts as a fallback when the form is collected, disabling the shared keyboard hook before
        /// detaching both handlers.
        /// </summary>
        ~VideoAccessForm()
        {
            KeyboardHookClr.Instance.Enabled = false;
            KeyboardHookClr.Instance.OnKeyboardEvent -= new EventHandler<KeyboardClrEventArgs>(OnKeyboardEvent);
            if (_controller != null)
                _controller.OnConfiguration -= new EventHandler<ClrEventArgsTxn<Ralronix.CLR.Comm.TxnClrConfiguration>>(OnConfiguration);

        }


    }



}
