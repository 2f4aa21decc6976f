/*
 * Implements a drop-down list: a button strip shows the text of the selected child and, when
 * clicked, expands to stack the child controls beneath it. Toggling flips ShowChild, and Compact
 * turns that into a new Height and child layout before the children are shown or hidden. Clicking
 * a child copies its Value and Name onto the combo and collapses it again. Children and the open
 * frame are painted only while expanded.
 */
using System;

namespace ThrottleControls.Controls
{
    public class TLComboBox:TLContainer
    {
        /// <summary>
        /// True while the list is open; ToggleState keeps layout, child visibility and painting in
        /// step with it.
        /// </summary>
        bool ShowChild = false;
        public TLComboBox()
        {
            // Starts collapsed, so the height is just the button image.
            Height = RS.EmptyButton.Height;
            Resized += new EventHandler(TLComboBox_Resized);
            Clicked += new System.Windows.Forms.MouseEventHandler(TLComboBox_Clicked);
        }

        void TLComboBox_Clicked(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only clicks above Y plus the text-box image height toggle the list.
            if (e.Y < Y+RS.TextBox.Height)
            {
                ToggleState();
            }
        }

        void ToggleState()
        {
            ShowChild = !ShowChild;
            // Compact runs before the visibility loop so the new Height and child positions are
            // set before anything is shown.
            Compact();
            foreach (TLControl tlc in Controls)
            {
                tlc.Visible = ShowChild;
            }
            Invalidate();
        }

        void TLComboBox_Resized(object sender, EventArgs e)
        {
            Compact();
        }

        /// <summary>
        /// Returns the Text of the first TLLabel child whose Value matches; if none matches, the
        /// combo's own Value is shown as raw text.
        /// </summary>
        string getTextForValue(string value)
        {
            foreach (TLControl tlc in Controls)
            {
                if (tlc is TLLabel && tlc.Value == value)
                {
                    return (tlc as TLLabel).Text;
                }
            }
            return Value;
        }

        /// <summary>
        /// Re-entry guard for Compact, which can be reached again through the Resized handlers on
        /// the combo and its children while it changes sizes.
        /// </summary>
        bool compacting = false;
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset)
        {
            // Background box (first position, always visible)
            System.Drawing.Bitmap bmp = ShowChild ? RS.ComboOpen : RS.EmptyButton;
            // Three-slice drawing: the bitmap's left half goes at the left edge, its right half at
            // the right edge, and one middle pixel column is stretched across the gap, each slice
            // one pixel wider so neighbours overlap. E.g. image 20 wide, Width 100: left covers
            // X..X+11, right starts at Right-10, middle starts at X+10 with width 81.
            g.DrawImage(bmp,
                new System.Drawing.Rectangle(offset.X + X, offset.Y + Y, RS.EmptyButton.Width/2 + 1, RS.EmptyButton.Height),
                new System.Drawing.Rectangle(0, 0, RS.EmptyButton.Width/2, RS.EmptyButton.Height),
                System.Drawing.GraphicsUnit.Pixel);
            g.DrawImage(bmp,
                new System.Drawing.Rectangle(offset.X + Right - RS.EmptyButton.Width/2, offset.Y + Y, RS.EmptyButton.Width/2 + 1, RS.EmptyButton.Height),
                new System.Drawing.Rectangle(RS.EmptyButton.Width/2, 0, RS.EmptyButton.Width/2, RS.EmptyButton.Height),
                System.Drawing.GraphicsUnit.Pixel);
            g.DrawImage(bmp,
                new System.Drawing.Rectangle(offset.X + X + RS.EmptyButton.Width/2, offset.Y + Y, Width - RS.EmptyButton.Width + 1, RS.EmptyButton.Height),
                new System.Drawing.Rectangle(RS.EmptyButton.Width/2, 0, 1, RS.EmptyButton.Height),
                System.Drawing.GraphicsUnit.Pixel);

            // Text
            System.Drawing.StringFormat centered = new System.Drawing.StringFormat();
            centered.Alignment = System.Drawing.StringAlignment.Center;
            centered.LineAlignment = System.Drawing.StringAlignment.Center;
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(ForeColor);
            g.DrawString(getTextForValue(Value), Font,
                brush,
                new System.Drawing.RectangleF(X + offset.X, Y + offset.Y, Width, RS.EmptyButton.Height),
                centered);
            brush.Dispose();
            centered.Dispose();
            
            // While open, the side edges are tiled in 3-pixel strips from the middle rows of
            // RS.TextBox, the lower half of that image closes the bottom, and only then are the
            // children painted over it.
            if (ShowChild)
            {
                // Background lines leading to the end
                for (int i = 0; i < Height - (RS.TextBox.Height * 3 / 2); i += 3)
                {
                    g.DrawImage(RS.TextBox,
                        new System.Drawing.Rectangle(offset.X + X, offset.Y + Y + RS.EmptyButton.Height + i, RS.TextBox.Width / 2 + 1, 3),
                        new System.Drawing.Rectangle(0, RS.TextBox.Height / 2, RS.TextBox.Width / 2, 3),
                        System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(RS.TextBox,
                        new System.Drawing.Rectangle(offset.X + Right - RS.TextBox.Width / 2, offset.Y + Y + RS.TextBox.Height + i, RS.TextBox.Width / 2 + 1, 3),
                        new System.Drawing.Rectangle(RS.TextBox.Width / 2, RS.TextBox.Height / 2, RS.TextBox.Width / 2, 3),
                        System.Drawing.GraphicsUnit.Pixel);
                }
                // Background box (sole image that indicates end)
                g.DrawImage(RS.TextBox,
                    new System.Drawing.Rectangle(offset.X + X, offset.Y + Bottom - RS.EmptyButton.Height / 2, RS.TextBox.Width / 2 + 1, RS.TextBox.Height / 2),
                    new System.Drawing.Rectangle(0, RS.TextBox.Height / 2, RS.TextBox.Width / 2, RS.TextBox.Height / 2),
                    System.Drawing.GraphicsUnit.Pixel);
                g.DrawImage(RS.TextBox,
                    new System.Drawing.Rectangle(offset.X + Right - RS.TextBox.Width / 2, offset.Y + Bottom - RS.EmptyButton.Height / 2, RS.TextBox.Width / 2 + 1, RS.TextBox.Height / 2),
                    new System.Drawing.Rectangle(RS.TextBox.Width / 2, RS.TextBox.Height / 2, RS.TextBox.Width / 2, RS.TextBox.Height / 2),
                    System.Drawing.GraphicsUnit.Pixel);
                g.DrawImage(RS.TextBox,
                    new System.Drawing.Rectangle(offset.X + X + RS.TextBox.Width / 2, offset.Y + Bottom - RS.EmptyButton.Height / 2, Width - 2*RS.TextBox.Width / 2, RS.TextBox.Height / 2),
                    new System.Drawing.Rectangle(RS.TextBox.Width / 2, RS.TextBox.Height / 2, 3, RS.TextBox.Height / 2),
                    System.Drawing.GraphicsUnit.Pixel);

                base.Paint(g, offset);
            }
        }

        /// <summary>
        /// Each added child starts hidden, re-runs Compact when it resizes, and acts as a
        /// selectable item when clicked.
        /// </summary>
        public override void Add(TLControl tlc)
        {
            base.Add(tlc);
            tlc.Visible = false;
            tlc.Resized += new EventHandler(TLComboBox_Resized);
            tlc.Clicked += new System.Windows.Forms.MouseEventHandler(tlc_Clicked);
        }

        void tlc_Clicked(object sender, EventArgs e)
        {
            // Copies the chosen item's Value and Name onto the combo, then collapses the list.
            Value = (sender as TLControl).Value;
            Name = (sender as TLControl).Name;
            ToggleState();
        }

        public override void Compact()
        {
            if (compacting) return; compacting = true;
            // Open: children stack from PaddingY below the button, each at PaddingX with the full
            // inner width, and the height ends PaddingY past the last one. E.g. button 30, padding
            // 2, two 20-high children: tops 32 and 52, Height 74.
            if (!ShowChild)
            {
                Height = RS.EmptyButton.Height;
            }
            else
            {
                // This local Y hides the Y property; it holds the running top for the next child.
                int Y = PaddingY + RS.EmptyButton.Height;
                foreach (TLControl tlc in Controls)
                {
                    tlc.Y = Y;
                    tlc.X = PaddingX;
                    tlc.Width = Width - this.PaddingX * 2;
                    Y = tlc.Bottom;
                }
                Height = Y + PaddingY;
            }
            compacting = false;
        }
    }
}
