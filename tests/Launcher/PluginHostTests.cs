/*
 * Hosts Probe, a DataSource defined here, beside a plugin whose dll is missing, and reads a text
 * whose template pulls Probe's cells and count. Probe.Init records the instance in the static
 * Last, writes and commits row 0, and subscribes to messages and disposal, so the tests can reach
 * it once the form is open. OnWorker runs a job on a new thread while the test thread pumps
 * messages. This checks that store changes and actions made off the window's thread still reach
 * the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ThrottleLauncher.PluginFrameWork;
using ThrottleLibrary.model;
using Xunit;
using Action = ThrottleLibrary.Componentes.Events.Action;

namespace Tests.Launcher
{
    /// <summary>
    /// A data source of the tests: row 0's Name is its "first" parameter; it keeps the messages it
    /// gets and the thread they come on.
    /// </summary>
    public class Probe : DataSource
    {
        /// <summary>
        /// Set by the most recent Init. Each test opens a new form, so it refers to that test's
        /// probe.
        /// </summary>
        public static Probe Last;
        public List<string> Messages = new List<string>();
        public Thread MessageThread;
        public bool WasDisposed;

        public override void Init(Dictionary<string, string> arguments)
        {
            Last = this;
            Store.Set(0, "Name", arguments["first"]);
            Store.Commit();
            // Records the thread the handler runs on and the "parameters" entry of each message.
            MessageReceived += delegate(Dictionary<string, string> m) { MessageThread = Thread.CurrentThread; Messages.Add(m["parameters"]); };
            Disposed += delegate { WasDisposed = true; };
        }
    }

    /// <summary>
    /// The launcher hosting plugins: a theme of the probe, a plugin that can't load and a text of
    /// the probe's values.
    /// </summary>
    public class PluginHostTests : DeviceTest, IDisposable
    {
        Form form;

        public PluginHostTests()
        {
            string theme = Path.Combine(Root, "Probe");
            Directory.CreateDirectory(theme);
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Probe\"><page name=\"P\" layout=\"Cols\" cols=\"1\">"
                + "<plugin name=\"Broken\" path=\"\\nothing.dll\" class=\"Nothing.Here\" />"
                + "<plugin name=\"Probe\" path=\"" + typeof(Probe).Assembly.Location + "\" class=\"Tests.Launcher.Probe\"><param name=\"first\" value=\"a\" /></plugin>"
                + "<text name=\"T\" text=\"#$Probe.0.Name#|#$Probe.1.Name#|#$Probe.Count#\" width=\"200\" height=\"16\" />"
                + "</page></configuration></theme>");
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        static string Text()
        {
            return ((ThrottleLibrary.model.inst.Text)((IContainer)IMacro.FindObject("T")).Items[1]).Value;
        }

        static void OnWorker(ThreadStart job)
        {
            Thread worker = new Thread(job);
            worker.Start();
            Pump(delegate { return !worker.IsAlive; }, 2000);
        }

        [Fact]
        public void ABrokenPluginIsSkippedAndTheStoreGetsItsValuesBeforeInit()
        {
            // Before any pumping, row 0 reads "a", row 1 is empty and the count is 1.
            Assert.Equal("a||1", Text());
            // The plugin whose dll is missing still yields an object named Broken.
            Assert.NotNull(IMacro.FindObject("Broken"));
            form.Dispose();
            // Disposing the form disposes the hosted DataSource.
            Assert.True(Probe.Last.WasDisposed);
        }

        [Fact]
        public void OnlyCommitPublishesAndClearDropsRows()
        {
            Store store = Probe.Last.Store;
            // A Set without Commit leaves the text unchanged even after 2 s of pumping.
            OnWorker(delegate { store.Set(1, "Name", "b"); });
            Pump(delegate { return false; }, 2000);
            Assert.Equal("a||1", Text());
            OnWorker(delegate { store.Commit(); });
            Pump(delegate { return Text() == "a|b|2"; }, 2000);
            Assert.Equal("a|b|2", Text());
            // Clear, then a null Name in row 0, then Commit leaves one row with an empty name, so
            // the text reads "||1".
            OnWorker(delegate { store.Clear(); store.Set(0, "Name", null); store.Commit(); });
            Pump(delegate { return Text() == "||1"; }, 2000);
            Assert.Equal("||1", Text());
        }

        [Fact]
        public void PluginActionsReachTheNamedPluginOnTheWindowsThread()
        {
            // unknown and notAPlugin start as true, so reading them false proves Run returned
            // false.
            bool sent = false, unknown = true, notAPlugin = true;
            OnWorker(delegate
            {
                sent = new Action(":Plugin", "Probe:Hello(1)").Run(null);
                unknown = new Action(":Plugin", "Nobody:Hello()").Run(null);
                // T is a text, not a plugin, so this action fails too.
                notAPlugin = new Action(":Plugin", "T:Hello()").Run(null);
            });
            Pump(delegate { return Probe.Last.Messages.Count > 0; }, 2000);
            Assert.True(sent);
            Assert.False(unknown);
            Assert.False(notAPlugin);
            Assert.Equal(new[] { "Hello(1)" }, Probe.Last.Messages);
            // The message was sent from the worker but handled on the test's own thread, the one
            // pumping the window.
            Assert.Same(Thread.CurrentThread, Probe.Last.MessageThread);
        }
    }
}
