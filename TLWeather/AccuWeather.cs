/*
 * Acts as a weather data source for the launcher plugin. It shows one of the configured locations
 * at a time in the plugin's Store rows: row 0 holds general info, row 1 the current conditions,
 * and later rows the forecast days. Init reads config.xml and the data.xml cache, then shows the
 * cached city or starts a refresh. pUpdate runs on a worker thread. It fetches every configured
 * location through the source that getSource picks, rewrites the cache on success, and raises the
 * static updated event so every live instance reloads. Launcher messages trigger refreshes, switch
 * between cities and open the settings dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using ThrottleLauncher.PluginFrameWork;

namespace TLWeather
{
	class AccuWeather : DataSource
	{
		/// <summary>
		/// The message name is matched case-insensitively against these names.
		/// </summary>
		enum Messages
		{
			Update=0,
			NextCity,
			PrevCity,
			Config
		};

		// Private variables
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		private Config config = new Config();
		private int index = 0;
		/// <summary>
		/// Returned by Location while location is "auto". A successful refresh replaces it with the
		/// geolocated name, and LoadData restores it from the lastauto attribute.
		/// </summary>
		private string autoLocation="Madrid, Spain";
		private string location="auto";
		/// <summary>
		/// Saved in data.xml as a file time. It is shown for current_date_time and used to shift
		/// cached forecasts by the days since then.
		/// </summary>
		private DateTime lastUpdate=DateTime.Now;
		private static string dataPath="";
		private static string configPath="";
		/// <summary>
		/// Static, so all instances share it; each initialized instance subscribes updateRaised,
		/// and one successful refresh reaches them all.
		/// </summary>
		private static EventHandler updated;

		/// <summary>
		/// Keyed by the resolved location string (the geolocated name for an "auto" entry); the
		/// list keeps config order for writing data.xml.
		/// </summary>
		private Dictionary<string,Location> locationsMap=new Dictionary<string,Location>();
		private List<Location> locations=new List<Location>();
		// Refreshes take this lock, as the two collections are replaced within them.
		private object updating=new object();

		static AccuWeather()
		{
			// Both files live beside the plugin assembly.
			string path=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			dataPath=path+"\\data.xml";
			configPath=path+"\\config.xml";
		}

		/// <summary>
		/// UpdateTime is in minutes, for example 30 gives 1,800,000 ms. Zero or a negative value
		/// turns automatic refresh off. This runs at Init, after the settings dialog and after
		/// every refresh.
		/// </summary>
		private void InitTimer()
		{

			if (config.UpdateTime>0)
			{
				timer.Interval=60000*config.UpdateTime;
				if (!timer.Enabled) timer.Enabled=true;
			}
			else
			{
				timer.Enabled=false;
			}
		}

		private void DelListener()
		{
			timer.Tick-=new EventHandler(TimerTick);
			timer.Enabled=false;
		}

		// Called after load
		public override void Init(Dictionary<string,string> arguments)
		{
            // Subscribed before any data loads, so refreshes started by other instances also reach
            // this one.
            updated += new EventHandler(updateRaised);

			config.Load();

			timer.Tick+=new EventHandler(TimerTick);

			InitTimer();

			// With no usable first entry, the config receives the Location property's value and is
			// saved. While location is still "auto", that value is autoLocation.
			if (config.Locations.Count>0 && config.Locations[0].Length>0)
			{
				Location=config.Locations[0];
			}
			else
			{
				config.Locations.Clear();
				config.Locations.Add(Location);
				config.Save();
			}

			// The cache is read before Startup, so cached data shows without a network round trip.
			LoadData();

			Startup();

			// Message listener
			this.MessageReceived+=new RowPlugin.ThrottleMessage(AccuWeather_MessageReceived);
			this.Disposed+=new EventHandler(AccuWeather_Disposed);
		}

		private void AccuWeather_Disposed(object sender, EventArgs e)
		{
			// Unsubscribing keeps the static event from calling back into a disposed instance.
			updated -= new EventHandler(updateRaised);
			DelListener();
		}

		private void TimerTick(object o,EventArgs args)
		{
			Update();
		}

		private void AccuWeather_MessageReceived(Dictionary<string,string> arguments)
		{
			// Parameters look like "NextCity()". The last character is dropped and the text is
			// split at '(', so "Update()" becomes "Update". A name that is not in Messages makes
			// Enum.Parse throw.
			string param=arguments["parameters"];
			
			param=param.Substring(0,param.Length-1);

			string[] split=param.Split('(');
			switch ((Messages)Enum.Parse(typeof(Messages),split[0],true))
			{
				case Messages.Update:
					Update();
					break;
				case Messages.NextCity:
					// The index wraps, so NextCity on the last city returns to index 0. Startup
					// shows cached data or fetches if none exists.
					index++;
					if (index>=config.Locations.Count) index=0;
					Location=config.Locations[index];
					Startup();
					break;
				case Messages.PrevCity:
					// PrevCity on index 0 wraps to the last city.
					index--;
					if (index<0) index=config.Locations.Count-1;
					Location=config.Locations[index];
					Startup();
					break;
				case Messages.Config:
					WeatherConfig wc=new WeatherConfig();
					DialogResult res=wc.ShowDialog();
					// On OK the settings are reread, the timer is reset, display returns to the
					// first city and a refresh starts.
					if (res==DialogResult.OK)
					{
						config.Load();
						InitTimer();

						Source.Clear();
						if (config.Locations.Count>0)
						{
							Location=config.Locations[0];
							index=0;
						}
						Update();
					}
					wc.Dispose();
					// The dialog-closed notice is sent whether the dialog ended with OK or not.
					NotifyDialogClosed();
					break;
				default:
					break;
			}
		}

		private void Startup()
		{
			if (locationsMap.ContainsKey(Location)) 
				SetData(locationsMap[Location].conditions);
			else SetEmptyData(0);

			CheckUpdate();
		}

		/// <summary>
		/// Calls every subscribed updateRaised with a null sender and null arguments, on the
		/// refreshing thread.
		/// </summary>
		private static void UpdateAll()
		{
			if (updated!=null)
			{
                updated(null, null);
			}
		}

        /// <summary>
        /// Runs for every instance, the refreshing one included. Rereading config and cache lets an
        /// instance whose city left the list fall back to the first configured one.
        /// </summary>
        private void updateRaised(object sender, EventArgs args)
		{
			config.Load();
			LoadData();

			if (!config.Locations.Contains(Location) && config.Locations.Count>0)
			{
				Location=config.Locations[0];
			}

			if (locationsMap.ContainsKey(Location))
				SetData(locationsMap[Location].conditions);
			else SetEmptyData(0);
		}

		/// <summary>
		/// Returns true when a refresh was started because the current location has no cached data.
		/// </summary>
		private bool CheckUpdate()
		{
			if (!locationsMap.ContainsKey(Location))
			{
				Debug.WriteLine("Updating weather...");
				Update();
				return true;
			}
			else return false;
		}

		private void Update()
		{
			// Each call starts a new thread; the updating lock in pUpdate makes overlapping
			// refreshes run one after another.
			Thread thr=new Thread(new ThreadStart(pUpdate));
			thr.Start();
		}

		public Source getSource(string location)
		{
			// The location string picks the source. A leading '#' picks ConFlippersWeather, a string
			// without '|' picks Google (an empty string included), and anything else picks
			// AccuWeather.
			Source.Type type=Source.Type.AccuWeather;

			// For example, "#abc" picks ConFlippersWeather, "Madrid, Spain" picks Google and
			// "A|B|C|D" picks AccuWeather. A failed geolocation gives "", which picks Google.
			if (location.Length>0 && location[0]=='#')
			{
				type=Source.Type.ConFlippersWeather;
			}
			else if (location.IndexOf('|')<0)
			{
				type=Source.Type.Google;
			}
			return Source.Get(type,config);
		}

		private void pUpdate()
		{
			lock (updating)
			{
				lock (locations)
				{
					// Fresh collections are built, so the cities fetched so far are all that a
					// partial run holds until LoadData replaces them.
					locationsMap=new Dictionary<string,Location>();
					locations=new List<Location>();
					
					// Geolocation runs on every refresh and yields "" when it fails.
					string found=GeoLocator.getLocation(config.GeoLocationUrl);

					bool success=false;

					foreach (string l in config.Locations)
					{
						string actual=l;

						if (l.Equals("auto"))
						{
							actual=found;
						}

						Location result=getSource(actual).GetWeather(actual,config,ref success);

						// A source reporting failure ends the whole run; a null result that still
						// reports success just skips that city.
						if (!success) break;

						if (result==null)
						{
							continue;
						}

						locations.Add(result);
						locationsMap[actual]=result;
					}

					InitTimer();

					if (success)
					{
						// The cache is written and other instances are told only when the last
						// fetch reported success; otherwise data.xml is reloaded.
						if (found!=null) autoLocation=found;

						lastUpdate=DateTime.Now;
						WriteData();

						UpdateAll();
					}
					else
					{
						LoadData();
					}

					if (locationsMap.ContainsKey(Location))
					{
						SetData(locationsMap[Location].conditions);
					}
					else
					{
						SetEmptyData(0);
					}
					
				} // Lock locations
			} // Lock updating
		}

		/// <summary>
		/// Writes &lt;locations updated="file time" lastauto="..."&gt; with one child per location
		/// from Location.Save, replacing any existing file.
		/// </summary>
		private void WriteData()
		{
			XmlDocument doc=new XmlDocument();
			XmlElement root=doc.CreateElement("locations");

			doc.AppendChild(root);

			root.SetAttribute("updated",lastUpdate.ToFileTime().ToString());
			root.SetAttribute("lastauto",autoLocation);

			foreach (Location loc in locations)
			{
				XmlNode element=loc.Save(doc);
				root.AppendChild(element);
			}

			if (File.Exists(dataPath)) File.Delete(dataPath);

			doc.Save(dataPath);
		}

		/// <summary>
		/// With no data.xml the current collections stay as they are. Each location's source is
		/// chosen from its name attribute.
		/// </summary>
		private void LoadData()
		{
			if (File.Exists(dataPath))
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(dataPath);

				locations=new List<Location>();
				locationsMap=new Dictionary<string,Location>();

				foreach (XmlNode node in doc.DocumentElement.ChildNodes)
				{
					string name=node.Attributes["name"].InnerText;
					Location loc=new Location(node,getSource(name));

					locations.Add(loc);
					locationsMap[loc.name]=loc;
				}

				string updated=doc.DocumentElement.GetAttribute("updated");
				if (updated!=null)
				{
					lastUpdate=DateTime.FromFileTime(Int64.Parse(updated));
				}
				if (doc.DocumentElement.Attributes["lastauto"]!=null)
					autoLocation=doc.DocumentElement.GetAttribute("lastauto");
					
				// Only calendar dates are compared. A save at 23:50 read at 00:10 the next day
				// gives a difference of 1, so each location drops one forecast day.
				if (locations.Count>0) // Offset accuweather position based on the timestamps
				{
					DateTime now=DateTime.Now;
					now=new DateTime(now.Year,now.Month,now.Day);
					DateTime saved=new DateTime(lastUpdate.Year,lastUpdate.Month,lastUpdate.Day);
					int difference=(now-saved).Days;

					if (difference>0)
					{
						foreach (Location loc in locations)
						{
							loc.Offset(difference);
						}
					}
				}
			}
		}

		/// <summary>
		/// The getter returns the resolved name; the setter stores the raw value, so assigning
		/// "auto" makes the getter return autoLocation.
		/// </summary>
		public string Location
		{
			get
			{
				if (location.Equals("auto"))
				{
					return autoLocation;
				}
				else
				{
					return location;
				}
			}
			set
			{
				location=value;
			}
		}

		/// <summary>
		/// Blanks the rows from rowInit onward, using the key maps of the source for the current
		/// Location; current_date_time shows "N/A". SetData passes the count of rows it filled, so
		/// those rows are left untouched.
		/// </summary>
		private void SetEmptyData(int rowInit)
		{
            Source source = getSource(Location);

			int row=0;
			if (row>=rowInit)
			{
                foreach (string key in source.Info.Keys)
				{
					if (key=="current_date_time")
					{
                        Store.Set(row, source.Info[key], "N/A");
					}	
					else
					{
                        Store.Set(row, source.Info[key], "");
					}
				}
			}
			row++;
            foreach (string key in source.Current.Keys)
			{
				if (row>=rowInit)
                    Store.Set(row, source.Current[key], "");
			}
			// Five forecast rows are cleared.
			for (int i=0;i<5;i++)
			{
				if (row>=rowInit)
				{
                    foreach (string key in source.Forecast.Keys)
					{
                        Store.Set(row, source.Forecast[key], "");
					}
				}
				row++;
			}
            Store.Commit();
		}

		/// <summary>
		/// Conditions go to consecutive rows (info 0, current 1, forecasts from 2) before the
		/// remaining rows are blanked.
		/// </summary>
		private void SetData(List<Conditions> conditions)
		{
			int row=0;
			foreach (Conditions c in conditions)
			{
				SetData(row++,c);
			}
			SetEmptyData(row);
            Store.Commit();
		}

		/// <summary>
		/// The keyset maps a data key to the Store field name. current_date_time and numCities are
		/// matched on the key, curCity on the Store name.
		/// </summary>
		private void SetData(int row,Conditions c)
		{
			Dictionary<string,string> map=c.keyset;
            
			foreach (string key in map.Keys)
			{
				if (key=="current_date_time")
				{
                    Store.Set(row, map[key], lastUpdate.ToShortDateString() + " " + lastUpdate.ToShortTimeString());
				}	
				else if(key=="numCities")
				{
                    Store.Set(row, map[key], config.Locations.Count.ToString());
				}
				else if (map[key]=="curCity")
				{
					string val=c.GetValue(key);

					// When the data holds no city name, the fourth '|' field of Location is used,
					// so "A|B|C|D" gives "D".
					if (val.Length==0)
					{
						string[] split=Location.Split('|');
						if (split.Length>3)
						{
							val=split[3];
						}
					}

					// All but the first character of each space-separated word are lowered, so
					// "NEW YORK" becomes "New York". Values of one character or none fall back to
					// Location.
					if (val.Length>1)
					{
						StringBuilder sb=new StringBuilder(val.Length);
						string[] split=val.Split(' ');
						
						for (int i=0;i<split.Length;i++)
						{
							string s=split[i];
							string s2=s;
							if (s.Length>0)
							{
								string lower=s.ToLower();
								s2=s[0]+lower.Substring(1);
							}
							if (sb.Length!=0)
							{
								sb.Append(" ");
							}
							sb.Append(s2);
						}

						val=sb.ToString();
					}
					else val=Location;

					Store.Set(row, map[key],val);
				}
				else
				{
                    Store.Set(row, map[key], c.GetValue(key));
				}
			}
		}
	}
}
