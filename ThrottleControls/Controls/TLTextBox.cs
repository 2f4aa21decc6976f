/*
 * Draws a framed one-line text field and edits its Value through a modal input dialog. A click
 * hands the current Value to the dialog, and only an OK result copies the edited Value back and
 * repaints. Paint stretches the frame image in three slices and draws the Value left-aligned and
 * vertically centred inside it.
 */
using System;

namespace ThrottleControls.Controls
{
    /// <summary>
    /// Text field: shows Value and, when tapped, opens an input dialog to edit it; Cancel keeps the
    /// old text.
    /// </summary>
    public class TLTextBox:TLControl
    {
        public TLTextBox()
        {
            Height = RS.TextBox.Height;
            Clicked += new System.Windows.Forms.MouseEventHandler(TLTextBox_Clicked);
        }

        void TLTextBox_Clicked(object sender, EventArgs e)
        {
            Dialog.TextInputDialog td = new ThrottleControls.Dialog.TextInputDialog();
            td.Value = Value;
            // ShowDialog blocks until the dialog closes, so the result check below sees the user's
            // choice.
            td.ShowDialog();
            if (td.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                Value = td.Value;
                Invalidate();
            }
            // The dialog is disposed on both paths, after its Value has been read.
            td.Dispose();
        }

        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + X, offset.Y + Y, RS.TextBox.Width / 2 + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(0, 0, RS.TextBox.Width / 2, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            // The right half is anchored to Right rather than X, so it follows Width while keeping
            // its pixel size.
            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + Right - RS.TextBox.Width / 2, offset.Y + Y, RS.TextBox.Width / 2 + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(RS.TextBox.Width / 2, 0, RS.TextBox.Width / 2, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            // A one-pixel source column is stretched to fill the gap. For a 20-wide image and
            // Width 100, it starts at X+10 and spans 100-20+1 = 81 pixels.
            g.DrawImage(RS.TextBox,
                new System.Drawing.Rectangle(offset.X + X + RS.TextBox.Width / 2, offset.Y + Y, Width - RS.TextBox.Width + 1, RS.TextBox.Height),
                new System.Drawing.Rectangle(RS.TextBox.Width / 2, 0, 1, RS.TextBox.Height),
                System.Drawing.GraphicsUnit.Pixel);

            System.Drawing.StringFormat alignleft = new System.Drawing.StringFormat();
            alignleft.Alignment = System.Drawing.StringAlignment.Near;
            alignleft.LineAlignment = System.Drawing.StringAlignment.Center;
            // Text is inset by half the frame image width on each side so it stays clear of the
            // rounded ends.
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(ForeColor);
            g.DrawString(Value, Font,
                brush,
                new System.Drawing.RectangleF(X + offset.X + RS.TextBox.Width / 2, Y + offset.Y, Width - RS.TextBox.Width, Height),
                alignleft);
            brush.Dispose();
            alignleft.Dispose();
        }
    }
}
