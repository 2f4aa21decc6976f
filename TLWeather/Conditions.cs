/*
 * Wraps one XML node with a map from data keys to Store field names. Values are read and written
 * by key, and any lookup failure is absorbed.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace TLWeather
{
	public class Conditions
	{
		/// <summary>
		/// The constructor stores the given map itself, so it is the same object as the Source map
		/// passed in.
		/// </summary>
		public Dictionary<string,string> keyset;
		private string temp;
		private XmlNode xn;

		/// <summary>
		/// "temp$c" reads attribute c of the first node matching XPath "temp", while "condition"
		/// reads that node's inner text. A missing node or attribute gives "".
		/// </summary>
		public string GetValue(string key)
		{
			try
			{
                string[] pair = key.Split('$');
                if (pair.Length == 1)
                {
                    return xn.SelectSingleNode(pair[0]).InnerText;
                }
                return xn.SelectSingleNode(pair[0]).Attributes[pair[1]].InnerText;
			}
			catch (Exception){}

			return "";
		}

		/// <summary>
		/// Writes only into a node or attribute that already exists; if either is missing, nothing
		/// changes.
		/// </summary>
		public void SetValue(string key,string value)
		{
			try
			{
                string[] pair = key.Split('$');
                if (pair.Length == 1)
                {
                    xn.SelectSingleNode(pair[0]).InnerText = value;
                }
                else
                {
                    xn.SelectSingleNode(pair[0]).Attributes[pair[1]].InnerText = value;
                }
			}
			catch (Exception){}
		}

		public Conditions(XmlNode xn,Dictionary<string,string> map):this(xn,"c",map)
		{

		}

		public Conditions(XmlNode xn,string temp,Dictionary<string,string> map)
		{
			this.xn=xn;
			this.temp=temp;
			this.keyset=map;
		}
	}
}
