/*
 * Shows a picture in a window through the DirectDraw wrapper. Main builds a 240×240 form and waits
 * for Shown before Show creates the DirectDrawGraphics on it. The picture is the bitmap file named
 * by the first argument, or the one Picture draws. Show turns the bitmap into a surface and starts
 * a 200 ms timer. Each tick blits the whole surface onto the screen surface and flips. The form's
 * Disposed handler stops the timer and releases the surface and the graphics, in that order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DirectDrawWrapper;

namespace DirectDrawExample
{
    /// <summary>
    /// A window that shows a picture (the file given, or a drawn one) through DirectDraw: the
    /// picture becomes a surface, is drawn onto the back buffer, and the back buffer is flipped to
    /// the window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = "DirectDraw";
            form.StartPosition = FormStartPosition.Manual;
            form.ClientSize = new Size(240, 240);
            form.Shown += delegate { Show(form, args.Length > 0 ? new Bitmap(args[0]) : Picture()); };
            Application.Run(form);
        }

        public static DirectDrawGraphics Show(Form form, Bitmap image)
        {
            DirectDrawGraphics graphics = new DirectDrawGraphics(form, CooperativeFlags.Normal, BackbufferMode.Software);
            Surface picture = graphics.CreateSurfaceFromImage(image);
            Timer flip = new Timer();
            flip.Interval = 200;
            flip.Tick += delegate
            {
                // The destination is the whole screen surface and the source the whole picture, so
                // a picture of another size is scaled to the screen surface; the drawn 120×120
                // picture is stretched this way.
                tagRECT dest = (tagRECT)new Rectangle(0, 0, graphics.ScreenSurface.Width, graphics.ScreenSurface.Height);
                tagRECT src = (tagRECT)new Rectangle(0, 0, picture.Width, picture.Height);
                graphics.ScreenSurface.Draw(ref dest, picture, ref src, BltFlags.DDBLT_WAITNOTBUSY);
                graphics.Flip();
            };
            flip.Start();
            form.Disposed += delegate { flip.Dispose(); picture.Dispose(); graphics.Dispose(); };
            return graphics;
        }

        static Bitmap Picture()
        {
            Bitmap b = new Bitmap(120, 120);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.SteelBlue);
                g.FillEllipse(Brushes.Gold, 20, 20, 80, 80);
                g.DrawString("DirectDraw", new Font(FontFamily.GenericSansSerif, 10), Brushes.White, 18, 52);
            }
            return b;
        }
    }
}
