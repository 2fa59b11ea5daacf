/*
 * Base form that binds to a controller and its session, keeps child controls in step with the
 * connection state, and remembers its window position. Setting Controller swaps the session, which
 * moves the connect, disconnect, busy and available subscriptions to the new session before the
 * connect hooks run. Lifecycle hooks are passed by name, through reflection, to every ClrCtrlBase
 * nested anywhere in the form. Window bounds are stored through UI.WindowPositionList under the
 * form's Text on closing or on a lost connection, and restored on Load. Clearing Controller on
 * FormClosed detaches everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using Ralronix.CLR.Controller;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.UI.ClrCtrls
{
    public class CLRFormBase : Form
    {
        protected ClrController _controller;
        protected Session _session;
        private ClrUI _ui;
        protected int _nIDWaiting = -1;
        /// <summary>
        /// Loaded on the first GetLocalStr call and reused after that; while GetResources returns
        /// null it stays null and is requested again on each call.
        /// </summary>
        private ResourceManager _resources;

        private IContainer components;
        /// <summary>
        /// Its Interval starts at 120000 ms and is replaced by the session's GeneralTimeout
        /// preference whenever a controller is attached; each Tick is forwarded to the child
        /// controls.
        /// </summary>
        protected System.Windows.Forms.Timer timerTimeout;

        public CLRFormBase()
        {
            InitializeComponent();
        }

        protected override void SetVisibleCore(bool value)
        {
            // Mono raises Load while making a shown form's handle, before the form knows its
            // thread, so session replies to Load's requests would skip BeginInvoke. As on .NET,
            // the handle is made first.
            if (value && !IsHandleCreated)
                CreateHandle();
            base.SetVisibleCore(value);
        }

        public virtual ResourceManager GetResources()
        {
            // Virtual so a derived form can point at another table; this one reads the string
            // table from the assembly that holds BeamPositionForm.
            return new ResourceManager("Ralronix.CLR.UI.ClrCtrls.Properties.Resources", typeof(BeamPositionForm).Assembly);
        }

        public ClrUI UI
        {
            get { return _ui; }
            set { _ui = value; }
        }

        public string GetLocalStr(string strID)
        {
            if (_resources == null)
            {
                _resources = GetResources();
            }
            // Without a resource table, the ID itself is returned.
            if (_resources == null)
                return strID;

            string str = _resources.GetString(strID);
            // Table entries can hold the two characters backslash and n, which become a real line
            // break here.
            if (str != null)
                str = str.Replace("\\n", "\n");

            // If a table exists but has no entry for the ID, a fixed marker text is returned
            // instead of null.
            return (null != str) ? str : "<Missing String Table Entry>";
        }

        public Controller.ClrController Controller
        {
            get
            {
                return _controller;
            }

            set
            {
                // Assigning the same controller again does nothing, so the hooks do not fire
                // twice.
                if (_controller == value)
                    return;

                if (null != _controller)
                {
                    // Controls are told about the disconnect first, while the old session is still
                    // attached, and only then is the session removed.
                    OnControllerDisconnect();
                    Session = null;
                }

                _controller = value;
                if (null != _controller)
                {
                    _controller = value;
                    // The session is set before OnControllerConnect, so the hooks already see it
                    // and the units text has already been filled in.
                    Session = _controller.Session;
                    OnControllerConnect();
                    timerTimeout.Interval = _controller.Session.Prefs.GeneralTimeout;
                }
            }
        }

        protected virtual void OnControllerDisconnect()
        {
            CallFuncOnCtrls("OnControllerDisconnect", null);
        }

        protected virtual void OnControllerConnect()
        {
            CallFuncOnCtrls("OnControllerConnect", null);
        }

        public bool Connected
        {
            get
            {
                // Returns false when no session is attached, whatever the state of any connection.
                return (null != _session) && _session.Connection.Connected;
            }
        }

        protected Session Session
        {
            get
            {
                return _session;
            }

            set
            {
                // Removing a new delegate instance works because delegates compare equal by target
                // and method, so each handler added below is taken off the old session here.
                if (_session == value)
                    return;
                if (null != _session)
                {
                    _session.Connection.OnConnect -= new EventHandler(Connection_OnConnect);
                    // Connect and disconnect both go to the same handler, which reads Connected to
                    // tell which one happened.
                    _session.Connection.OnDisconnect -= new EventHandler(Connection_OnConnect);
                    _session.OnBusy -= new EventHandler(OnBusy);
                    _session.OnAvailable -= new EventHandler(OnAvailable);
                }

                _session = value;
                // The replacement uses up the UOLM and UOAM placeholders, so text already filled
                // in for one session is not changed by a later one; with a null session nothing
                // happens.
                SetUnitsText(this);
               
                if (null != _session)
                {
                    _session.Connection.OnConnect += new EventHandler(Connection_OnConnect);
                    _session.Connection.OnDisconnect += new EventHandler(Connection_OnConnect);
                    _session.OnBusy += new EventHandler(OnBusy);
                    _session.OnAvailable += new EventHandler(OnAvailable);
                }
            }
        }

        public void SetUnitsText(Control ctl)
        {
            if (null != _session)
            {
                // Works on this control and then, recursively, on every child control, so a
                // label's placeholder becomes the session's linear or angular units suffix.
                ctl.Text = ctl.Text.Replace("UOLM", _session.Prefs.DisplayFormat.LinearUnitsSuffix);
                ctl.Text = ctl.Text.Replace("UOAM", _session.Prefs.DisplayFormat.AngularUnitsSuffix);

                // Status strip items are ToolStripItems, not child controls, so the recursion
                // below would not reach them.
                if (ctl is StatusStrip)
                {
                    foreach (ToolStripItem item in ((StatusStrip)ctl).Items)
                    {
                        item.Text = item.Text.Replace("UOLM", _session.Prefs.DisplayFormat.LinearUnitsSuffix);
                        item.Text = item.Text.Replace("UOAM", _session.Prefs.DisplayFormat.AngularUnitsSuffix);
                    }
                }
                foreach (Control c in ctl.Controls)
                    SetUnitsText(c);
            }
        }

        protected virtual void OnAvailable(object sender, EventArgs e)
        {
        }

        protected virtual void OnBusy(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Buttons that carry a DialogResult stay enabled; all other top level
        /// controls follow bEnable. Use EnableOK to change the OK button.
        /// </summary>
        public virtual void EnableAllControls(bool bEnable)
        {
            // Only the form's direct children are set here; nested ClrCtrlBase controls receive
            // the flag through their CtrlEnableAllControls method.
            foreach (Control ctrl in this.Controls)
            {
                if ((ctrl is Button) && (DialogResult.None != ((Button)ctrl).DialogResult))
                    ctrl.Enabled = true;
                else
                    ctrl.Enabled = bEnable;
            }

            string strFunc = "CtrlEnableAllControls";
            {
                CallFuncOnCtrls(strFunc, new object[1] { bEnable });
            }
        }

        private void Connection_OnConnect(object sender, EventArgs e)
        {
            // When raised off the form's thread, BeginInvoke queues this same handler on the
            // form's thread and returns without waiting.
            if (this.InvokeRequired)
            {
                EventHandler handler = new EventHandler(Connection_OnConnect);
                this.BeginInvoke(handler, new object[2] { sender, e });
            }
            else
            {
                if (Connected)
                {
                    OnConnected();
                }
                else
                {
                    // On a lost connection, the window bounds are saved before the disconnect
                    // hooks run.
                    if (UI != null)
                        UI.WindowPositionList.StoreWindowPosition(Text, new Rectangle(Location, Size), true);
                    OnDisconnected();
                }
            }
        }

        protected virtual void OnConnected()
        {
            CallFuncOnCtrls("OnConnected", null);
        }

        protected virtual void OnDisconnected()
        {
            CallFuncOnCtrls("OnDisconnected", null);
        }

        private void CallFuncOnCtrls(string strName, object[] args)
        {
            MethodInfo mi = null;
            // Only public methods of ClrCtrlBase are searched, and the first one with a matching
            // name is used; args must fit its parameters.
            MethodInfo[] methods = typeof(ClrCtrlBase).GetMethods();
            foreach (MethodInfo m in methods)
            {
                if (m.Name == strName)
                {
                    mi = m;
                    break;
                }
            }
            // A name that ClrCtrlBase does not have is ignored without error.
            if (null == mi)
                return;

            {
                Stack<Control> stack = new Stack<Control>();

                stack.Push(this);
                while (stack.Count > 0)
                {
                    Control ctrl = stack.Pop();
                    foreach (Control c in ctrl.Controls)
                    {
                        // Every control is pushed, so ClrCtrlBase controls nested in containers or
                        // in other ClrCtrlBase controls are reached too.
                        stack.Push(c);
                        if (c is ClrCtrlBase)
                        {
                            // Invoke dispatches virtually, so an override in the derived control
                            // runs even though the MethodInfo comes from the base class.
                            mi.Invoke(c, args);
                        }
                    }
                }
            }
        }

        private void CLRFormBase_Load(object sender, EventArgs e)
        {
            if (UI != null)
            {
                Rectangle newRect = UI.WindowPositionList.GetWindowPosition(Text);
                Screen[] screens = Screen.AllScreens;
                // A zero width means there is no usable stored position, so the form keeps its
                // designer placement.
                if (newRect.Width > 0)
                {
                    bool screenExists = false;
                    for (int nIdx = 0; nIdx < screens.Length; nIdx++)
                    {
                        Screen curScreen = screens[nIdx];
                        Rectangle curScreenRect = curScreen.WorkingArea;
                        // Only the stored top-left corner is tested, with inclusive bounds,
                        // against each screen's working area, so a position on a screen that is no
                        // longer present is ignored.
                        if ((newRect.Left <= curScreenRect.Right) &&
                            (newRect.Left >= curScreenRect.Left) &&
                            (newRect.Top <= curScreenRect.Bottom) &&
                            (newRect.Top >= curScreenRect.Top))
                        {
                            screenExists = true;
                        }
                    }
                    if (screenExists)
                    {
                        Location = new Point(newRect.Left, newRect.Top);
                        // The stored size is applied only to resizable borders; fixed forms keep
                        // their designed size.
                        if ((FormBorderStyle == FormBorderStyle.Sizable) ||
                            (FormBorderStyle == FormBorderStyle.SizableToolWindow))
                        {
                            Size = new Size(newRect.Width, newRect.Height);
                        }
                    }
                }
            }

            // Raises the matching hook once on load, so controls start in the state of the current
            // connection.
            if (Connected)
            {
                OnConnected();
            }
            else
            {
                OnDisconnected();
            }
        }

        private void CLRFormBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the controller runs the disconnect hooks and removes the session
            // subscriptions, so a closed form no longer receives session events.
            Controller = null;
        }

        protected virtual void timerTimeout_Tick(object sender, EventArgs e)
        {
            string strFunc = "timerTimeout_Tick";
            {
                object[] os = new object[2] { sender, e };
                CallFuncOnCtrls(strFunc, os);
            }
        }

        /// <summary>
        /// OK button must be named btnOK to receive this special handling.
        /// </summary>
        public virtual void EnableOK(bool bEnable)
        {
            EnableCtrlNamed("btnOK", bEnable);
        }

        /// <summary>
        /// Close button must be named btnClose to receive this special handling
        /// </summary>
        public virtual void EnableClose(bool bEnable)
        {
            EnableCtrlNamed("btnClose", bEnable);
        }

        public void EnableCtrlNamed(string strName, bool bEnable)
        {
            Stack<Control> stack = new Stack<Control>();

            stack.Push(this);
            while (stack.Count > 0)
            {
                Control ctrl = stack.Pop();
                // ContainsKey matches on the control's Name, so this special handling depends on
                // that exact name.
                if (ctrl.Controls.ContainsKey(strName))
                {
                    ctrl.Controls[strName].Enabled = bEnable;
                    if (bEnable)
                    {
                        // A child inside a disabled container stays unusable, so enabling also
                        // enables each container up to, but not including, the form; disabling
                        // leaves the containers as they are.
                        for (Control c = ctrl; c != this; c = c.Parent)
                            c.Enabled = bEnable;
                    }
                }
                foreach (Control c in ctrl.Controls)
                {
                    // Only controls that have children are searched further, since a leaf cannot
                    // contain the named control.
                    if (0 < c.Controls.Count)
                        stack.Push(c);
                }
            }
        }

        private void CLRFormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (UI != null)
                UI.WindowPositionList.StoreWindowPosition(Text, new Rectangle(Location, Size), true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is owned by components, so Dispose releases it with the form; the default
        /// SizableToolWindow border means Load restores both the stored position and the stored
        /// size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerTimeout = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerTimeout
            // 
            this.timerTimeout.Interval = 120000;
            this.timerTimeout.Tick += new System.EventHandler(this.timerTimeout_Tick);
            // 
            // CLRFormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "CLRFormBase";
            this.Text = "CLRFormBase";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CLRFormBase_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CLRFormBase_FormClosing);
            this.Load += new System.EventHandler(this.CLRFormBase_Load);
            this.ResumeLayout(false);

        }
    }
}
