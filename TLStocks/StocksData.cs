/*
 * Fetches comma-separated quote lines for a set of tickers from Config.QuotesUrl, optionally
 * through a cache file, and parses each line into fields read by the index constants. get returns
 * "" for a missing field and getFloat returns 0 for text that does not parse, so neither throws on
 * bad data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace TLStocks
{
	class StocksData
	{
		public const int NAME = 0;
		public const int VALUE = 1;
		public const int DATE = 2;
		public const int TIME = 3;
		public const int CHANGE = 4;
		public const int START = 5;
		public const int MAX = 6;
		public const int MIN = 7;
		public const int VOL = 8;
		public const int LAST = 10;
		public const int PERCENT = 11;
		public const int FULLNAME = 15;

		/// <summary>
		/// With cache false or no cache file, requests the URL with the tickers joined by commas (A
		/// and B give "A,B") and writes the answer to the cache file when save is true. Otherwise,
		/// or if the request fails, it returns the cache file's text when save is true and the file
		/// exists, else ""; both fallbacks set cache to true.
		/// </summary>
		private static String getValues( string[] quotes, ref bool cache, bool save )
		{
			if ( quotes.Length == 0 )
				return "";

			bool fileexists = File.Exists( Config.CachePath );

			if (!cache || !fileexists)
			{
				try
				{
					String serverrequest = Config.QuotesUrl;
					String tmp2 = "";
					foreach( string s in quotes )
					{
						tmp2 += s + ",";
					}
					
					serverrequest += tmp2.Substring( 0, tmp2.Length - 1 );
					
					WebRequest request = WebRequest.Create( serverrequest );
					WebResponse response = request.GetResponse();
					Stream stream = response.GetResponseStream();
					StreamReader sr = new StreamReader( stream );
					tmp2 = sr.ReadToEnd();
					sr.Close();

					if (save)
					{
						StreamWriter sw = new StreamWriter(Config.CachePath);
						sw.Write(tmp2);
						sw.Close();
					}

					return tmp2;
				}
				catch ( Exception )
				{
				}
			}

			if ( save && fileexists )
			{
				StreamReader sr = new StreamReader( Config.CachePath );
				String s = sr.ReadToEnd();
				sr.Close();
				cache = true;

				return s;
			}

			cache = true;
			return "";
		}

		public static List<StocksData> getStocks( string[] tickers, ref bool cache )
		{
			return getStocks(tickers, ref cache, true);
		}

		public static List<StocksData> getStocks( string[] tickers, ref bool cache, bool save )
		{
			List<StocksData> list = new List<StocksData>();

			string Stocks = getValues( tickers, ref cache, save );

			if ( Stocks.Length > 0 )
			{
				// Each line, including an empty last one after a trailing newline, becomes one
				// StocksData.
				string[] lines = Stocks.Split('\n');

				foreach ( string s in lines )
				{
					list.Add( new StocksData( s ) );
				}
			}
			
			return list;
		}

		private List<string> data = new List<string>();
		/// <summary>
		/// Splits on commas, rejoins the pieces of a quoted field, then strips the quotes:
		/// "A",1,"X, Y" gives the fields A, 1 and X, Y.
		/// </summary>
		public StocksData( string s )
		{
			string[] parts = s.Split( ',' );
			for( int i = 0; i < parts.Length; ++i )
			{
				string tmp = parts[ i ];
				while ( tmp.StartsWith( "\"" ) && !tmp.EndsWith( "\"" ) && i < parts.Length - 1 )
				{
					tmp = tmp + "," + parts[ ++i ];
				}
				if ( tmp.StartsWith( "\"" ) && tmp.EndsWith( "\"" ) )
				{
					tmp = tmp.Substring( 1, tmp.Length - 2 );
				}
				data.Add( tmp );
			}
		}

		public string get( int field )
		{
			if ( data.Count > field )
			{
				return data[ field ];
			}
			return "";
		}

		internal float getFloat( int p )
		{
			string t = get( p );
			float f;

			try
			{
				f = float.Parse( t, Config.NumberFormatInfo );
			}
			catch ( Exception )
			{
				return 0;
			}

			return f;
		}
	}
}
