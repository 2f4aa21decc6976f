/*
 * Runs the launcher with a theme whose four plugins fetch news, stock quotes, weather and search
 * results from a local HTTP server, and checks what they publish. The static constructor copies
 * the server's script and data into a fresh temporary folder, starts it on a free loopback port
 * and waits for it to accept connections. Each test's constructor then rewrites the plugins'
 * config files to point at that port, builds the theme and opens its form, which Dispose closes.
 * Tests change the served data with ChangeData, drive plugins with Send and wait for published
 * values through Pump.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ThrottleControls;
using ThrottleControls.Controls;
using ThrottleControls.Dialog;
using ThrottleLibrary.Util;
using Xunit;
using Action = ThrottleLibrary.Componentes.Events.Action;

namespace Tests.Launcher
{
    /// <summary>
    /// The plugins that fetch from the web, against the stand-in server run from a copy of
    /// stubs/webservices, so that a test can change its data.
    /// </summary>
    public class WebTests : DeviceTest, IDisposable
    {
        /// <summary>
        /// A folder unique to this run, so tests can edit its copies of the served files without
        /// touching the repository.
        /// </summary>
        static readonly string Services = Path.Combine(Path.GetTempPath(), "tl-web-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Chosen once by the static constructor and shared by every test and every config
        /// rewritten from it.
        /// </summary>
        static readonly int Port;
        static readonly string Plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
        Form form;

        static WebTests()
        {
            // The files subfolder must exist before news.xml is copied into it.
            Directory.CreateDirectory(Path.Combine(Services, "files"));
            foreach (string f in new[] { "server.py", "data.json", "files/news.xml" })
                File.Copy(Path.Combine(Repo, "stubs/webservices", f), Path.Combine(Services, f));
            // Binding to port 0 makes the system pick an unused port; the listener is stopped at
            // once so the server can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The script gets the port as its only argument, so the port read above is the one the
            // server binds.
            Process server = Process.Start(new ProcessStartInfo("python3", Path.Combine(Services, "server.py") + " " + Port) { UseShellExecute = false });
            // The server lives for the whole test process and is killed only when that process
            // exits.
            AppDomain.CurrentDomain.ProcessExit += delegate { server.Kill(); };
            // Up to 100 attempts 50 apart, roughly five seconds, until a connection succeeds; the
            // loop ends quietly even if the server never comes up.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); break; }
                catch (SocketException) { Thread.Sleep(50); }
            }
        }

        public WebTests()
        {
            // Every address in the stub configs is rewritten from the fixed 8080 form to this
            // run's port.
            string local = "http://127.0.0.1:" + Port + "/";
            foreach (string plugin in new[] { "TLStocks", "TLWeather" })
            {
                // Deleting data.xml means each test starts without data left by an earlier test.
                File.Delete(Path.Combine(Plugins, plugin + "/data.xml"));
                File.WriteAllText(Path.Combine(Plugins, plugin + "/config.xml"), File.ReadAllText(Path.Combine(Repo, "stubs/webservices/config/" + plugin + ".xml")).Replace("http://127.0.0.1:8080/", local));
            }
            string config = File.ReadAllText(Path.Combine(Plugins, "TLStocks/config.xml"));
            // Adds a fourth stock whose symbol the server cannot resolve, so its row stays at the
            // defaults the stock test checks.
            File.WriteAllText(Path.Combine(Plugins, "TLStocks/config.xml"), config.Replace("</config>", "<stock symbol=\"BAD$\" name=\"BAD$\" ammount=\"1\" price=\"0\" /></config>"));
            config = File.ReadAllText(Path.Combine(Plugins, "TLWeather/config.xml"));
            // Appends a location the server does not know to the weather list, right after the
            // auto entry, for the unknown-location check.
            File.WriteAllText(Path.Combine(Plugins, "TLWeather/config.xml"), config.Replace(";auto\"", ";auto;Nowhere, Land\""));
            // Weather sources keep the addresses they were made with; a theme loaded earlier in this
            // run may have made them from other settings, so they are made again, as after the
            // plugin's own settings dialog.
            foreach (System.Reflection.Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
                if (loaded.GetName().Name == "TLWeather")
                    loaded.GetType("TLWeather.Source").GetMethod("Clear").Invoke(null, null);
            // Root comes from DeviceTest; the theme folder is written again for each test.
            string theme = Path.Combine(Root, "Web");
            Directory.CreateDirectory(theme);
            // One page with four plugins; News is capped at two items, and WebSearch gets a %s
            // placeholder for the query plus the app path it starts.
            File.WriteAllText(Path.Combine(theme, "config.xml"), "<theme><configuration name=\"Web\"><page name=\"P\">"
                + "<plugin name=\"News\" path=\"" + Plugins + "/TLPlugins/TLPlugins.dll\" class=\"TLPlugins.RSSReader\"><param name=\"url\" value=\"" + local + "news.xml\" /><param name=\"maxitems\" value=\"2\" /></plugin>"
                + "<plugin name=\"Quotes\" path=\"" + Plugins + "/TLStocks/TLStocks.dll\" class=\"TLStocks.Stocks\" />"
                + "<plugin name=\"Forecast\" path=\"" + Plugins + "/TLWeather/TLWeather.dll\" class=\"TLWeather.AccuWeather\" />"
                + "<plugin name=\"WebSearch\" path=\"" + Plugins + "/UtilPlugins/UtilPlugins.dll\" class=\"UtilPlugins.Search\"><param name=\"url\" value=\"" + local + "search?q=%s\" />"
                + "<param name=\"app\" value=\"\\Windows\\iexplore.exe\" /></plugin>"
                + "</page></configuration></theme>");
            // The form is opened only after every config file is written, so the plugins load the
            // rewritten settings.
            form = ThrottleLauncher.Program.Open(theme, "");
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        static void Send(string message)
        {
            // Builds an Action aimed at :Plugin with a "Name:Command" message and fails the test
            // if Run reports false.
            Assert.True(new Action(":Plugin", message).Run(null));
        }

        static void ChangeData(string from, string to)
        {
            // Edits the server's live copy; text that starts with "<" is taken to be XML and goes
            // to news.xml, everything else to data.json.
            string file = Path.Combine(Services, from.StartsWith("<") ? "files/news.xml" : "data.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
        }

        [Fact]
        public void NewsRowsShowAndRefresh()
        {
            // Waits until the first news row shows the served title, with 5000 as Pump's limit.
            Pump(delegate { return Value("News.0.title") == "Winter market opens"; }, 5000);
            Assert.Equal("Winter market opens", Value("News.0.title"));
            // Two rows only, because the theme sets maxitems to 2.
            Assert.Equal("2", Value("News.Count"));
            // Changes the served title; the plugin shows it only after the Refresh below.
            ChangeData("<title>Winter market opens</title>", "<title>Winter market closes</title>");
            Send("News:Refresh");
            Pump(delegate { return Value("News.0.title") == "Winter market closes"; }, 5000);
            Assert.Equal("Winter market closes", Value("News.0.title"));
        }

        [Fact]
        public void StockRowsTotalsAndUpdate()
        {
            // Four rows are expected: row 0 with totals, then the three configured stocks, the
            // last being the unresolvable one.
            Pump(delegate { return Value("Quotes.Count") == "4" && Value("Quotes.1.value") == "28.50"; }, 5000);
            // 10 MSFT bought at 25 now at 28.50, 5 ACME bought at 13 now at 12; the malformed symbol counts nothing.
            Assert.Equal("30", Value("Quotes.0.earned"));
            // Checked exactly as the plugin formats it.
            Assert.Equal("1.2", Value("Quotes.0.earnedtoday"));
            Assert.Equal("Acme, Inc.", Value("Quotes.2.fullname"));
            Assert.Equal("down", Value("Quotes.2.dir"));
            // The unresolvable stock keeps its symbol as its name and shows a value of 0.00.
            Assert.Equal("BAD$", Value("Quotes.3.name"));
            Assert.Equal("0.00", Value("Quotes.3.value"));
            // Raising the price by one: 10 × (29.50 − 25) + 5 × (12 − 13) = 45 − 5 = 40 earned.
            ChangeData("\"price\": 28.50", "\"price\": 29.50");
            Send("Quotes:Update()");
            Pump(delegate { return Value("Quotes.1.value") == "29.50"; }, 5000);
            Assert.Equal("40", Value("Quotes.0.earned"));
        }

        [Fact]
        public void StockSettingsChangeTheIntervalAddAStockAndDeleteOne()
        {
            // The delegate runs against the modal settings dialog that Quotes:Config() opens
            // below, so it must be registered before Send.
            Ui.WhenModal(delegate(Form f)
            {
                TLDialog d = (TLDialog)f;
                // The dialog's only combo box is the update interval.
                Ui.Find<TLComboBox>(d.MainPanel, c => true).Value = "60";
                // Queues GLOBX as the reply to the prompt that Add stock opens.
                Ui.Answer("GLOBX", 0);
                Ui.Tap(d, Ui.Find<TLAdvancedInput>(d.MainPanel, a => a.Value == "Add stock"));
                // Delete buttons carry a tag with a public Symbol field, read by reflection to
                // pick ACME's button.
                TLButton delete = Ui.Find<TLButton>(d.MainPanel, b => b.Tag != null && (string)b.Tag.GetType().GetField("Symbol").GetValue(b.Tag) == "ACME");
                // The button sits in a collapsed drop-down panel, which is opened first so that
                // tapping it takes effect.
                Ui.Open(d, Ui.Find<TLDropDownPanel>(d.MainPanel, p => Ui.Find<TLButton>(p, b => b == delete) != null));
                Ui.Tap(d, delete);
                // The first menu item accepts and closes the dialog, which writes config.xml.
                f.Menu.MenuItems[0].PerformClick();
            });
            Send("Quotes:Config()");
            string config = File.ReadAllText(Path.Combine(Plugins, "TLStocks/config.xml"));
            Assert.Contains("update=\"60\"", config);
            // Only the symbol was typed, so the name and price in the file were filled in from the
            // server's data.
            Assert.Contains("symbol=\"GLOBX\" name=\"Globex Corporation\" ammount=\"1\" price=\"54.25\"", config);
            Assert.DoesNotContain("ACME", config);
            // With ACME gone, GLOBX takes row 3 after totals, MSFT and the unresolvable stock.
            Pump(delegate { return Value("Quotes.3.name") == "GLOBX"; }, 5000);
            Assert.Equal("GLOBX", Value("Quotes.3.name"));

            // Set to Never, the update timer stops.
            Ui.WhenModal(delegate(Form f)
            {
                // -1 is the interval value for Never.
                Ui.Find<TLComboBox>(((TLDialog)f).MainPanel, c => true).Value = "-1";
                f.Menu.MenuItems[0].PerformClick();
            });
            Send("Quotes:Config()");
            Type stocks = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "TLStocks").GetType("TLStocks.Stocks");
            // Reads the private static timer field of TLStocks.Stocks to show it is stopped.
            Assert.False(((System.Windows.Forms.Timer)stocks.GetField("timer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Enabled);
        }

        [Fact]
        public void WeatherForEachKindOfLocationAndAnUnknownOne()
        {
            // Expect compares without regard to case, so values are written in whatever case reads
            // best.
            Expect("Forecast.1.curCondition", "Sunny");
            Assert.Equal("MADRID", Value("Forecast.0.curCity").ToUpper());
            Assert.Equal("12", Value("Forecast.1.curTemp"));
            Assert.Equal("Tue", Value("Forecast.3.Day"));
            // Each NextCity moves to the next configured location, and each Expect waits for that
            // location's data.
            Send("Forecast:NextCity()");
            Expect("Forecast.1.curCondition", "Rain");
            Send("Forecast:NextCity()");
            Expect("Forecast.0.curCity", "VIGO");
            Send("Forecast:NextCity()");
            Expect("Forecast.1.curCondition", "Sunny");
            Send("Forecast:NextCity()");
            // The fourth step reaches the unknown location appended in the constructor, which
            // publishes an empty condition.
            Expect("Forecast.1.curCondition", "");
            // Stepping back reaches the previous location again, so the cycle works in both
            // directions.
            Send("Forecast:PrevCity()");
            Expect("Forecast.1.curCondition", "Sunny");
        }

        /// <summary>
        /// Waits for a value the plugin publishes from its own threads too.
        /// </summary>
        static void Expect(string name, string value)
        {
            // Upper-casing both sides makes the wait case-insensitive.
            Pump(delegate { return Value(name).ToUpper() == value.ToUpper(); }, 5000);
            // The assert after Pump reports the actual value if the wait ran out.
            Assert.Equal(value.ToUpper(), Value(name).ToUpper());
        }

        [Fact]
        public void WeatherSettingsAddALocation()
        {
            // The delegate runs when Forecast:Config() opens the settings dialog below.
            Ui.WhenModal(delegate(Form f)
            {
                TLDialog d = (TLDialog)f;
                // Queues the location name as the answer to the Add location prompt.
                Ui.Answer("Vigo, Spain", 0);
                TLAdvancedInput add = Ui.Find<TLAdvancedInput>(d.MainPanel, a => a.Value == "Add location");
                // Add location sits inside a drop-down panel, which must be open before the tap.
                Ui.Open(d, Ui.Find<TLDropDownPanel>(d.MainPanel, p => Ui.Find<TLAdvancedInput>(p, a => a == add) != null));
                Ui.Tap(d, add);
                f.Menu.MenuItems[0].PerformClick();
            });
            // Runs before Send, so before the dialog opens: Vigo is removed from the middle of the
            // list, so the dialog's add is not a duplicate.
            File.WriteAllText(Path.Combine(Plugins, "TLWeather/config.xml"), File.ReadAllText(Path.Combine(Plugins, "TLWeather/config.xml")).Replace(";Vigo, Spain;", ";"));
            Send("Forecast:Config()");
            // The added location is written at the end of the list, just before the closing quote.
            Assert.Contains(";Vigo, Spain\"", File.ReadAllText(Path.Combine(Plugins, "TLWeather/config.xml")));
        }

        [Fact]
        public void SearchOpensTheBrowserAtTheQuerysAddress()
        {
            // Queues the query as the reply to the search prompt that Search() opens.
            Ui.Answer("winter market", 0);
            Send("WebSearch:Search()");
            // Root/Windows/started.log is where the test waits to see the app start recorded.
            string log = Path.Combine(Root, "Windows/started.log");
            Pump(delegate { return File.Exists(log) && File.ReadAllText(log).Contains("iexplore.exe"); }, 5000);
            // The %s in the configured address is replaced by the query, with its space encoded as
            // %20.
            Assert.Contains("iexplore.exe http://127.0.0.1:" + Port + "/search?q=winter%20market", File.ReadAllText(log));
        }
    }
}
