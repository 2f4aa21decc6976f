using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// A 32-bit ARGB off-screen buffer, the cache of a container. hDC draws into it; Paint lays it
    /// over another device context with a constant alpha.
    /// </summary>
    public class BM_Buffer : IDisposable
    {
        private Bitmap bitmap;
        private Graphics graphics;
        private IntPtr hdc;
        public TLGraphics g;

        public BM_Buffer(int w, int h, bool alpha)
        {
            bitmap = new Bitmap(Math.Max(w, 1), Math.Max(h, 1), alpha ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb);
            graphics = Graphics.FromImage(bitmap);
            // Under Mono the device context is the GDI+ graphics itself: it stays valid once
            // released, and the graphics is not left busy.
            hdc = graphics.GetHdc();
            graphics.ReleaseHdc(hdc);
            g = new TLGraphics(Graphics.FromImage(bitmap));
        }

        public int Width { get { return bitmap.Width; } }
        public int Height { get { return bitmap.Height; } }
        public IntPtr hDC { get { return hdc; } }
        public Bitmap Bitmap { get { return bitmap; } }

        /// <summary>
        /// Draws the buffer at (x, y) of the destination, within its clip, its pixels weighted by
        /// alpha/255.
        /// </summary>
        public void Paint(IntPtr destHdc, int x, int y, byte alpha)
        {
            using (Graphics dest = TLGraphics.FromHdc(destHdc))
            using (ImageAttributes ia = new ImageAttributes())
            {
                ColorMatrix cm = new ColorMatrix();
                cm.Matrix33 = alpha / 255f;
                ia.SetColorMatrix(cm);
                dest.DrawImage(bitmap, new Rectangle(x, y, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, ia);
            }
        }

        /// <summary>
        /// Rotates the contents by degrees about center, in place.
        /// </summary>
        public void Rotate(float degrees, Point center)
        {
            using (Bitmap copy = (Bitmap)bitmap.Clone())
            using (Graphics gr = Graphics.FromImage(bitmap))
            {
                gr.CompositingMode = CompositingMode.SourceCopy;
                gr.Clear(Color.Transparent);
                gr.CompositingMode = CompositingMode.SourceOver;
                gr.TranslateTransform(center.X, center.Y);
                gr.RotateTransform(degrees);
                gr.TranslateTransform(-center.X, -center.Y);
                gr.DrawImage(copy, 0, 0, copy.Width, copy.Height);
            }
        }

        /// <summary>
        /// Fixes the alpha of areas drawn without it; GDI+ leaves none.
        /// </summary>
        public void Normalize(List<Rectangle> areas)
        {
            areas.Clear();
        }

        public void Dispose()
        {
            graphics.Dispose();
            g.Dispose();
            bitmap.Dispose();
        }
    }
}
