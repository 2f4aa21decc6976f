using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace TLStocks
{
	/// <summary>
	/// Settings in config.xml beside the plugin: the update interval in minutes, whether to update
	/// only in trading hours, the last update, the address of the quotes service and the stocks.
	/// </summary>
	public class Config
	{
		public List<Stock>	stocks=new List<Stock>();
		public int			UpdateTime=30;
		public bool			IntelUpdate=false;
		public DateTime		LastUpdate=DateTime.MinValue;

		/// <summary>
		/// The quotes service; the symbols, joined by commas, follow it.
		/// </summary>
		public static string QuotesUrl="http://quote.yahoo.com/d/quotes.csv?f=sl1d1t1c1ohgvj1pp2wern&d=t&s=";

		public static NumberFormatInfo NumberFormatInfo;

		private static string Folder
		{
			get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
		}

		public static string ConfigPath
		{
			get { return Folder+"\\config.xml"; }
		}

		/// <summary>
		/// The last answer of the quotes service, as it came.
		/// </summary>
		public static string CachePath
		{
			get { return Folder+"\\data.xml"; }
		}

		static Config()
		{
			NumberFormatInfo=new NumberFormatInfo();
			NumberFormatInfo.NumberDecimalSeparator=".";
			NumberFormatInfo.NumberDecimalDigits=2;
		}

		public Config()
		{
			Load();
		}

		/// <summary>
		/// A missing file gets the defaults written out.
		/// </summary>
		public void	Load()
		{
			if (File.Exists(ConfigPath))
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(ConfigPath);

				XmlNode root=doc.DocumentElement;

				UpdateTime=Int32.Parse(root.Attributes["update"].InnerText);
				IntelUpdate=Boolean.Parse(root.Attributes["intelupdate"].InnerText);
				LastUpdate=new DateTime(Int64.Parse(root.Attributes["lastupdate"].InnerText));
				if (root.Attributes["quotesurl"]!=null) QuotesUrl=root.Attributes["quotesurl"].InnerText;

				stocks=new List<Stock>();
				foreach (XmlNode n in root.SelectNodes("stock"))
				{
					Stock s=new Stock();
					s.Load(n);
					stocks.Add(s);
				}
			}
			else
			{
				Save();
			}
		}

		public void	Save()
		{
			XmlDocument doc=new XmlDocument();
			XmlElement root=doc.CreateElement("config");
			root.SetAttribute("update",UpdateTime.ToString());
			root.SetAttribute("intelupdate",IntelUpdate.ToString());
			root.SetAttribute("lastupdate",LastUpdate.Ticks.ToString());
			root.SetAttribute("quotesurl",QuotesUrl);
			foreach (Stock s in stocks)
				root.AppendChild(s.Save(doc));

			doc.AppendChild(root);
			doc.Save(ConfigPath);
		}
	}
}
