/*
 * An image-only control. Assigning a picture sizes the control to that picture, and painting
 * copies the picture at the control's position shifted by the parent's offset.
 */
namespace ThrottleControls.Controls {
    public class TLButton : TLControl {

        public System.Drawing.Image Picture {
            get { return picture; }
            set {
                picture = value;
                // The control always takes the picture's size, so containers that lay it out read
                // the new width and height after each picture change.
                this.Width = value.Width;
                this.Height = value.Height;
            }
        }
        private System.Drawing.Image picture = null;
        public TLButton() {
        }
        public override void Paint(System.Drawing.Graphics g, System.Drawing.Point offset) {
            // Source and destination rectangles have equal sizes, so the picture is drawn
            // unscaled, pixel for pixel.
            g.DrawImage(this.Picture,
                new System.Drawing.Rectangle(offset.X + X, offset.Y + Y, this.Picture.Width, this.Picture.Height),
                new System.Drawing.Rectangle(0, 0, this.Picture.Width, this.Picture.Height),
                System.Drawing.GraphicsUnit.Pixel);
        }
    }
}
