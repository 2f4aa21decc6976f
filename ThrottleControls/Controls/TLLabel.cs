using ThrottleControls.Util;

namespace ThrottleControls.Controls
{
    /// <summary>
    /// Wrapping text label; with Autosize its height follows the measured text for the current
    /// width.
    /// </summary>
    public class TLLabel:TLControl
    {
        string text = "";
        /// <summary>
        /// Text displayed in this control
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    // Text also becomes Value, so a combo box can match labels by Value.
                    Value = value;
                    NeedsResize();
                }
            }
        }
        bool autosize = true;
        /// <summary>
        /// Resizes the control to fit the required size for its text
        /// </summary>
        public bool Autosize
        {
            get { return autosize; }
            set { autosize = value; }
        }

        protected override void NeedsResize()
        {
            if (autosize)
            {
                // Measuring needs a positive wrap width.
                if (Width > 0) //Evitemos crash
                {
                    System.Drawing.Size sd = Tools.MeasureString(text, Font, new System.Drawing.Size(Width, 0));
                    // Setting Height raises Resized, which calls this again; the resizing flag in the
                    // handler stops that loop.
                    Height = sd.Height + 2 * PaddingY;
                }
            }
        }

        bool resizing = false;
        public TLLabel()
        {
            Resized += new System.EventHandler(TLLabel_Resized);
        }

        void TLLabel_Resized(object sender, System.EventArgs e)
        {
            if (resizing) return; resizing = true;
            NeedsResize();
            resizing = false;
        }

        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            g.DrawString(Text, Font,
                new System.Drawing.SolidBrush(MouseIsDown ? ForeSelectedColor : ForeColor),
                new System.Drawing.RectangleF(X + offset.X + PaddingX,
                    Y + offset.Y + PaddingY,
                    Width - PaddingX,
                    Height - PaddingY));
        }
    }
}
