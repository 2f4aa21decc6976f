/*
 * Provides a data source plugin that fills a row store with portfolio totals and per-stock quotes.
 * Init loads cached quotes, then CheckUpdate decides whether to fetch fresh ones on a background
 * thread. A static one-minute WinForms timer shared by all instances calls Tick, which repeats
 * that check. Messages from the host open the configuration dialog or force a fetch. LoadData
 * writes the rows: row 0 holds the totals and rows 1 onward hold one stock each, in config order.
 */
using System;
using System.Collections.Generic;
using ThrottleLauncher.PluginFrameWork;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

namespace TLStocks
{
	public class Stocks : DataSource
	{
		/// <summary>
		/// Names of host commands; Stocks_MessageReceived matches the text before the parenthesis
		/// against these, ignoring case.
		/// </summary>
		private enum Messages
		{
			Config,
			Update
		}

		private static String dataPath = "";
		private static String configPath = "";
		/// <summary>
		/// Shared by every instance and ticking once a minute; listeners counts the attached
		/// handlers so the timer stops when the last one leaves.
		/// </summary>
		private static System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		private static int listeners = 0;

		/// <summary>
		/// True while this instance's Tick is attached to the shared timer; CheckRegister keeps it
		/// in step with config.UpdateTime.
		/// </summary>
		private Boolean Registered = false;
		private Config config;
		
		static Stocks()
		{
			String path = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
			dataPath = path + "\\data.xml";
			configPath = path + "\\config.xml";

			timer.Interval = 60000;
		}

		/// <summary>
		/// Starts the timer on the first handler; later handlers join the running timer.
		/// </summary>
		static void AddListener( EventHandler handler )
		{
			timer.Tick += handler;
			++listeners;
			if ( !timer.Enabled )
				timer.Enabled = true;
		}

		/// <summary>
		/// Removing a freshly built delegate works because delegates compare equal when they share
		/// target and method, so this detaches the handler AddListener added.
		/// </summary>
		static void DelListener( EventHandler handler )
		{
			timer.Tick -= handler;
			if (--listeners == 0)
			{
				timer.Enabled = false;
			}
		}

		/// <summary>
		/// Attaches Tick when the interval is a positive number of minutes and detaches it when the
		/// interval is Never (-1) or zero; calling it again with no config change does nothing.
		/// </summary>
		public void CheckRegister()
		{
			if ( !Registered && config.UpdateTime > 0 )
			{
				AddListener( new EventHandler( Tick ) );
				Registered = true;
			}
			else if ( Registered && config.UpdateTime <= 0 )
			{
				DelListener( new EventHandler( Tick ) );
				Registered = false;
			}
		}

		public void Tick(object sender, EventArgs args)
		{
			CheckUpdate();
		}

		/// <summary>
		/// Publishes row 0's lastUpdate as a time if the last update was today, otherwise as a
		/// date; an update at 14:05 shows 14:05 that day and its date from the next day on.
		/// </summary>
		private void SetUpdatedDate()
		{
			Debug.WriteLine( "Settings update date" );
			if ( DateTime.Now.DayOfYear == config.LastUpdate.DayOfYear && DateTime.Now.Year == config.LastUpdate.Year )
			{
				Store.Set(0, "lastUpdate", config.LastUpdate.ToShortTimeString());
			}
			else
			{
				Store.Set(0, "lastUpdate", config.LastUpdate.ToShortDateString());
			}
		}

		/// <summary>
		/// Returns true when a fetch was started. Example: with UpdateTime 15 and the last update
		/// 20 minutes ago, a fetch starts unless IntelUpdate is on and the hour is outside 9
		/// through 17.
		/// </summary>
		private Boolean CheckUpdate()
		{
			// Is the last update older than the update interval?
			if ( ( DateTime.Now - config.LastUpdate ).TotalMinutes > config.UpdateTime )
			{
				// With intelligent update, only update during trading hours
				if ( !config.IntelUpdate || ( DateTime.Now.Hour >= 9 && DateTime.Now.Hour < 18 ) )
				{
					Debug.WriteLine( "Updating stocks..." );
					// The fetch runs on its own thread so the timer's UI thread is not held by the
					// web request; cache false forces a server request.
					new Thread(new ThreadStart( delegate() { LoadData( false, false ); } )).Start();
					return true;
				}
			}

			// When nothing is fetched the label is still refreshed, so a time from today turns
			// into a date after midnight.
			SetUpdatedDate();
			return false;
		}

		/// <summary>
		/// Shows cached quotes first, with no request when a cache file exists, then lets
		/// CheckUpdate fetch if the data is stale.
		/// </summary>
		public override void Init( Dictionary<string, string> arguments )
		{
			config = new Config();

			MessageReceived += new RowPlugin.ThrottleMessage( Stocks_MessageReceived );
            Disposed    += new EventHandler(Stocks_Disposed);

			CheckRegister();

			LoadData(false, true);

			CheckUpdate();
		}

		/// <summary>
		/// Detaches from the shared timer so a disposed instance gets no more ticks and the
		/// listener count can reach zero.
		/// </summary>
		private void Stocks_Disposed(object sender, EventArgs e)
		{
			if ( Registered )
			{
				DelListener( new EventHandler( Tick ) );
			}
		}

		/// <summary>
		/// clear empties the store first so rows of removed stocks do not linger; cache asks for
		/// the cache file instead of the server. Any failure is logged and the rows set so far are
		/// still committed.
		/// </summary>
		private void LoadData( Boolean clear, Boolean cache )
		{
			// Load values from server
			try
			{
				bool wascached = cache;
				if ( clear )
					Store.Clear();
				List<string> symbols = new List<string>();
				Dictionary<String, StocksData> stocksdata = new Dictionary<string,StocksData>();

				foreach ( Stock stock in config.stocks )
				{
					symbols.Add( stock.Symbol );
				}

				// wascached comes back true when the text came from the cache file or nothing
				// could be fetched; only a server answer moves LastUpdate.
				List<StocksData> sd = StocksData.getStocks( symbols.ToArray(), ref wascached );
				if ( !wascached )
				{
					Debug.WriteLine( "Update didn't use cache" );
					config.LastUpdate = DateTime.Now;
				}
				else
				{
					Debug.WriteLine("Not updated... used cache.");
				}

				foreach ( StocksData data in sd )
				{
					if ( data.get( StocksData.NAME ) != null )
					{
						// Quotes are keyed by their first field and looked up by symbol below, so
						// that field must equal the configured symbol; a repeated key makes Add
						// throw and ends the load in the catch.
						stocksdata.Add( data.get( StocksData.NAME ), data );
					}
				}

				// set earned value
				float vearned = 0;
				float vearnedtoday = 0;
				// Per stock, earned is amount × (VALUE − buy price) and earnedtoday is amount ×
				// (VALUE − LAST); 10 shares bought at 5.00 with VALUE 6.20 add 12. Stocks without
				// a quote add nothing.
				foreach ( Stock stock in config.stocks )
				{
					StocksData d = stocksdata.ContainsKey(stock.Symbol)?stocksdata[stock.Symbol]:null;
					if ( d != null )
					{
						vearned -= stock.Ammount * stock.Price - stock.Ammount * d.getFloat( StocksData.VALUE );
						vearnedtoday -= stock.Ammount * d.getFloat( StocksData.LAST ) - stock.Ammount * d.getFloat( StocksData.VALUE );
					}
				}

				int i = 0;

				// The "0.##" format drops trailing zeros, so 12.50 shows as 12.5 and 12.00 as 12.
				Store.Set( i, "earned", vearned.ToString( "0.##" ) );
				Store.Set( i, "earnedtoday", vearnedtoday.ToString( "0.##" ) );
				SetUpdatedDate();

				i++; // now i = 1

				// A stock without a quote shows its symbol as full name and N/A in each quote
				// field.
				foreach ( Stock stock in config.stocks )
				{
					StocksData d = stocksdata.ContainsKey( stock.Symbol )?stocksdata[ stock.Symbol ]:null;

					Store.Set( i, "name", stock.Symbol );
					Store.Set( i, "ammount", stock.Ammount.ToString() );
					Store.Set( i, "buyprice", stock.Price.ToString( Config.NumberFormatInfo ) );
					Store.Set( i, "fullname", d == null ? stock.Symbol : d.get( StocksData.FULLNAME ) );
					Store.Set( i, "change", d != null ? d.get( StocksData.CHANGE ) : "N/A" );
					Store.Set( i, "date", d != null ? d.get( StocksData.DATE ) : "N/A" );
					Store.Set( i, "last", d != null ? d.get( StocksData.LAST ) : "N/A" );
					Store.Set( i, "max", d != null ? d.get( StocksData.MAX ) : "N/A" );
					Store.Set( i, "min", d != null ? d.get( StocksData.MIN ) : "N/A" );
					Store.Set( i, "percent", d != null ? d.get( StocksData.PERCENT ) : "N/A" );
					Store.Set( i, "open", d != null ? d.get( StocksData.START ) : "N/A" );
					Store.Set( i, "time", d != null ? d.get( StocksData.TIME ) : "N/A" );
					Store.Set( i, "value", d != null ? d.get( StocksData.VALUE ) : "N/A" );
					Store.Set( i, "vol", d != null ? d.get( StocksData.VOL ) : "N/A" );

					float earned, earnedtoday;

					earned = d != null ? -( stock.Ammount * stock.Price ) + stock.Ammount * d.getFloat( StocksData.VALUE ) : 0;
					earnedtoday = d != null ? -( stock.Ammount * d.getFloat( StocksData.LAST ) ) + stock.Ammount * d.getFloat( StocksData.VALUE ) : 0;

					// A CHANGE that fails to parse reads as 0, so missing or unparseable changes
					// show as up.
					Store.Set( i, "dir", d != null && d.getFloat( StocksData.CHANGE ) < 0 ? "down" : "up" );
					Store.Set( i, "earned", earned.ToString( "0.##" ) );
					Store.Set( i, "earneddir", earned < 0 ? "down" : "up" );
					Store.Set( i, "earnedtoday", earnedtoday.ToString( "0.##" ) );
					Store.Set( i, "earnedtodaydir", earnedtoday < 0 ? "down" : "up" );


					i++;
				}
			}
			catch( Exception ex )
			{
				Debug.WriteLine( "Exception during Stocks load " + ex );
			}

			
			// Commit runs even after an exception, publishing whatever rows were set.
			Store.Commit();
		}

		/// <summary>
		/// The parameters text has the form Name(...), such as "Update()": the last character is
		/// dropped and the part before "(" picks the command, ignoring case; an unknown name makes
		/// Enum.Parse throw.
		/// </summary>
		private void Stocks_MessageReceived(Dictionary<string, string> arguments)
		{
			String msg = arguments[ "parameters" ];

			Debug.WriteLine( "Msg - " + msg );
			String[] parts = msg.Substring( 0, msg.Length - 1 ).Split( '(' );

			Messages m = (Messages) Enum.Parse( typeof( Messages ), parts[ 0 ], true );

			switch ( m )
			{
				case Messages.Config:
				{
					StocksConfig sc = new StocksConfig();
                    DialogResult dr = sc.ShowDialog();

                    if (dr == DialogResult.OK)
                    {
                        // The dialog saves its own Config in its Closed handler, so Load here
                        // picks up the edited list; a changed stock count clears the store before
                        // reloading from cache.
                        int prev = config.stocks.Count;
                        config.Load();
                        // A new interval may start or stop the update timer.
                        CheckRegister();
                        int next = config.stocks.Count;
                        Debug.WriteLine("Config saved!!");
						new Thread( delegate() {
							LoadData( prev != next, true );
						}).Start();
                    }
                    sc.Dispose();
					NotifyDialogClosed();
					break;
				}
				case Messages.Update:
				{
					// Forces a server fetch on a background thread.
					new Thread( new ThreadStart( delegate() { LoadData( false, false ); } ) ).Start();
					break;
				}
			}
		}
	}
}
