using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ThrottleLibrary.Util.Images
{
    /// <summary>
    /// An image that turns about a centre point, as a clock hand about its pivot.
    /// </summary>
    public class ThrottleImgRotable : ThrottleImage
    {
        private Point center;

        public ThrottleImgRotable(Bitmap bitmap) : base(bitmap)
        {
            center = new Point(bitmap.Width / 2, bitmap.Height / 2);
        }

        public Point Center { get { return center; } }

        public void SetCenter(int x, int y)
        {
            center = new Point(x, y);
        }

        /// <summary>
        /// A new image holding this one turned clockwise by degrees about Center; its Center is
        /// where the pivot lands, in a canvas large enough for any angle.
        /// </summary>
        public ThrottleImage Rotate(double degrees)
        {
            // The canvas is centred on the pivot, with room for the farthest corner.
            int r = (int)Math.Ceiling(Math.Sqrt(Math.Pow(Math.Max(center.X, Width - center.X), 2) + Math.Pow(Math.Max(center.Y, Height - center.Y), 2)));
            Bitmap b = new Bitmap(2 * r, 2 * r);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.TranslateTransform(r, r);
                g.RotateTransform((float)degrees);
                g.DrawImage(Bitmap, -center.X, -center.Y, Width, Height);
            }
            ThrottleImgRotable rotated = new ThrottleImgRotable(b);
            rotated.SetCenter(r, r);
            return rotated;
        }
    }
}
