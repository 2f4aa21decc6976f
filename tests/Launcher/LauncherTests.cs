/*
 * Opens the launcher on the example theme under Root and drives it with taps and drags on the
 * window, then checks pages, rows, scripts, plugins and program starts. Started reads
 * Windows/started.log, where the launched command lines are expected to appear, so a test pumps
 * until that text shows up after a tap. This class's Pump hides the base one: besides pumping
 * messages, it ticks the physics Timer by hand on every step. Each test gets a fresh form from the
 * constructor, and Dispose closes it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros.plugins;
using ThrottleLibrary.Util;
using Xunit;

namespace Tests.Launcher
{
    /// <summary>
    /// The launcher on the example theme of the stand-in device, driven as a user drives it.
    /// </summary>
    public class LauncherTests : DeviceTest, IDisposable
    {
        Form form;
        PageContainerWrapper window;

        public LauncherTests()
        {
            form = ThrottleLauncher.Program.Open(Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example"), "");
            form.Show();
            window = (PageContainerWrapper)form.Controls[0];
            // Runs 200 ms with a condition that is never true, so startup work can settle before
            // any test begins.
            Pump(delegate { return false; }, 200);
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Steps 20 ms at a time up to ms. Each step pumps messages, fires one physics Timer tick
        /// and sleeps. It stops early once done returns true and returns silently on timeout,
        /// leaving the caller's assertion to report the failure. With the default 3000, that is at
        /// most 150 steps.
        /// </summary>
        new static void Pump(Func<bool> done, int ms = 3000)
        {
            for (int t = 0; t < ms && !done(); t += 20)
            {
                Application.DoEvents();
                ThrottleLibrary.model.physics.Timer.Tick(null, EventArgs.Empty);
                Thread.Sleep(20);
            }
        }

        static IMacro Find(string name)
        {
            return IMacro.FindObject(name);
        }

        static Point Middle(RootObject ro)
        {
            Point p = ro.AbsolutePosition;
            // Uses integer halves, so a 25-pixel-wide object at X 100 gives X 112.
            return new Point(p.X + ro.Width / 2, p.Y + ro.Height / 2);
        }

        void Tap(string name)
        {
            // Find returns null for an unknown name, and that would throw here.
            Ui.Tap(window, Middle(Find(name)));
        }

        void Drag(Point from, Point to)
        {
            Ui.Down(window, from);
            // Moves in four even steps. A move of -200 in X passes through -50, -100, -150 and
            // -200, so the row sees motion before the release.
            for (int i = 1; i <= 4; i++)
                Ui.MoveTo(window, new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4));
            Ui.Up(window, to);
        }

        string Started()
        {
            string log = Path.Combine(Root, "Windows/started.log");
            // A missing log reads as empty, so waits on it simply keep polling.
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        [Fact]
        public void FirstPageShowsAndAnIconStartsItsProgram()
        {
            Assert.Equal("Home", window.CurrentPage.Name);
            Bitmap shot = new Bitmap(window.Width, window.Height);
            window.Cycle(new TLGraphics(Graphics.FromImage(shot)));
            Point calc = Middle(Find("Calc"));
            // Samples the pixel 10 above the icon's centre and expects it not to be black, as
            // proof that something was drawn there.
            Assert.NotEqual(Color.Black.ToArgb(), shot.GetPixel(calc.X, calc.Y - 10).ToArgb());
            // The dock, sized by the theme and anchored right and centred, lies at the window's right edge.
            IMacro dock = Find("Dock");
            // A tolerance of one pixel on each side absorbs rounding in the right anchoring.
            Assert.InRange(dock.AbsolutePosition.X + dock.Width, window.Width - 1, window.Width + 1);
            // Checks vertical centring: for example, a 320-high window and a 60-high dock give Y
            // 130.
            Assert.Equal((window.Height - dock.Height) / 2, dock.AbsolutePosition.Y);
            Tap("Calc");
            Pump(delegate { return Started().Contains("calc.exe"); });
            Assert.Contains("calc.exe", Started());
            Tap("Phone");
            Pump(delegate { return Started().Contains("cprog.exe"); });
            // Checks the whole command line, arguments included, not just the program name.
            Assert.Contains("cprog.exe -n -url tel:+34600000101", Started());
        }

        [Fact]
        public void AChosenThemeThatIsGoneStartsTheFirstInstalledOne()
        {
            // Points MainAppSetup at a theme folder that does not exist before Main runs. The
            // finally block empties the value again.
            Registry.SetValue(KEY.TrimEnd('\\'), "MainAppSetup", Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Gone"));
            string shown = null;
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer();
            close.Interval = 100;
            // Main runs its own message loop and does not return while its form is open. A 100 ms
            // timer on that loop records the loaded path, then closes the last open form other
            // than the test's own, which lets Main return.
            close.Tick += delegate
            {
                close.Stop();
                shown = Config.Current.path;
                Application.OpenForms.Cast<Form>().Last(f => f != form).Close();
            };
            close.Start();
            try
            {
                typeof(ThrottleLauncher.Program).GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                close.Dispose();
                Registry.SetValue(KEY.TrimEnd('\\'), "MainAppSetup", "");
            }
            // Backslashes are turned into slashes so the path compares equal to the expected one.
            Assert.Equal(Path.Combine(Root, "Program Files/ThrottleLauncher/setups/Example"), shown.Replace('\\', '/'));
        }

        [Fact]
        public void TheDockStartsTheIconItShows()
        {
            IMacro dock = Find("Dock");
            // Item 1 of the top layer is taken as the image the dock shows during a drag. Its
            // picture is read while the finger is still down, before Up.
            ThrottleLibrary.model.inst.Image shown = (ThrottleLibrary.model.inst.Image)window.TopLayer.Items[1];
            Point p = dock.AbsolutePosition;
            // Presses 2 pixels in from the dock's left edge, then slides to three quarters of its
            // width, at half its height.
            Ui.Down(window, new Point(p.X + 2, p.Y + dock.Height / 2));
            Point end = new Point(p.X + dock.Width * 3 / 4, p.Y + dock.Height / 2);
            Ui.MoveTo(window, end);
            ThrottleLibrary.Util.Images.ThrottleImage picture = shown.Picture;
            Ui.Up(window, end);
            Pump(delegate { return Started() != ""; });
            // The first word of the log is the program name, which is mapped to the dock item that
            // starts it. That item's big icon must be the very picture object shown at release.
            string started = Started().Split(' ')[0];
            Assert.Same(((ThrottleLibrary.model.macros.Icono)Find(started == "calc.exe" ? "DockCalc" : started == "notes.exe" ? "DockNotes" : "DockBubble")).GetBigIcon(), picture);
        }

        [Fact]
        public void PageButtonsSwitchPagesAndShowTheCurrentOne()
        {
            Assert.Equal(States.Selected, Find("HomeButton").Status);
            // A tapped page button makes its page current and becomes Selected, the other button
            // returns to Normal, and the old page is hidden.
            Tap("SecondButton");
            Assert.Equal("Second", window.CurrentPage.Name);
            Assert.Equal(States.Selected, Find("SecondButton").Status);
            Assert.Equal(States.Normal, Find("HomeButton").Status);
            Assert.False(Find("Home").Visible);
        }

        [Fact]
        public void RowsFlickInsideTheirBoundsAndPagedRowsSnap()
        {
            IContainer apps = (IContainer)Find("Apps");
            // The row's last item is treated as the strip that scrolls. Its X goes negative as it
            // moves left.
            RootObject strip = apps.Items[apps.Items.Count - 1];
            Point start = Middle(apps);
            Drag(start, new Point(start.X - 200, start.Y));
            Pump(delegate { return false; }, 1500);
            // After the flick, the strip's X must lie between apps.Width - strip.Width (fully
            // scrolled) and -1 (moved at least one pixel).
            Assert.InRange(strip.X, apps.Width - strip.Width, -1);
            // The live text shows the row's scroll.
            Pump(delegate { return ((ThrottleLibrary.model.inst.Text)((IContainer)Find("Scroll")).Items[1]).Value == "Scroll " + (-strip.X); }, 1500);
            Assert.Equal("Scroll " + (-strip.X), ((ThrottleLibrary.model.inst.Text)((IContainer)Find("Scroll")).Items[1]).Value);

            IContainer paged = (IContainer)Find("Paged");
            RootObject pages = paged.Items[paged.Items.Count - 1];
            start = Middle(paged);
            Drag(start, new Point(start.X - 150, start.Y));
            // A 150-pixel drag on the paged row must settle exactly one page along, at
            // -paged.Width.
            Pump(delegate { return pages.X == -paged.Width; });
            Assert.Equal(-paged.Width, pages.X);
        }

        [Fact]
        public void SwipesAndClicksRunTheirScripts()
        {
            IMacro box = Find("Box");
            int x = box.X;
            // The finger going left is the OnSwipeLeft of the box, whose script moves it left.
            Point start = Middle(Find("Toggle"));
            Drag(start, new Point(start.X - 70, start.Y));
            // The script moves the box by 20 scaled by Config.Current.VGACompat. With VGACompat 2,
            // for example, the box ends 40 pixels to the left.
            Pump(delegate { return box.X == x - 20 * Config.Current.VGACompat; });
            Assert.Equal(x - 20 * Config.Current.VGACompat, box.X);

            Tap("Toggle");
            // Each tap on Toggle flips the Picture's visibility, so two taps restore it.
            Assert.False(Find("Picture").Visible);
            Tap("Toggle");
            Assert.True(Find("Picture").Visible);

            Tap("Hide");
            // Hide ends with the box invisible at Transparency 0. Show brings Transparency back to
            // 255 with the box visible.
            Pump(delegate { return !box.Visible; });
            Assert.Equal(0, box.Transparency);
            Tap("Show");
            Pump(delegate { return box.Transparency == 255; });
            Assert.True(box.Visible);
        }

        static string TextOf(string name)
        {
            // Reads item 1 of the named container as its Text. The captioned objects used here
            // hold their text at that index.
            return ((ThrottleLibrary.model.inst.Text)((IContainer)Find(name)).Items[1]).Value;
        }

        [Fact]
        public void PluginsShowTheirValuesAndRowPluginsTheirWindows()
        {
            // Thirty empty documents give the random-file plugin many files to choose from for the
            // retry loop below.
            for (int i = 0; i < 30; i++)
                File.WriteAllText(Path.Combine(Root, "My Documents/Doc" + i + ".txt"), "");
            string pim = Path.Combine(Root, "Windows/pim.xml");
            // Adds an appointment at 09:00 today. Today's mark in the calendar's month is checked
            // later.
            File.WriteAllText(pim, File.ReadAllText(pim).Replace("</pim>", "<appointment id=\"209\" start=\"" + DateTime.Today.AddHours(9).ToString("s") + "\" /></pim>"));
            Tap("PluginsButton");
            // Waits until the moon text has its number filled in, which reads "Moon phase  of 28"
            // while it is empty, and until a file name is shown.
            Pump(delegate { return TextOf("MoonText") != "Moon phase  of 28" && TextOf("RandomText") != ""; });
            // Accepts any phase from 0 to 27.
            Assert.Matches("^Moon phase ([0-9]|1[0-9]|2[0-7]) of 28$", TextOf("MoonText"));
            string file = TextOf("RandomText");
            Assert.True(File.Exists(Path.Combine(Root, "My Documents/" + file)));
            // Taps Another up to ten times until the shown name changes, since a random pick may
            // repeat the same file.
            for (int i = 0; i < 10 && TextOf("RandomText") == file; i++)
            {
                Tap("Another");
                Pump(delegate { return TextOf("RandomText") != file; }, 300);
            }
            Assert.NotEqual(file, TextOf("RandomText"));

            // The calendar: a swipe to the left shows the next month, whose first shown day a tap opens.
            Control calendar = window.Controls.Cast<Control>().First(c => c is ThrottleLauncher.PluginFrameWork.RowPlugin && !(c is TodayPluginWrapper));
            // Shown, it takes the screen's width.
            Pump(delegate { return calendar.Visible && calendar.Width == Screen.PrimaryScreen.Bounds.Width; });
            Assert.True(calendar.Visible);
            // Its window sits at the position of the theme's Calendar object.
            Assert.Equal(Find("Calendar").AbsolutePosition, calendar.Location);
            // Its month knows today's appointment.
            System.Collections.IList months = (System.Collections.IList)calendar.GetType().GetField("DateInfoStack").GetValue(calendar);
            // Reads the DateInfoStack field and the Appointments dictionary of its first month by
            // reflection. Today is keyed by DateTime.Today.ToFileTimeUtc().
            Func<bool> marked = delegate { return months.Count > 0 && ((System.Collections.IDictionary)months[0].GetType().GetProperty("Appointments").GetValue(months[0], null)).Contains(DateTime.Today.ToFileTimeUtc()); };
            Pump(marked);
            Assert.True(marked());
            // The pointer moved over it without a press leaves the month.
            Ui.MoveTo(calendar, new Point(calendar.Width - 10, 60), MouseButtons.None);
            // Presses 10 pixels from the right edge, then moves left in 40-pixel steps and
            // releases at 10, making a leftward swipe across the calendar.
            Ui.Down(calendar, new Point(calendar.Width - 10, 60));
            for (int x = calendar.Width - 40; x > 0; x -= 40)
                Ui.MoveTo(calendar, new Point(x, 60));
            Ui.Up(calendar, new Point(10, 60));
            Pump(delegate { return false; }, 200);
            // month is the first of next month. first steps back from it to the first day of its
            // week, which is the grid's top-left cell.
            DateTime month = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1), first = month;
            while (first.DayOfWeek != System.Globalization.DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek) first = first.AddDays(-1);
            // The cells as drawn: the day names' row under the title, then the weeks share the rest.
            int zoom = Screen.PrimaryScreen.WorkingArea.Width > 320 ? 2 : 1;
            // Weeks shown are the days of the month plus the leading days, over 7, rounded up. For
            // example, 30 days with 2 leading days gives ceil(32/7) = 5.
            int weeks = (int)Math.Ceiling((DateTime.DaysInMonth(month.Year, month.Month) + (month - first).Days) / 7f);
            // cellWidth is a seventh of the width less 20 scaled pixels, and names is a sixth of
            // the height less 32; both are integer divisions. cellHeight spreads four
            // names-heights over weeks - 1 weeks.
            float cellWidth = (calendar.Width - 20 * zoom) / 7, names = (calendar.Height - 32 * zoom) / 6, cellHeight = names * 4 / (weeks - 1);
            foreach (int week in new[] { 0, weeks - 1 })
            {
                // Taps the middle of the fourth column in the first and last week, so the opened
                // date is first plus week * 7 + 3 days.
                Ui.Tap(calendar, new Point((int)(10 * zoom + cellWidth * 3.5), (int)(22 * zoom + names + cellHeight * (week + 0.5))));
                string opened = "poutlook.exe calendar -d" + first.AddDays(week * 7 + 3).ToString("yyyyMMdd") + " -vd";
                Pump(delegate { return Started().Contains(opened); });
                Assert.Contains(opened, Started());
            }

            // The Today item is not installed: the wrapper holds no window and keeps its place.
            TodayPluginWrapper today = window.Controls.OfType<TodayPluginWrapper>().Single();
            Assert.Equal(IntPtr.Zero, today.plugin.hwndCustom);
            // The height it keeps is 10 scaled by VGACompat.
            Assert.Equal(10 * Config.Current.VGACompat, today.Height);

            // Going back to Home hides the calendar window.
            Tap("HomeButton");
            Pump(delegate { return !calendar.Visible; });
            Assert.False(calendar.Visible);
        }

        [Fact]
        public void GroupsShowTheirItemsAndReloadThem()
        {
            Tap("SecondButton");
            Assert.Equal("Widget clock", ((ThrottleLibrary.model.inst.Text)((IContainer)Find("ClockCaption")).Items[1]).Value);
            Assert.NotNull(Find("Notes"));
            // Writing Later.txt and tapping ReloadFiles must add an item named after the file
            // without its extension.
            Assert.Null(Find("Later"));
            File.WriteAllText(Path.Combine(Root, "My Documents/Later.txt"), "");
            Tap("ReloadFiles");
            Pump(delegate { return Find("Later") != null; });
            Assert.NotNull(Find("Later"));

            // The contacts of the group's category, with their photos; a contact added to the PIM file joins them.
            Assert.NotNull(Find("Ana Vale"));
            Assert.NotNull(Find("Carla Vale"));
            // A contact outside the group's category is left out.
            Assert.Null(Find("Bruno Lis"));
            Bitmap shot = new Bitmap(window.Width, window.Height);
            window.Cycle(new TLGraphics(Graphics.FromImage(shot)));
            Point ana = Middle(Find("Ana Vale"));
            // The pixel 10 below the contact's centre must have the colour of its photo.
            Assert.Equal(Color.FromArgb(0xc0, 0x60, 0x40), shot.GetPixel(ana.X, ana.Y + 10));
            string pim = Path.Combine(Root, "Windows/pim.xml");
            // The added contact has ThrottlePhotoDial among its categories and is picked up from
            // the file with no tap.
            File.WriteAllText(pim, File.ReadAllText(pim).Replace("</pim>", "<contact id=\"104\" firstname=\"Dora\" lastname=\"Vale\" categories=\"ThrottlePhotoDial,Family\" /></pim>"));
            Pump(delegate { return Find("Dora Vale") != null; });
            Assert.NotNull(Find("Dora Vale"));

            // The current user's values are the machine's (under $HOME): the one written is taken back.
            RegistryKey tasks = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Shell\\TaskSwitch");
            // Saves the previous value of "0" so the finally block can restore it, or delete it if
            // there was none.
            object before = tasks.GetValue("0");
            tasks.SetValue("0", Path.Combine(Root, "Windows/bubble.exe"));
            try
            {
                // Once the task-switch entry names bubble.exe, an item named bubble must appear.
                Pump(delegate { return Find("bubble") != null; });
                Assert.NotNull(Find("bubble"));
            }
            finally
            {
                if (before == null) tasks.DeleteValue("0"); else tasks.SetValue("0", before);
                tasks.Close();
            }
        }
    }
}
