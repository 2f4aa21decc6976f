/*
 * Writes a theme of its own, with a config.xml and a widget too wide for its group, and opens the
 * launcher on it. It then checks the laid-out objects, found by name through IMacro.FindObject,
 * and the pixels of an offscreen render. xUnit makes a new instance for each test, so every test
 * gets its own font folder, a freshly opened launcher form and a Dispose. Shot draws the page
 * container once into a bitmap through TLGraphics.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.Util;
using Xunit;

namespace Tests.Launcher
{
    /// <summary>
    /// Theme elements in the launcher, on a theme of the test's own: bitmap-font text, a widget
    /// group, a contacts group with actions and a row narrower than what it holds.
    /// </summary>
    public class ElementTests : DeviceTest, IDisposable
    {
        /// <summary>
        /// The launcher form, disposed together with the instance.
        /// </summary>
        Form form;
        /// <summary>
        /// The form's first control, which holds the pages and is what Shot draws.
        /// </summary>
        PageContainerWrapper window;
        // Glyphs beside the program, where a relative textimages path points.
        readonly string font = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "font-" + Guid.NewGuid().ToString("N"));

        public ElementTests()
        {
            // The only glyph is a red 8 by 8 7.png, so every 7 drawn in this bitmap font shows
            // red.
            Directory.CreateDirectory(font);
            using (Bitmap seven = new Bitmap(8, 8))
            {
                Graphics.FromImage(seven).Clear(Color.Red);
                seven.Save(Path.Combine(font, "7.png"));
            }
            string theme = Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example");
            // A widget whose text is 300 wide, wider than the group's 100-wide text.
            Directory.CreateDirectory(Path.Combine(theme, "Widgets/Wide"));
            File.WriteAllText(Path.Combine(theme, "Widgets/Wide/widget.xml"), "<panel name=\"Wide\"><text name=\"WideText\" text=\"wide\" width=\"300\" height=\"16\" /></panel>");
            // One single-column page holds four things: a two-line glyph text, a group whose
            // widget may not widen it, a kinetic contacts row filtered to Family with a Call icon,
            // and a 40-wide row holding a 100-wide glyph text. The textimages path is relative:
            // the font folder's name followed by the glyph pattern.
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Elements\"><skin textcolor=\"255,255,0\" /><page name=\"P\" layout=\"Cols\" cols=\"1\">"
                + "<text name=\"Glyphs\" text=\"7&#10;7\" textimages=\"" + Path.GetFileName(font) + "\\#$char#.png\" width=\"40\" height=\"40\" />"
                + "<panel name=\"Group\"><text name=\"Narrow\" text=\"n\" width=\"100\" height=\"16\" /><widgets name=\"Wide\" containerresizex=\"false\" /></panel>"
                + "<row name=\"Contacts\" dock=\"width\" scrollingmode=\"Kinetic\" height=\"60\" layout=\"Rows\" rows=\"1\">"
                + "<contacts name=\"FamilyGroup\" categoryfilter=\"Family\" showcategories=\"true\" width=\"48\" height=\"48\"><icon name=\"Call\" path=\".\\icon.png\" width=\"24\" height=\"24\" /></contacts>"
                + "</row><row name=\"Strip\" scrollingmode=\"Kinetic\" width=\"40\" height=\"20\" layout=\"Rows\" rows=\"1\">"
                + "<text name=\"Sevens\" text=\"7777777777\" textimages=\"" + Path.GetFileName(font) + "\\#$char#.png\" width=\"100\" height=\"20\" />"
                + "</row></page></configuration></theme>");
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
            window = (PageContainerWrapper)form.Controls[0];
            // Pumps messages with a condition that never holds, giving the launcher the full
            // allowance to load and lay out.
            Pump(delegate { return false; }, 200);
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(font, true);
        }

        Bitmap Shot()
        {
            Bitmap shot = new Bitmap(window.Width, window.Height);
            window.Cycle(new TLGraphics(Graphics.FromImage(shot)));
            return shot;
        }

        [Fact]
        public void BitmapFontGlyphsComeFromThePathBesideTheProgram()
        {
            Bitmap shot = Shot();
            Point p = IMacro.FindObject("Glyphs").AbsolutePosition;
            // Four pixels into the text falls inside the first red glyph.
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(p.X + 4, p.Y + 4).ToArgb());
            // After a line break, the next glyph starts a line below, at the left.
            int size = (int)(8 * Config.Current.VGACompat);
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(p.X + 4, p.Y + size + 4).ToArgb());
        }

        [Fact]
        public void AWidgetThatMayNotWidenItsGroupKeepsWithinIt()
        {
            // The group keeps Narrow's width, and the widget's parent is held to the same width.
            Assert.Equal(IMacro.FindObject("Narrow").Width, IMacro.FindObject("Group").Width);
            Assert.Equal(IMacro.FindObject("Narrow").Width, IMacro.FindObject("WideText").Parent.Width);
        }

        [Fact]
        public void ContactActionsHaveACaptionedSeparator()
        {
            // The Family category caption and the Actions caption are both separators. The
            // internal name is not found, while the Call icon is.
            Assert.IsType<Separator>(IMacro.FindObject("Family"));
            Assert.IsType<Separator>(IMacro.FindObject("Actions"));
            Assert.Null(IMacro.FindObject("_ContactActions"));
            Assert.NotNull(IMacro.FindObject("Call"));
            // The caption, drawn turned in the row, is in the skin's yellow over the black behind
            // it: no white box and no other colour at the letters' edges.
            Bitmap shot = Shot();
            RootObject actions = ((Separator)IMacro.FindObject("Actions")).MySeparator;
            Point p = actions.AbsolutePosition;
            int yellow = 0;
            // Columns from two pixels in are scanned over the caption's full height.
            for (int x = p.X + 2; x < p.X + actions.Width; x++)
                for (int y = p.Y; y < p.Y + actions.Height; y++)
                {
                    Color c = shot.GetPixel(x, y);
                    // Blue at zero with equal red and green allows only black-to-yellow shades.
                    // Any white or other colour fails the assert and names the pixel.
                    Assert.True(c.B == 0 && c.R == c.G, c + " at " + x + "," + y);
                    if (c.R == 255) yellow++;
                }
            // At least one pixel must be full yellow, which shows the caption was drawn.
            Assert.NotEqual(0, yellow);
        }

        [Fact]
        public void ARowDrawsNothingOutsideItsBox()
        {
            IMacro strip = IMacro.FindObject("Strip");
            Point p = strip.AbsolutePosition;
            Bitmap shot = Shot();
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(p.X + 4, p.Y + 4).ToArgb());
            // Four pixels past the strip's right edge is still inside the 100-wide text's extent,
            // yet that pixel must not be red.
            Assert.NotEqual(Color.Red.ToArgb(), shot.GetPixel(p.X + strip.Width + 4, p.Y + 4).ToArgb());
        }
    }
}
