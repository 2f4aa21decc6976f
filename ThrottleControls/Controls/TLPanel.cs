/*
 * A vertical stacking container that draws a framed white band behind each child. Compact places
 * every child at full inner width, with half a separator image height of space above and below it.
 * Paint takes each visible child that meets the clip area. It cuts the separator image into corner
 * pieces and a stretched middle strip, draws them above and below the child, fills the row white,
 * and only then lets the base class paint the children on top. Resizes of the panel or of any
 * child re-run Compact, and a flag prevents nested runs.
 */
using System;
using System.Linq;

namespace ThrottleControls.Controls {
    public class TLPanel : TLContainer {
        public TLPanel() {
            this.Resized += new EventHandler(TLPanel_Resized);
        }

        bool compacting = false;
        void TLPanel_Resized(object sender, EventArgs e) {
            this.Compact();
        }
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset) {
            // The clip is moved into the panel's own coordinates. Subtracting the offset gives
            // parent coordinates, the result is cut to the panel bounds, then the panel position
            // is subtracted. Example: clip (0,0,240,100), offset (0,0), panel at (0,50) sized
            // 240x200 gives a local area of (0,0,240,50).
            var clip = g.ClipBounds;
            var rect = new System.Drawing.Rectangle((int)clip.X, (int)clip.Y, (int)clip.Width, (int)clip.Height);
            rect.Offset(-offset.X, -offset.Y);
            rect.Intersect(this.Bounds);
            rect.Offset(-X, -Y);
            var pt = new System.Drawing.Point(offset.X + this.X, offset.Y + this.Y);
            // Half the separator width is the corner width. The left and right halves of the image
            // supply the corners.
            int left = RS.separator.Width / 2;
            foreach (TLControl ctrl in this.Controls) {
                if (ctrl.Visible && ctrl.Bounds.IntersectsWith(rect)) {
                    // Borders above a row come from the lower half of the image, and borders below
                    // a row come from the upper half.
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X, pt.Y + ctrl.Top - RS.separator.Height / 2, left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(0, RS.separator.Height / 2, left - 1, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X, pt.Y + ctrl.Bottom, left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(0, 0, left - 1, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    // A 3-pixel-wide column starting at the corner width is stretched across the
                    // space between the two corners.
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X + left, pt.Y + ctrl.Bottom, this.Width - 2 * left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(left, 0, 3, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X + this.Width - left, pt.Y + ctrl.Top - RS.separator.Height / 2, left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(RS.separator.Width - left, RS.separator.Height / 2, left - 1, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X + this.Width - left, pt.Y + ctrl.Bottom, left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(RS.separator.Width - left, 0, left - 1, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    g.DrawImage(RS.separator, new System.Drawing.Rectangle(pt.X + left, pt.Y + ctrl.Top - RS.separator.Height / 2, this.Width - 2 * left, RS.separator.Height / 2),
                        new System.Drawing.Rectangle(left, RS.separator.Height / 2, 3, RS.separator.Height / 2),
                        System.Drawing.GraphicsUnit.Pixel);
                    // The white fill spans the full panel width between the top and bottom
                    // borders, and it is drawn before base.Paint so the children appear over it.
                    var white = new System.Drawing.SolidBrush(System.Drawing.Color.White);
                    g.FillRectangle(white,
                        new System.Drawing.Rectangle(pt.X, pt.Y + ctrl.Top, this.Width, ctrl.Height));
                    white.Dispose();
                }
            }

            base.Paint(g, offset);
        }
        public override void Add(TLControl tlc) {
            base.Add(tlc);
            this.Compact();
            tlc.Resized += new EventHandler(tlc_Resized);
        }

        void tlc_Resized(object sender, EventArgs e) {
            this.Compact();
        }

        public override void Compact() {
            if (compacting) return;
            this.compacting = true;
            int y = this.PaddingY;
            foreach (TLControl tlc in this.Controls) {
                // Example: separator height 10 and PaddingY 4 put the first child at Y = 9. A
                // 20-high child ends at 29, making y = 34, so the next child goes at 39. The panel
                // height is the last y plus PaddingY. Hidden children are placed too.
                tlc.Y = y + RS.separator.Height / 2;
                y = tlc.Bottom + RS.separator.Height / 2;
                tlc.X = this.PaddingX;
                tlc.Width = this.Width - this.PaddingX * 2;
            }
            this.Height = y + this.PaddingY;
            compacting = false;
        }
    }
}
