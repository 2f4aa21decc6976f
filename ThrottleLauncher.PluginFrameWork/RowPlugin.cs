using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ThrottleLauncher.PluginFrameWork
{
    /// <summary>
    /// Base for plugins that show a window in a row of the launcher. The host places the control,
    /// shows and hides it with its page and gives it the panel it sits in.
    /// </summary>
    public class RowPlugin : UserControl, ActionPlugin
    {
        public delegate void ThrottleMessage(Dictionary<string, string> arguments);
        public delegate void BackChangedEvent();
        public delegate void VisibilityChangeEvent();

        public event VisibilityChangeEvent ShowEvent;
        public event VisibilityChangeEvent HideEvent;

        private PluginParent parent;

        public virtual void Init(Dictionary<string, string> arguments)
        {
        }

        public virtual void SendMessage(Dictionary<string, string> arguments)
        {
        }

        public void SetParent(PluginParent parent)
        {
            this.parent = parent;
            parent.BackgroundChanged += new BackChangedEvent(Invalidate);
        }

        /// <summary>
        /// Raised when the host shows or hides the control.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                if (ShowEvent != null) ShowEvent();
            }
            else if (HideEvent != null) HideEvent();
        }

        /// <summary>
        /// Draws the part of the parent's background that lies behind this control, so that a
        /// plugin painting off-screen still looks transparent.
        /// </summary>
        protected void PaintBackground(Graphics g)
        {
            Image back = parent == null ? null : parent.GetBackground();
            if (back != null)
                g.DrawImage(back, new Rectangle(0, 0, Width, Height), new Rectangle(Left, parent.Top, Width, Height), GraphicsUnit.Pixel);
        }
    }
}
