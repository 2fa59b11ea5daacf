/*
 * A ListView that paints with double buffering, does all its painting in WM_PAINT, and drops the
 * background-erase notification so the control is not cleared before each repaint.
 */
using System.Windows.Forms;

namespace Ralronix.Core
{
    public class NonFlickeringListView : ListView
    {
        public NonFlickeringListView()
            : base()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Without EnableNotifyMessage, OnNotifyMessage is never called, and the filter below
            // has no effect.
            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnNotifyMessage(Message m)
        {
            //Filter out the WM_ERASEBKGND message
            if (m.Msg != 0x14)
            {
                base.OnNotifyMessage(m);
            }
        }


    }
}
