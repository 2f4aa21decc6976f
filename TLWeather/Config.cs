/*
 * Holds plugin settings read from and written to config.xml next to the assembly. Load replaces
 * fields with the file's values, or writes the defaults when no file exists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace TLWeather
{
	/// <summary>
	/// Settings in config.xml: the update interval in minutes, the units, a ';'-separated city
	/// list and the addresses of the weather and geolocation services.
	/// </summary>
	public class Config
	{
		public List<string>	Locations=new List<string>();
		public int			UpdateTime=30;
		public string		Units="c";
		public string		AccuWeatherUrl="http://htc.accuweather.com/widget/htc/forecast-data_v3.asp?ac=YOUR_ACCESS_CODE&locCode=";
		public string		ConFlippersUrl="http://htcweather.conflippersweather.com/weathertranslate.php?ac=YOUR_ACCESS_CODE&version=1&device=innovation&locCode=";
		public string		GoogleUrl="http://weatherdoll.com/xml_proxy.php?weather=";
		public string		GeoLocationUrl="http://ipinfodb.com/ip_query.php?timezone=false";

		/// <summary>
		/// A shared format with '.' as the decimal separator and two decimal digits, independent of
		/// the machine culture.
		/// </summary>
		public static NumberFormatInfo NumberFormatInfo;

		/// <summary>
		/// Computed on every access from the assembly's folder.
		/// </summary>
		public static string ConfigPath
		{
			get
			{
				string path=Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				path+="\\config.xml";
				return path;
			}
		}
		static Config()
		{
			NumberFormatInfo=new NumberFormatInfo();
			NumberFormatInfo.NumberDecimalSeparator=".";
			NumberFormatInfo.NumberDecimalDigits=2;
		}

		/// <summary>
		/// Constructing a Config reads the file at once, or creates it when missing.
		/// </summary>
		public Config()
		{
			Load();
		}

		public void	Load()
		{
			if (File.Exists(ConfigPath))
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(ConfigPath);

				XmlNode root=doc.DocumentElement;

				// update, units and locations must be present; a missing one throws
				// NullReferenceException, and a non-numeric update throws FormatException.
				UpdateTime=Int32.Parse(root.Attributes["update"].InnerText);
				Units=root.Attributes["units"].InnerText;

				string locations=root.Attributes["locations"].InnerText;
				if (locations.Length==0)
				{
                    locations = "EUR|ES|SP013|MADRID";
				}

				Locations=new List<string>();
				// Split on ';' with empty pieces kept, so "a;b;" yields "a", "b" and "".
				Locations.AddRange(locations.Split(';'));

				// The service addresses keep their defaults when the file names none.
				if (root.Attributes["accuweatherurl"]!=null) AccuWeatherUrl=root.Attributes["accuweatherurl"].InnerText;
				if (root.Attributes["conflippersurl"]!=null) ConFlippersUrl=root.Attributes["conflippersurl"].InnerText;
				if (root.Attributes["googleurl"]!=null) GoogleUrl=root.Attributes["googleurl"].InnerText;
				if (root.Attributes["geolocationurl"]!=null) GeoLocationUrl=root.Attributes["geolocationurl"].InnerText;
			}
			else
			{
				// With no file, the defaults are written; Locations stays empty.
				Save();
			}
		}
		/// <summary>
		/// Deletes and fully rewrites the file, joining Locations with ';', for example ["a","b"]
		/// becomes "a;b".
		/// </summary>
		public void	Save()
		{
			if (File.Exists(ConfigPath))
			{
				File.Delete(ConfigPath);
			}

			XmlDocument doc=new XmlDocument();
			XmlElement root=doc.CreateElement("config");
			root.SetAttribute("update",UpdateTime.ToString());

			string s="";
			int i=0;
			foreach (string l in Locations)
			{
				if (i++>0) s+=';';
				s+=l;
			}

			root.SetAttribute("locations",s);
			root.SetAttribute("units",Units);
			root.SetAttribute("accuweatherurl",AccuWeatherUrl);
			root.SetAttribute("conflippersurl",ConFlippersUrl);
			root.SetAttribute("googleurl",GoogleUrl);
			root.SetAttribute("geolocationurl",GeoLocationUrl);

			doc.AppendChild(root);
			doc.Save(ConfigPath);
		}
	}
}
