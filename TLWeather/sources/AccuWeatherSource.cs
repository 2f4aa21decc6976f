/*
 * Fetches XML weather for a location code and turns it into a Location built from Conditions
 * entries. The constructor sets the base URL and the three key maps, and two of those keys embed
 * config.Units. GetWeather appends the code to Url, downloads and parses the text, and pairs each
 * node with its map.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using System.Diagnostics;

namespace TLWeather.sources {
    class AccuWeatherSource : Source {

        public AccuWeatherSource(Config config)
            : base(config) {
            Url = config.AccuWeatherUrl;
            InitMaps(config);
        }

        private void InitMaps(Config config) {
            Info["location$name"] = "curCity";
            Info["location$country"] = "curCountry";
            Info["localTime"] = "localTime";
            Info["numCities"] = "numCities";
            Info["current_date_time"] = "curDateTime";

            Current["condition"] = "curCondition";
            // Units are fixed at construction, so Units "c" gives the key "temp$c". A cached
            // instance keeps these keys after the setting changes, until Source.Clear.
            Current["temp$" + config.Units] = "curTemp";
            Current["condition$icon"] = "curIcon";

            Forecast["condition"] = "Condition";
            Forecast["high$" + config.Units] = "High";
            Forecast["low$" + config.Units] = "Low";
            Forecast["name"] = "Day";
            Forecast["date"] = "Date";
            Forecast["condition$icon"] = "Icon";
            Forecast["winddir$direction"] = "WindDir";
            Forecast["uvi"] = "Uvi";
        }
        public override Location GetWeather(string location, Config config, ref bool conection) {
            conection = true;
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the parser does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            try {
                string url = Url + location;
                WebRequest request = WebRequest.Create(url);
                WebResponse response = request.GetResponse();
                System.IO.Stream receiveStream = response.GetResponseStream();
                System.IO.StreamReader readStream = new System.IO.StreamReader(receiveStream);
                string xml = readStream.ReadToEnd();
                // Replaces every occurrence of latin1 in the text, not only the one in the XML
                // declaration.
                xml = xml.Replace("latin1", "UTF-8");
                readStream.Close();
                doc.LoadXml(xml);
                // List order: root-level info first, then the current conditions, then one entry
                // per day element in document order.
                List<Conditions> ret = new List<Conditions>();
                ret.Add(new Conditions(doc.DocumentElement, Info));
                XmlNode node = doc.DocumentElement.GetElementsByTagName("current")[0];
                ret.Add(new Conditions(node, Current));
                XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName("day");
                foreach (XmlNode n in nodes)
                    ret.Add(new Conditions(n, Forecast));
                return new Location(ret, location);
            } catch (WebException) {
                conection = false;
                Debug.WriteLine("Network not available");
                return null;
            } catch (Exception e) {
                Debug.WriteLine("Error updating weather: " + e);
                return null;
            }
        }
    }
}
