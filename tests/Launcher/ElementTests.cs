using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.Util;
using ThrottleLibrary.util;
using Xunit;

namespace Tests.Launcher
{
    /// <summary>
    /// Theme elements in the launcher, on a theme of the test's own: bitmap-font text, a widget
    /// group and a contacts group with actions.
    /// </summary>
    public class ElementTests : DeviceTest, IDisposable
    {
        Form form;
        PageContainerWrapper window;
        // Glyphs beside the program, where a relative textimages path points.
        readonly string font = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "font-" + Guid.NewGuid().ToString("N"));

        public ElementTests()
        {
            Directory.CreateDirectory(font);
            using (Bitmap seven = new Bitmap(8, 8))
            {
                Graphics.FromImage(seven).Clear(Color.Red);
                seven.Save(Path.Combine(font, "7.png"));
            }
            string theme = Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example");
            Directory.CreateDirectory(Path.Combine(theme, "Widgets/Wide"));
            File.WriteAllText(Path.Combine(theme, "Widgets/Wide/widget.xml"), "<panel name=\"Wide\"><text name=\"WideText\" text=\"wide\" width=\"300\" height=\"16\" /></panel>");
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Elements\"><page name=\"P\" layout=\"Cols\" cols=\"1\">"
                + "<text name=\"Glyphs\" text=\"7\" textimages=\"" + Path.GetFileName(font) + "\\#$char#.png\" width=\"40\" height=\"20\" />"
                + "<panel name=\"Group\"><text name=\"Narrow\" text=\"n\" width=\"100\" height=\"16\" /><widgets name=\"Wide\" containerresizex=\"false\" /></panel>"
                + "<row name=\"Contacts\" dock=\"width\" scrollingmode=\"Kinetic\" height=\"60\" layout=\"Rows\" rows=\"1\">"
                + "<contacts name=\"FamilyGroup\" categoryfilter=\"Family\" showcategories=\"true\" width=\"48\" height=\"48\"><icon name=\"Call\" path=\".\\icon.png\" width=\"24\" height=\"24\" /></contacts>"
                + "</row></page></configuration></theme>");
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
            window = (PageContainerWrapper)form.Controls[0];
            Pump(delegate { return false; }, 200);
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(font, true);
        }

        [Fact]
        public void BitmapFontGlyphsComeFromThePathBesideTheProgram()
        {
            Bitmap shot = new Bitmap(window.Width, window.Height);
            window.Cycle(new TLGraphics(Graphics.FromImage(shot)));
            Point p = IMacro.FindObject("Glyphs").AbsolutePosition;
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(p.X + 4, p.Y + 4).ToArgb());
        }

        [Fact]
        public void AWidgetThatMayNotWidenItsGroupKeepsWithinIt()
        {
            Assert.Equal(IMacro.FindObject("Narrow").Width, IMacro.FindObject("Group").Width);
            Assert.Equal(IMacro.FindObject("Narrow").Width, IMacro.FindObject("WideText").Parent.Width);
        }

        [Fact]
        public void ContactActionsHaveACaptionedSeparator()
        {
            Assert.IsType<Separator>(IMacro.FindObject("Family"));
            Assert.IsType<Separator>(IMacro.FindObject("Actions"));
            Assert.Null(IMacro.FindObject("_ContactActions"));
            Assert.NotNull(IMacro.FindObject("Call"));
        }
    }
}
