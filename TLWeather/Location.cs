/*
 * Holds one city's weather as an ordered list of Conditions: info first, current second and
 * forecast days after. It rebuilds them from cached XML, shifts them for days passed since
 * caching, and serializes them back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Diagnostics;

namespace TLWeather
{
	public class Location
	{
		public List<Conditions>	conditions;
		public string			name="";
		private	int				offset=0;

		public Location(XmlNode root,Source source)
		{
			conditions=new List<Conditions>();
			name=root.Attributes["name"].InnerText;
			int i=0;
			// The child position picks the key map: the first uses Info, the second Current and
			// the rest Forecast.
			foreach (XmlNode node in root.ChildNodes)
			{
				if (i==0) conditions.Add(new Conditions(node,source.Info));
				else if(i==1) conditions.Add(new Conditions(node,source.Current));
				else    conditions.Add(new Conditions(node,source.Forecast));
				i++;
			}

			Debug.WriteLine("Loaded "+i+" info for location "+name);
		}

		/// <summary>
		/// For days 1 and [info, current, f1, f2], f1 is removed. The current temperature becomes
		/// the integer average of f2's low and high, so 10 and 15 give 12; if either fails to
		/// parse, it stays "-". f2's icon and condition text are copied into current.
		/// </summary>
		public void Offset(int days)
		{
			offset=days;
			for (int i=0;i<days && 2<conditions.Count;i++)
			{
				conditions.RemoveAt(2);
			}
			if (conditions.Count>2)
			{
				conditions[1].SetValue("temp$c","-");
				conditions[1].SetValue("temp$f","-");

				int low=0;
				int high=0;
				try
				{
					low=Int32.Parse(conditions[2].GetValue("low$c"));
					high=Int32.Parse(conditions[2].GetValue("high$c"));
					conditions[1].SetValue("temp$c",((low+high)/2).ToString());
				}
				catch(Exception e){}
				try
				{
					low=Int32.Parse(conditions[2].GetValue("low$f"));
					high=Int32.Parse(conditions[2].GetValue("high$f"));
					conditions[1].SetValue("temp$f",((low+high)/2).ToString());
				}
				catch(Exception e){}
				conditions[1].SetValue("condition$icon",conditions[2].GetValue("condition$icon"));
				conditions[1].SetValue("condition",conditions[2].GetValue("condition"));
			}
			else if (conditions.Count==2) // Still no "current" condition, remove forecast
			{
				conditions.RemoveAt(1);
			}
		}

		/// <summary>
		/// Keeps the given list itself rather than a copy.
		/// </summary>
		public Location(List<Conditions> conditions,string name)
		{
			this.name=name;
			this.conditions=conditions;
		}

		/// <summary>
		/// Builds &lt;location name="..."&gt; with one &lt;info&gt; per Conditions. Keys sharing
		/// the part before '$' go into one element, so "temp$c" and "temp$f" give &lt;temp c="..."
		/// f="..."/&gt;. current_date_time is skipped.
		/// </summary>
		public XmlNode Save(XmlDocument doc)
		{
			Dictionary<string,XmlElement> xmlElements=new Dictionary<string,XmlElement>();

			XmlElement root=doc.CreateElement("location");
			root.SetAttribute("name",name);

			foreach (Conditions cond in conditions)
			{
				XmlElement xcond=doc.CreateElement("info");
                root.AppendChild(xcond);

				xmlElements.Clear();
				foreach (string key in cond.keyset.Keys)
				{
					if (key!="current_date_time")
					{
						string[] names=key.Split('$');

						if (!xmlElements.ContainsKey(names[0]))
						{
							XmlElement xkey=doc.CreateElement(names[0]);
							xmlElements.Add(names[0],xkey);
							xcond.AppendChild(xkey);
						}

						XmlElement xe=xmlElements[names[0]];

						if (names.Length>1)
						{
							xe.SetAttribute(names[1],cond.GetValue(key));
						}
						else
						{
							xe.InnerText=cond.GetValue(key);
						}
					}
				}
			}

			return root;
		}
	}
}
