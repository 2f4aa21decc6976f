/*
 * Runs the launcher with GlobalSettings.UseDirectDraw set and checks that drawing goes through
 * OGLGraphics. The constructor sets the flag before opening the form, and Dispose clears it after
 * closing the form, so tests that follow in the same process see it off. The theme has a page with
 * a text and an animation, plus a Dock row with Direct scrolling. Shot renders one cycle of the
 * window into a bitmap, and Drawn tests a widget's rectangle in that bitmap for any non-black
 * pixel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ThrottleLibrary.model;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;
using Xunit;

namespace Tests.Launcher
{
    /// <summary>
    /// The launcher with hardware acceleration on, over the stand-in OpenGL ES driver.
    /// </summary>
    public class HardwareTests : DeviceTest, IDisposable
    {
        Form form;
        PageContainerWrapper window;

        public HardwareTests()
        {
            // Set before Program.Open, so the window is created with the flag already on. The
            // first test reads the resulting renderer back from the non-public backGraphics field.
            GlobalSettings.UseDirectDraw = true;
            string theme = Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example");
            // Overwrites the example theme's config.xml with a smaller one. The icon and animation
            // paths start with ".\", relative to the theme folder.
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Hardware\"><page name=\"P\" layout=\"Cols\" cols=\"1\">"
                + "<text name=\"Hello\" text=\"Hello\" width=\"100\" height=\"20\" />"
                + "<animation name=\"Anim\" path=\".\\anim.png\" times=\"0\" width=\"24\" height=\"24\" />"
                + "</page><row name=\"Dock\" scrollingmode=\"Direct\" height=\"60\" width=\"240\" layout=\"Rows\" rows=\"1\">"
                + "<icon name=\"A\" path=\".\\icon.png\" width=\"48\" height=\"48\" /><icon name=\"B\" path=\".\\icon.png\" width=\"48\" height=\"48\" />"
                + "</row></configuration></theme>");
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
            // The window is taken as the form's first control, and the cast throws if it is
            // anything else.
            window = (PageContainerWrapper)form.Controls[0];
        }

        public void Dispose()
        {
            form.Dispose();
            GlobalSettings.UseDirectDraw = false;
        }

        Bitmap Shot()
        {
            // Lets pending messages run before the frame is drawn into the bitmap.
            Application.DoEvents();
            Bitmap shot = new Bitmap(window.Width, window.Height);
            window.Cycle(new OGLGraphics(Graphics.FromImage(shot)));
            return shot;
        }

        static bool Drawn(Bitmap shot, RootObject ro)
        {
            Point p = ro.AbsolutePosition;
            // Scans every pixel of the object's rectangle from its absolute position. It returns
            // on the first non-black pixel, so a single lit pixel is enough.
            for (int x = p.X; x < p.X + ro.Width; x++)
                for (int y = p.Y; y < p.Y + ro.Height; y++)
                    if (shot.GetPixel(x, y).ToArgb() != Color.Black.ToArgb()) return true;
            return false;
        }

        [Fact]
        public void TheWindowPaintsTextsAndAnimationsThroughTheHardwareRenderer()
        {
            Assert.True(GlobalSettings.IsHWAvailable);
            Assert.IsType<OGLGraphics>(typeof(PageContainerWrapper).GetField("backGraphics", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window));
            // Hiding the dock before the shot keeps its pixels out of the bitmap.
            IMacro.FindObject("Dock").Visible = false;
            Bitmap shot = Shot();
            Assert.True(Drawn(shot, IMacro.FindObject("Hello")));
            Assert.True(Drawn(shot, IMacro.FindObject("Anim")));
        }

        [Fact]
        public void ADirectRowDragShowsItsDimmedLayer()
        {
            RootObject a = IMacro.FindObject("A");
            Point p = a.AbsolutePosition;
            // Presses in the middle of icon A and moves 10 pixels right without releasing, so the
            // Direct row is mid-drag when the top layer is inspected.
            p.Offset(a.Width / 2, a.Height / 2);
            Ui.Down(window, p);
            Ui.MoveTo(window, new Point(p.X + 10, p.Y));
            ThrottleLibrary.model.inst.Image layer = null;
            // Looks for a visible Image in the top layer whose picture is an OpenGLImage. If
            // several match, the last one wins.
            foreach (RootObject ro in window.TopLayer.Items)
                if (ro is ThrottleLibrary.model.inst.Image && ro.Visible && ((ThrottleLibrary.model.inst.Image)ro).Picture is OpenGLImage)
                    layer = (ThrottleLibrary.model.inst.Image)ro;
            Assert.NotNull(layer);
            Assert.Equal(196, ((OpenGLImage)layer.Picture).Alpha);
            // Releases the press so the row is not left mid-drag when the form is disposed.
            Ui.Up(window, new Point(p.X + 10, p.Y));
        }
    }
}
