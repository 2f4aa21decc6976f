/*
 * Wraps a 100 by 100 form in DirectDrawGraphics with a software back buffer and blits a 10 by 10
 * red-and-blue bitmap onto the screen surface, scaled to 40 by 40. It then flips and reads pixels
 * back from the window through Xlib to check which colour landed where. Shown opens its own
 * display connection for every read and fetches a one-pixel image at the requested point.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectDrawWrapper;
using Xunit;

namespace Tests.DirectDraw
{
    /// <summary>
    /// The DirectDraw wrapper over a window, on the stand-in ddraw.
    /// </summary>
    public class DirectDrawTests
    {
        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        static extern IntPtr XGetImage(IntPtr display, IntPtr window, int x, int y, uint w, uint h, UIntPtr planes, int format);
        [DllImport("libX11.so.6")]
        static extern UIntPtr XGetPixel(IntPtr image, int x, int y);
        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// What the window shows at a point, as 0xRRGGBB.
        /// </summary>
        static uint Shown(Control window, int x, int y)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            // A 1 by 1 image at (x, y) over all planes.
            IntPtr image = XGetImage(display, window.Handle, x, y, 1, 1, new UIntPtr(0xFFFFFFFF), 2);
            // The mask keeps the low 24 bits in the 0xRRGGBB layout.
            uint pixel = (uint)XGetPixel(image, 0, 0) & 0xFFFFFF;
            XCloseDisplay(display);
            return pixel;
        }

        [Fact]
        public void APictureDrawnThroughASurfaceIsFlippedToTheWindow()
        {
            using (Form form = Ui.Show(new Form()))
            {
                form.ClientSize = new Size(100, 100);
                Application.DoEvents();
                Bitmap picture = new Bitmap(10, 10);
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.Red);
                    // The left half stays red and columns 5 to 9 turn blue.
                    g.FillRectangle(Brushes.Blue, 5, 0, 5, 10);
                }
                using (DirectDrawGraphics graphics = new DirectDrawGraphics(form, CooperativeFlags.Normal, BackbufferMode.Software))
                using (Surface surface = graphics.CreateSurfaceFromImage(picture))
                {
                    Assert.Equal(10, surface.Width);
                    // The screen surface takes the form's client size.
                    Assert.Equal(form.ClientSize, new Size(graphics.ScreenSurface.Width, graphics.ScreenSurface.Height));
                    tagRECT dest = new Rectangle(0, 0, 40, 40), src = new Rectangle(0, 0, 10, 10);
                    graphics.ScreenSurface.Draw(ref dest, surface, ref src, BltFlags.DDBLT_WAITNOTBUSY);
                    graphics.Flip();
                    // The scale is 10 to 40, so window x 5 maps to source column 1, which is red,
                    // and x 30 maps to column 7, which is blue.
                    Assert.Equal(0xFF0000u, Shown(form, 5, 20));
                    Assert.Equal(0x0000FFu, Shown(form, 30, 20));
                }
            }
        }
    }
}
