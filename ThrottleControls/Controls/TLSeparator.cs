/*
 * Draws a single light-gray horizontal line along the control's top edge, spanning its full Width.
 */
namespace ThrottleControls.Controls
{
    public class TLSeparator:TLControl
    {
        public TLSeparator()
        {
        }

        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.LightGray);
            g.DrawLine(pen,
                offset.X + X, Y + offset.Y, offset.X + Width + X, Y + offset.Y);
            pen.Dispose();
        }
    }
}
