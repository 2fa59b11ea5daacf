using System;
using System.Windows.Forms;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Keyboard event of the instrument keys: the action and, for MoveIncrement, the steps in
    /// azimuth and elevation.
    /// </summary>
    public class KeyboardClrEventArgs : EventArgs
    {
        private KeyboardAction _action;
        private double _dAzIncrement;
        private double _dElIncrement;

        public KeyboardClrEventArgs(KeyboardAction action, double dAzIncrement, double dElIncrement)
        {
            _action = action;
            _dAzIncrement = dAzIncrement;
            _dElIncrement = dElIncrement;
        }

        public KeyboardAction Action { get { return _action; } }
        public double AzIncrement { get { return _dAzIncrement; } }
        public double ElIncrement { get { return _dElIncrement; } }
    }

    /// <summary>
    /// Keyboard hook of the program: while Enabled, the key presses of the program's windows
    /// raise OnKeyboardEvent. Ctrl+arrow keys step the beam (MoveIncrement, one step each way),
    /// Ctrl+F5/F6/F7 focus red, IR and auto, Ctrl+F1 asks for the version information. The keys
    /// still reach the window that has the focus.
    /// </summary>
    public class KeyboardHookClr : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;

        private static readonly KeyboardHookClr s_instance = new KeyboardHookClr();
        private bool _bEnabled;

        public event EventHandler<KeyboardClrEventArgs> OnKeyboardEvent;

        private KeyboardHookClr()
        {
        }

        /// <summary>The one hook of the program, never null.</summary>
        public static KeyboardHookClr Instance
        {
            get { return s_instance; }
        }

        public bool Enabled
        {
            get { return _bEnabled; }
            set
            {
                if (_bEnabled == value)
                    return;
                _bEnabled = value;
                if (_bEnabled)
                    Application.AddMessageFilter(this);
                else
                    Application.RemoveMessageFilter(this);
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN || (Control.ModifierKeys & Keys.Control) == 0)
                return false;

            KeyboardClrEventArgs e = null;
            switch ((Keys)(int)m.WParam & Keys.KeyCode)
            {
                case Keys.Left: e = new KeyboardClrEventArgs(KeyboardAction.MoveIncrement, -1, 0); break;
                case Keys.Right: e = new KeyboardClrEventArgs(KeyboardAction.MoveIncrement, 1, 0); break;
                case Keys.Up: e = new KeyboardClrEventArgs(KeyboardAction.MoveIncrement, 0, 1); break;
                case Keys.Down: e = new KeyboardClrEventArgs(KeyboardAction.MoveIncrement, 0, -1); break;
                case Keys.F5: e = new KeyboardClrEventArgs(KeyboardAction.FocusRed, 0, 0); break;
                case Keys.F6: e = new KeyboardClrEventArgs(KeyboardAction.FocusIR, 0, 0); break;
                case Keys.F7: e = new KeyboardClrEventArgs(KeyboardAction.AutoFocus, 0, 0); break;
                case Keys.F1: e = new KeyboardClrEventArgs(KeyboardAction.VersionInfo, 0, 0); break;
            }
            if (e != null && OnKeyboardEvent != null)
                OnKeyboardEvent(this, e);
            return false;
        }
    }
}
