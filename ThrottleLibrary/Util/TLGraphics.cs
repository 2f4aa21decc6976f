using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The GDI+ graphics of a window, a bitmap or a cache buffer. GDI+ writes the alpha of what it
    /// draws, so no area is ever left to normalize.
    /// </summary>
    public class TLGraphics : ITLGraphics, IDisposable
    {
        private Graphics g;
        private IntPtr hdc = IntPtr.Zero;
        private List<Rectangle> pending = new List<Rectangle>();

        public TLGraphics(Graphics g)
        {
            this.g = g;
        }

        public Graphics Graphics { get { return g; } }

        public bool RegisterNormalizations
        {
            set { }
        }

        /// <summary>
        /// The areas drawn that a 32-bit buffer must have its alpha fixed in.
        /// </summary>
        public List<Rectangle> PendingNormalizations
        {
            get { return pending; }
        }

        public Region Clip
        {
            get { return g.Clip; }
            set { g.Clip = value; }
        }

        public Rectangle ClipBounds
        {
            get { return Rectangle.Ceiling(g.ClipBounds); }
        }

        /// <summary>
        /// Whether the rectangle meets the clip; an empty one, where it lies, so that an element
        /// without a size yet is still asked to size itself.
        /// </summary>
        public bool ClipContains(Rectangle rect)
        {
            using (Region clip = g.Clip)
                return rect.Width == 0 || rect.Height == 0 ? clip.IsVisible(rect.Location) : clip.IsVisible(rect);
        }

        public bool ClipContains(Region region)
        {
            using (Region r = region.Clone())
            using (Region clip = g.Clip)
            {
                r.Intersect(clip);
                return !r.IsEmpty(g);
            }
        }

        /// <summary>
        /// The clip in force where each device context given out was taken: what is drawn through
        /// one keeps to it, as on the device.
        /// </summary>
        private static Dictionary<IntPtr, Region> hdcClips = new Dictionary<IntPtr, Region>();

        public IntPtr GetHdc()
        {
            Region clip = g.Clip;
            hdc = g.GetHdc();
            lock (hdcClips) hdcClips[hdc] = clip;
            return hdc;
        }

        public void ReleaseHdc()
        {
            lock (hdcClips) hdcClips.Remove(hdc);
            g.ReleaseHdc(hdc);
            hdc = IntPtr.Zero;
        }

        /// <summary>
        /// A graphics drawing through a device context, within the clip where it was taken.
        /// </summary>
        public static Graphics FromHdc(IntPtr hdc)
        {
            Graphics dest = Graphics.FromHdc(hdc);
            Region clip;
            lock (hdcClips)
                if (hdcClips.TryGetValue(hdc, out clip)) dest.Clip = clip;
            return dest;
        }

        public SizeF MeasureString(string text, Font font)
        {
            return g.MeasureString(text, font);
        }

        public void DrawImage(ThrottleImage image, Rectangle dest)
        {
            Bitmap b = image.Bitmap;
            if (b != null)
                g.DrawImage(b, dest, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel);
        }

        public void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes)
        {
            g.DrawImage(image, dest, srcX, srcY, srcWidth, srcHeight, unit, attributes);
        }

        public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            g.DrawLine(pen, x1, y1, x2, y2);
        }

        public void DrawString(string text, Font font, Brush brush, RectangleF layout, StringFormat format)
        {
            g.DrawString(text, font, brush, layout, format);
        }

        public void Clear(Color color)
        {
            g.Clear(color);
        }

        public void Dispose()
        {
            g.Dispose();
        }
    }
}
