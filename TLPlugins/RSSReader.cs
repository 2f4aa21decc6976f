/*
 * Fetches an RSS feed and loads it into this data source's store, one row per item, with each
 * child element stored as a column. Init reads the url, updatetime, autoconnect and maxitems
 * arguments and then runs a first load. A Windows Forms timer and a "Refresh" message repeat that
 * load later. Each load runs on its own below-normal-priority thread: it clears the store, fills
 * it and then commits. Disposing the plugin stops the timer.
 */
using System;
using System.Collections.Generic;
using ThrottleLauncher.PluginFrameWork;
using System.Net;
using System.IO;
using System.Xml;
using System.Threading;

namespace TLPlugins
{
    public class RSSReader : DataSource
    {
        private string url;

        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Caps how many items become rows. Stays 10000 unless maxitems parses.
        /// </summary>
        int max = 10000;

        /// <summary>
        /// When true, the load skips the network check and requests the feed directly.
        /// </summary>
        bool autoConnect = true;

        void LoadInfo()
        {
          Thread loadinfo = new Thread(delegate()
            {
                try
                {
                    if (! autoConnect)
                        if (! NetworkAvailable())
                            return; //no hay conexión no hagas nada

                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the document does not fetch external DTDs or entities
                    // while parsing.
                    doc.XmlResolver = null;

                    WebRequest webrq= WebRequest.Create(url);
                    WebResponse webrsp = webrq.GetResponse();
                    Stream stream = webrsp.GetResponseStream();  //get stream from xml
                    StreamReader sr = new StreamReader(stream);
                    String data = sr.ReadToEnd();
                    sr.Close();

                    doc.LoadXml(data);

                    // Clearing first stops rows from an earlier, longer feed from lingering after
                    // a shorter one.
                    this.Store.Clear();  //forget previous values
                    int it = 0;
                    foreach (XmlNode node in doc.GetElementsByTagName("item"))  //iterate for each "item" node in the document
                    {
                        // it is also the row index, so maxitems 5 fills rows 0 to 4.
                        if (it >= max)
                            break;

                        foreach (XmlNode subnode in node.ChildNodes)
                        {
                            try
                            {
                                // For example, a <title> child becomes column "title" of this row.
                                // A failed Set is swallowed so the item's other fields are still
                                // stored.
                                this.Store.Set(it, subnode.Name, subnode.InnerText);  //store in the current row and with the tagname, its inner value
                            }
                            catch(Exception ex)
                            {
                            }
                        }

                        it++;
                    }

                    Store.Commit();  //commit changes in the this datasource. Important! Dont forgot it!
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Exception RSSReader " + e);
                }

            });

            loadinfo.Priority = ThreadPriority.BelowNormal;
            loadinfo.Start();

        }

        public static bool NetworkAvailable()
        {
            bool NetworkStat = false;
            try
            {
                string hostname = Dns.GetHostName();
                IPHostEntry host = Dns.GetHostEntry(hostname);

                // Reports no network when the host's first address is the loopback address. Any
                // lookup failure also gives false.
                string name = host.AddressList[0].ToString();

                NetworkStat = (name != IPAddress.Parse("127.0.0.1").ToString());
            }
            catch
            {
                return false;
            }
            return NetworkStat;
        }

        public override void Init(Dictionary<string, string> arguments)
        {
            this.MessageReceived += new RowPlugin.ThrottleMessage(RSSReader_MessageReceived);

            url = arguments["url"];

            // If updatetime is missing or invalid, the exception also skips autoconnect parsing,
            // so autoConnect stays true.
            try
            {
                int updatetime = int.Parse(arguments["updatetime"]);

                if (updatetime > 0)
                {
                    timer.Tick += new EventHandler(timer_Tick);
                    timer.Enabled = true;
                    // The value is in minutes, so 15 gives 900000 ms. Zero or negative leaves the
                    // timer off.
                    timer.Interval = updatetime * 1000 * 60; //minutes
                }

                this.autoConnect = bool.Parse(arguments["autoconnect"]);

            }
            catch(Exception e)
            {
            }


            try
            {
                max = int.Parse(arguments["maxitems"]);
            }
            catch (Exception e)
            {
            }






            // This runs after all settings are read, so the first load uses them.
            LoadInfo();  //intial load of data...


            Disposed += new EventHandler(RSSReader_Disposed);
        }

        void RSSReader_Disposed(object sender, EventArgs e)
        {
            timer.Enabled = false;
        }

        void RSSReader_MessageReceived(Dictionary<string, string> arguments)
        {
            // Only the "Refresh" parameter reloads the feed. Other messages are ignored.
            if (arguments["parameters"] == "Refresh")  //refresh pressed
            {
                LoadInfo();
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Each tick starts a new load thread, even if an earlier one is still running.
            LoadInfo();
        }


    }
}
