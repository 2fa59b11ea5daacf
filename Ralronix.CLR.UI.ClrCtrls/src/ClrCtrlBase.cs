using System;
using System.Windows.Forms;
using Ralronix.CLR.Controller;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal partial class ClrCtrlBase : UserControl
    {
        #region Constructor
        public ClrCtrlBase()
        {
            InitializeComponent();
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// -1 means no transaction is awaited. Valid IDs are never negative.
        /// </summary>
        protected int _nIDWaiting = -1;
        #endregion

        #region Properties
        /// <summary>
        /// This should be the form that contains the control.
        /// </summary>
        protected CLRFormBase ClrParent
        {
            // Walks up to the nearest CLRFormBase ancestor. Returns null while the control is not
            // hosted in one.
            get
            {
                Control parent = this.Parent;
                while (parent != null)
                {
                    if (parent is CLRFormBase)
                        break;
                    parent = parent.Parent;
                }
                return parent as CLRFormBase;
            }
        }

        /// <summary>
        /// Gets the controller from the containing form
        /// </summary>
        public ClrController Controller
        {
            get { return ClrParent == null ? null : ClrParent.Controller; }
        }

        /// <summary>
        /// Gets (and sets) the UI carried in this
        /// control or its parent(s), such as the 
        /// <code>CLRFormBase</code>
        /// </summary>
        public ClrUI UI
        {
            get { return ClrParent == null ? null : ClrParent.UI; }
            // The assignment is silently dropped when there is no hosting form.
            set { if (ClrParent != null) ClrParent.UI = value; }
        }

        protected String GetLocalStr(String strID)
        {
            CLRFormBase form = this.ClrParent;
            // Without a hosting form, the key itself is returned as the text.
            return form == null ? strID : form.GetLocalStr(strID);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Enables/Disables all controls in this controls parent form and this form.
        /// </summary>
        /// <param name="bEnable">If true, will enable, otherwise disable.</param>
        protected virtual void EnableAllControls(bool bEnable)
        {
            // Requires hosting in a CLRFormBase. ClrParent is not null-checked here or in the
            // forwarding members below.
            ClrParent.EnableAllControls(bEnable);
        }

        /// <summary>
        /// Enables/Disables all controls in this control 
        /// </summary>
        /// <param name="bEnable">If true, will enable, otherwise disable.</param>
        public virtual void CtrlEnableAllControls(bool bEnable)
        {
            foreach (Control control in this.Controls)
            {
                // Buttons that carry a DialogResult always stay enabled, so the dialog can still
                // be closed or cancelled.
                if (control is Button && ((Button)control).DialogResult != DialogResult.None)
                    control.Enabled = true;
                else
                    control.Enabled = bEnable;
            }
        }

        /// <summary>
        /// Handles disconnecting from CLR Controller Events.
        /// <remarks>
        /// Override this method to turn off any event handlers when the CLR is disconnected.
        /// </remarks>
        /// </summary>
        public virtual void OnControllerDisconnect()
        {
        }

        /// <summary>
        /// Handles connecting from CLR Controller events.
        /// <remarks>
        /// Override this method to turn on any event handlers when the CLR is connected.
        /// </remarks>
        /// </summary>
        public virtual void OnControllerConnect()
        {
            this.SetUnitsText(this);
            // Controller must be non-null here. Timer.Interval throws for values below 1, so a
            // GeneralTimeout of 0 fails.
            timerTimeout.Interval = Controller.Session.Prefs.GeneralTimeout;
        }


        public virtual void OnConnected()
        {
        }
        public virtual void OnDisconnected()
        {
        }

        protected void SetUnitsText(Control ctl)
        {
            ClrParent.SetUnitsText(ctl);
        }
        protected Boolean Connected
        {
            get { return ClrParent.Connected; }
        }



        public virtual void EnableClose(bool bEnable)
        {
            ClrParent.EnableClose(bEnable);
        }
        protected virtual void EnableOK(bool bEnable)
        {
            ClrParent.EnableOK(bEnable);
        }

        /// <summary>
        /// This allows any button or combobox, checkbox, etc. control to be disabled.
        /// </summary>
        /// <param name="strName">The name of the control as is on its form.</param>
        /// <param name="bEnable">True=enabled, False=disabled.</param>
        protected void EnableCtrlNamed(String strName, bool bEnable)
        {
            ClrParent.EnableCtrlNamed(strName, bEnable);
        }

        /// <summary>
        /// Closes the containing form.
        /// </summary>
        protected void CloseForm()
        {
            ClrParent.Close();
        }
        #endregion

        #region ProcessTimeOuts
        /// <summary>
        /// The designer wires Tick to this virtual method, so overrides receive the timer ticks.
        /// The base does nothing.
        /// </summary>
        protected virtual void timerTimeout_Tick(object sender, EventArgs e) { }
        #endregion
    }
}
