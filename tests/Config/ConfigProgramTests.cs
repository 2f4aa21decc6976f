/*
 * Drives the configuration program's main window on a test device. The tests check the Today
 * height following the bottom bar, settings that are saved and read back on a new start, hardware
 * acceleration, exit without saving, the licence panel, and the buttons that start the licence
 * download tool, the browser and the Today plugin reload. The helpers open a section by its title
 * and find a tick box or button by its text. Settings are saved through the first menu item with
 * OK answered in advance and checked under the test's registry KEY. Checks on outside processes
 * wait in 50 ms steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ThrottleConfig;
using ThrottleControls.Controls;
using ThrottleLibrary.Util;
using Xunit;

namespace Tests.Configuration
{
    public class ConfigProgramTests : DeviceTest
    {
        static ThrottleConfigNew Start()
        {
            return Ui.Show(new ThrottleConfigNew());
        }

        static TLDropDownPanel Panel(ThrottleConfigNew d, string text)
        {
            TLDropDownPanel panel = Ui.Find<TLDropDownPanel>(d.MainPanel, p => p.Text == text);
            Ui.Open(d, panel);
            return panel;
        }

        static TLCheckBox Check(ThrottleConfigNew d, string text)
        {
            return Ui.Find<TLCheckBox>(d.MainPanel, c => c.Text == text);
        }

        static TLAdvancedInput Button(ThrottleConfigNew d, string text)
        {
            return Ui.Find<TLAdvancedInput>(d.MainPanel, c => c.Value == text);
        }

        /// <summary>
        /// Saving is the first menu item and exit the second, as ExitClosesWithoutSaving shows. The
        /// OK answer is set up before the click so the message the save raises can be answered.
        /// </summary>
        static void Save(ThrottleConfigNew d)
        {
            Ui.Answer(DialogResult.OK);
            d.Menu.MenuItems[0].PerformClick();
        }

        /// <summary>
        /// Registry.GetValue gives null both for a missing value and for a missing key, so tests
        /// can assert on absence.
        /// </summary>
        static object Read(string name)
        {
            return Registry.GetValue(KEY.TrimEnd('\\'), name, null);
        }

        [Fact]
        public void HidingTheBottomBarAddsItsHeightToTheTodayHeight()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "Today screen plugin");
                Panel(d, "Advanced settings");
                // The filter n => true takes the first number field found, which in this layout is
                // the Today height.
                TLNumber height = Ui.Find<TLNumber>(d.MainPanel, n => true);
                TLCheckBox hide = Check(d, "Hide bottom bar");
                height.Value = "300";
                Ui.Tap(d, hide.Controls[1]);
                Assert.Equal("True", hide.Value);
                // Hiding the bottom bar adds the menu height to the typed value; with a 26-pixel
                // menu, 300 becomes 326. Showing the bar again takes it back to 300.
                Assert.Equal((300 + SystemInformation.MenuHeight).ToString(), height.Value);
                Ui.Tap(d, hide.Controls[1]);
                Assert.Equal("300", height.Value);
            }
        }

        [Fact]
        public void SavedSettingsAreShownOnTheNextStart()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "Today screen plugin");
                Panel(d, "Advanced settings");
                Panel(d, "General settings");
                Ui.Find<TLNumber>(d.MainPanel, n => true).Value = "250";
                TLCheckBox outside = Check(d, "Outside today scroll");
                // The value is forced to False before the tap, so the tap leaves it True, which
                // the next start then shows.
                outside.Value = "False";
                Ui.Tap(d, outside.Controls[1]);
                TLCheckBox fps = Check(d, "Show FPS");
                bool before = GlobalSettings.ShowFPS;
                Ui.Tap(d, fps.Controls[1]);
                Assert.Equal(!before, GlobalSettings.ShowFPS);
                TLNumber friction = Ui.Find<TLNumber>(d.MainPanel, n => n.Max == 10 && n.Min == 0);
                // The answer 5 goes to the prompt that tapping the friction field opens, and
                // Friction becomes 1.18, not 5.
                Ui.Answer("5", 0);
                Ui.Tap(d, friction);
                Assert.Equal(1.18f, GlobalSettings.Friction, 3);
                Save(d);
            }
            Assert.Equal(5, Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday", "type", null));
            Assert.Equal("250", Read("TodayHeight"));
            Assert.Equal("1.18", Read("Friction"));

            // The settings are read again as on a new start.
            bool fpsSaved = GlobalSettings.ShowFPS;
            // Wrong values are set first, so matching values afterwards prove the settings were
            // read again.
            GlobalSettings.ShowFPS = !fpsSaved;
            GlobalSettings.Friction = 1;
            // Running the static constructor again re-reads the settings as on a new start. If
            // GlobalSettings had no static constructor, TypeInitializer would be null and this
            // call would throw.
            typeof(GlobalSettings).TypeInitializer.Invoke(null, null);
            Assert.Equal(fpsSaved, GlobalSettings.ShowFPS);
            Assert.Equal(1.18f, GlobalSettings.Friction, 3);
            using (ThrottleConfigNew d = Start())
            {
                Assert.Equal("250", Ui.Find<TLNumber>(d.MainPanel, n => true).Value);
                Assert.Equal("True", Check(d, "Outside today scroll").Value);
                Assert.Equal(fpsSaved.ToString(), Check(d, "Show FPS").Value);
            }
        }

        [Fact]
        public void HardwareAccelerationTurnsOnWithTheDriver()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "General settings");
                TLCheckBox hw = Check(d, "Hardware acceleration");
                try
                {
                    Ui.Tap(d, hw.Controls[1]);
                    Assert.Equal("True", hw.Value);
                    Assert.True(GlobalSettings.UseDirectDraw);
                    Assert.Null(Ui.Find<TLLabel>(d.MainPanel, l => l.Text.StartsWith("No OpenGL ES driver")));
                }
                finally
                {
                    // Resets the setting even when an assertion fails, so later tests start
                    // without DirectDraw.
                    GlobalSettings.UseDirectDraw = false;
                }
            }
        }

        [Fact]
        public void ExitClosesWithoutSaving()
        {
            Registry.SetValue(KEY.TrimEnd('\\'), "TodayHeight", "111");
            // There is no using block, because exiting must dispose the window itself, as the next
            // assertion checks.
            ThrottleConfigNew d = Start();
            Ui.Find<TLNumber>(d.MainPanel, n => true).Value = "222";
            d.Menu.MenuItems[1].PerformClick();
            Assert.True(d.IsDisposed);
            // The 222 typed before exit never reaches the registry.
            Assert.Equal("111", Read("TodayHeight"));
        }

        [Fact]
        public void LicencePanelShowsTheLicenceInvalidAndTheDeviceId()
        {
            using (ThrottleConfigNew d = Start())
            {
                TLDropDownPanel panel = Panel(d, "License");
                TLLabel info = Ui.Find<TLLabel>(panel, l => l.Text.StartsWith("Licensed"));
                Assert.StartsWith("Licensed not valid or expired.", info.Text);
                // OnActivated is protected, so it is raised by reflection; this runs the window's
                // activation path, and the licence text must stay the same after it.
                typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { EventArgs.Empty });
                Assert.True(OSL.Y);
                Assert.StartsWith("Licensed not valid or expired.", info.Text);
                string id = Ui.Find<TLTextBox>(panel, t => true).Value;
                // The id shown must be 40 upper-case hexadecimal digits and equal to what
                // DeviceID.GetDeviceID returns.
                Assert.Matches("^[0-9A-F]{40}$", id);
                Assert.Equal(DeviceID.GetDeviceID(), id);
            }
        }

        [Fact]
        public void DownloadLicenseStartsTheDownloadTool()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "License");
                Ui.Tap(d, Button(d, "Download license"));
                Process tool = null;
                // The tool runs as its own process. The test polls /proc up to 100 times, 50 ms
                // apart (about 5 seconds), for a command line naming ThsDownload.exe, then kills
                // that process.
                for (int i = 0; i < 100 && tool == null; i++)
                {
                    Thread.Sleep(50);
                    foreach (string dir in Directory.GetDirectories("/proc"))
                    {
                        string cmdline = File.Exists(dir + "/cmdline") ? ReadAll(dir + "/cmdline") : "";
                        int pid;
                        if (cmdline.Contains("ThsDownload.exe") && int.TryParse(Path.GetFileName(dir), out pid))
                            tool = Process.GetProcessById(pid);
                    }
                }
                Assert.NotNull(tool);
                tool.Kill();
            }
        }

        /// <summary>
        /// A process can exit between the Exists check and the read, so an IOException counts as an
        /// empty command line.
        /// </summary>
        static string ReadAll(string file)
        {
            try { return File.ReadAllText(file); }
            catch (IOException) { return ""; }
        }

        [Fact]
        public void CheckForUpdatesOpensTheBrowserAtTheSite()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "About ThrottleLauncher");
                Assert.NotNull(Ui.Find<TLLabel>(d.MainPanel, l => l.Text == "ThrottleLauncher 1.0 RC4"));
                Ui.Tap(d, Button(d, "Check for updates"));
                // The browser leaves a log under Root with the address it was given. The test
                // waits up to about 5 seconds for that log and then checks the start of the
                // address.
                string log = Path.Combine(Root, "browser.log");
                for (int i = 0; i < 100 && !File.Exists(log); i++)
                    Thread.Sleep(50);
                Assert.StartsWith("http://www.launcher-home.example", File.ReadAllText(log));
            }
        }

        [Fact]
        public void ReloadTodayPluginSavesAndTogglesTheTodayItem()
        {
            const string item = "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Today\\Items\\ThrottleToday";
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "Today screen plugin");
                // The reload asks a question; the handler sets up an OK answer for the message
                // that follows and returns Yes from the question.
                Ui.WhenModal(delegate(Form f) { Ui.Answer(DialogResult.OK); f.DialogResult = DialogResult.Yes; });
                Ui.Tap(d, Button(d, "Reload today plugin"));
                // A HideBottom value in the registry shows that the settings were saved before the
                // reload.
                Assert.NotNull(Read("HideBottom"));
                object first = null;
                // The Today item is first turned off: the test waits up to about 2 seconds for
                // enabled to appear as 0, then up to about 5 seconds for it to become 1 again.
                for (int i = 0; i < 40 && first == null; i++) { Thread.Sleep(50); first = Registry.GetValue(item, "enabled", null); }
                Assert.Equal(0, first);
                for (int i = 0; i < 100 && (int)Registry.GetValue(item, "enabled", 0) == 0; i++)
                    Thread.Sleep(50);
                Assert.Equal(1, Registry.GetValue(item, "enabled", null));
            }
        }

        [Fact]
        public void BackgroundPickerReturnsTheChosenPicture()
        {
            using (ThrottleConfigNew d = Start())
            {
                Panel(d, "Standalone application");
                TLPath background = Ui.Find<TLPath>(d.MainPanel, p => true);
                string picture = Path.Combine(Root, "My Documents/My Pictures/Background.jpg");
                Ui.WhenModal(delegate(Form f)
                {
                    ListView list = null;
                    foreach (Control c in f.Controls)
                        if (c is ListView) list = (ListView)c;
                    // Down from the device's root to the picture, one folder at a time.
                    foreach (string part in new string[] { "My Documents", "My Pictures", "Background.jpg" })
                    {
                        foreach (ListViewItem it in list.Items)
                            it.Selected = it.Text == part;
                        typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                    }
                });
                // The second control of the path field opens the picker that the handler above
                // walks through.
                Ui.Tap(d, background.Controls[1]);
                Assert.EndsWith("Background.jpg", background.Value);
                Assert.True(File.Exists(background.Value));
                // The picked path is stored in both Value and Name.
                Assert.Equal(background.Value, background.Name);
            }
        }
    }
}
