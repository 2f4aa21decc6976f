/*
 * Finds the machine's approximate city by querying an IP geolocation service. It returns "City,
 * CountryName" taken from the XML reply, or "" on any failure.
 */
using System;
using System.Net;
using System.Xml;
using System.Diagnostics;
using System.IO;

namespace TLWeather
{
    class GeoLocator
    {
        public static string getLocation(string url)
        {
            XmlDocument xml=new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities named in the
            // reply.
            xml.XmlResolver=null;
            try
            {
                //for fetching data from website
                WebRequest req = WebRequest.Create(url);
                WebResponse resp = req.GetResponse();
                Stream s = resp.GetResponseStream();
                StreamReader sr = new StreamReader(s);
                string temp = sr.ReadToEnd();
                sr.Close();
                xml.LoadXml(temp);
                string loc="";
                // Only the first City and CountryName elements count; a missing one leaves its
                // part empty, giving for example ", Spain".
                XmlNodeList nodeList=xml.GetElementsByTagName("City");
                if (nodeList!=null && nodeList.Count>0)
                {
                    loc+=nodeList[0].InnerText;
                }
                loc+=", ";
                nodeList=xml.GetElementsByTagName("CountryName");
                if (nodeList!=null && nodeList.Count>0)
                {
                    loc+=nodeList[0].InnerText;
                }
                Debug.WriteLine("Using automatic location: "+loc);
                return loc;
            }
            catch (WebException e)
            {
                Debug.WriteLine("Network not available");
            }
            catch (Exception e)
            {
                Debug.WriteLine("Error locating by IP");
            }
            // Network and parse errors both end here with an empty string.
            return "";
        }
    }
}
