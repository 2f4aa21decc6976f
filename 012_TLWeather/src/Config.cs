using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace TLWeather
{
	/// <summary>
	/// Settings in config.xml: the update interval in minutes, the units, and a ';'-separated city
	/// list.
	/// </summary>
	public class Config
	{
		public List<string>	Locations=new List<string>();
		public int			UpdateTime=30;
		public string		Units="c";

		public static NumberFormatInfo NumberFormatInfo;

		public static string ConfigPath
		{
			get
			{
				string path=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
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

		public Config()
		{
			Load();
		}

		/// <summary>
		/// A missing file gets the defaults written out. A missing attribute or a non-numeric
		/// update value throws.
		/// </summary>
		public void	Load()
		{
			if (File.Exists(ConfigPath))
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(ConfigPath);

				XmlNode root=doc.DocumentElement;

				UpdateTime=Int32.Parse(root.Attributes["update"].InnerText);
				Units=root.Attributes["units"].InnerText;

				string locations=root.Attributes["locations"].InnerText;
				// An empty list falls back to a built-in city, so Locations is never empty after a
				// load.
				if (locations.Length==0)
				{
                    locations = "EUR|ES|SP013|MADRID";
				}

				Locations=new List<string>();
				Locations.AddRange(locations.Split(';'));
			}
			else
			{
				Save();
			}
		}
		/// <summary>
		/// The old file is deleted first so the file is rewritten from scratch.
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

			doc.AppendChild(root);
			doc.Save(ConfigPath);
		}
	}
}
