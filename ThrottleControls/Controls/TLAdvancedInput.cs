/*
 * Draws a text field as a three-slice image with its Value centred on top. The left and right
 * halves of RS.EmptyButton stay unscaled, and one middle pixel column is stretched across the gap,
 * so the ends keep their shape at any width.
 */
using System.Drawing;
namespace ThrottleControls.Controls
{
    public class TLAdvancedInput : TLControl
    {
        public TLAdvancedInput() { Height = RS.TextBox.Height; }
        public override void Paint(Graphics g, Point offset)
        {
            // With a 40-pixel-wide image and Width 100, the left half goes at X (21 wide) and the
            // right half at Right-20. The middle column then fills 61 pixels from X+20, and the
            // extra pixel on each slice overlaps its neighbour so no seam shows.
            g.DrawImage(RS.EmptyButton, new Rectangle(offset.X + X, offset.Y + Y, RS.EmptyButton.Width / 2 + 1, RS.EmptyButton.Height), new Rectangle(0, 0, RS.EmptyButton.Width / 2, RS.EmptyButton.Height), GraphicsUnit.Pixel);
            g.DrawImage(RS.EmptyButton, new Rectangle(offset.X + Right - RS.EmptyButton.Width / 2, offset.Y + Y, RS.EmptyButton.Width / 2 + 1, RS.EmptyButton.Height), new Rectangle(RS.EmptyButton.Width / 2, 0, RS.EmptyButton.Width / 2, RS.EmptyButton.Height), GraphicsUnit.Pixel);
            g.DrawImage(RS.EmptyButton, new Rectangle(offset.X + X+RS.EmptyButton.Width / 2, offset.Y + Y, Width- RS.EmptyButton.Width+1, RS.EmptyButton.Height), new Rectangle(RS.EmptyButton.Width / 2, 0, 1, RS.EmptyButton.Height), GraphicsUnit.Pixel);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            SolidBrush brush = new SolidBrush(ForeColor);
            g.DrawString(Value, Font,brush, new RectangleF(X+offset.X, Y+offset.Y, Width, Height), sf);
            brush.Dispose();
            sf.Dispose();
        }
    }
}
