/*
 * Fetches XML weather for a location in 'City, Country' form from the configured Google URL and
 * turns it into a Location. A static table translates icon file names into the short codes stored
 * in the result. GetWeather first rewrites each icon element's data attribute with mapCondition.
 * It then builds Conditions entries from the forecast_information, current_conditions and
 * forecast_conditions nodes, using the Info, Current and Forecast maps.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Globalization;
using System.Xml;
using System.Diagnostics;

namespace TLWeather.sources {
    class GoogleSource : Source {
        /// <summary>
        /// Built once by the static constructor and only read afterwards; several names share a
        /// code, such as rain and showers.
        /// </summary>
        static Dictionary<string, string> mapping;

        static GoogleSource() {
            mapping = new Dictionary<string, string>();
            mapping["sunny"] = "01";
            mapping["mostly_sunny"] = "02";
            mapping["partly_cloudy"] = "04";
            mapping["mostly_cloudy"] = "06";
            mapping["cloudy"] = "07";
            mapping["rain"] = "12";
            mapping["mist"] = "11"; // Even thought it returns a 11 iconn I think it's a mistake on their part
            mapping["sleet"] = "29";
            mapping["snow"] = "22";
            mapping["chance_of_snow"] = "21";
            mapping["fog"] = "32";
            mapping["smoke"] = "32";
            mapping["storm"] = "18";
            mapping["thunderstorm"] = "15";
            mapping["showers"] = "12";
            mapping["dust"] = "11"; // Same here
            mapping["chance_of_storm"] = "13";
            mapping["chance_of_rain"] = "14";
            mapping["haze"] = "32"; // Same here
            mapping["icy"] = "31";
            mapping["flurries"] = "19";
            mapping["chance_of_tstorm"] = "16";
            mapping["chance_of_sleet"] = "26";
        }

        public GoogleSource(Config config)
            : base(config) {
            Info["postal_code$data"] = "curCity";
            Info["current_date_time"] = "curDateTime";
            Info["unit_system$data"] = "curUnits";

            Current["condition$data"] = "curCondition";
            // The current temperature key embeds the unit, giving "temp_f$data" for Fahrenheit;
            // the forecast high and low keys are not unit-specific.
            Current["temp_" + config.Units + "$data"] = "curTemp";
            Current["humidity$data"] = "curHumidity";
            Current["icon$data"] = "curIcon";
            Current["wind_condition$data"] = "curWind";

            Forecast["condition$data"] = "Condition";
            Forecast["high$data"] = "High";
            Forecast["low$data"] = "Low";
            Forecast["day_of_week$data"] = "Day";
            Forecast["icon$data"] = "Icon";
        }

        /// <summary>
        /// Takes the file name between the last '/' and a four-character extension. '/x/sunny.gif'
        /// has length 12 and start 3, so it cuts 12-3-4 = 5 characters, giving 'sunny'. An unknown
        /// name, or a string too short to cut, falls into the catch, and the input is returned
        /// unchanged.
        /// </summary>
        private static string mapCondition(string var) {
            try {
                string s = var;
                int start = s.LastIndexOf("/") + 1,
                    end = s.Length - start - 4;
                s = s.Substring(start, end);
                return mapping[s];
            } catch (Exception) {
                return var;
            }
        }

        public override Location GetWeather(string location, Config config, ref bool conection) {
            conection = true;
            // hl is the current culture's two-letter language code, such as en, and is appended to
            // the request URL.
            string hl = CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
                units = config.Units;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string xml = null;
            try {
                // Spaces are stripped, so 'New York, US' becomes 'NewYork,US'; %26hl%3d is the
                // percent-encoded form of &hl=.
                string url = config.GoogleUrl + location.Replace(" ", "") + "%26hl%3d" + hl;
                WebRequest request = WebRequest.Create(url);
                WebResponse response = request.GetResponse();
                System.IO.Stream receiveStream = response.GetResponseStream();
                System.IO.StreamReader readStream = new System.IO.StreamReader(receiveStream);
                xml = readStream.ReadToEnd();
                readStream.Close();
                response.Close();
                doc.LoadXml(xml);
                List<Conditions> ret = new List<Conditions>();
                XmlNodeList nodes = doc.DocumentElement.GetElementsByTagName("icon");
                // Runs before the maps are applied, so every icon$data value read later is either
                // a mapped code or the original text.
                foreach (XmlNode n in nodes) {
                    XmlElement xe = n as XmlElement;
                    if (xe != null)
                        xe.SetAttribute("data", mapCondition(xe.GetAttribute("data")));
                }
                XmlNode node = doc.DocumentElement.GetElementsByTagName("forecast_information")[0];
                ret.Add(new Conditions(node, Info));
                node = doc.DocumentElement.GetElementsByTagName("current_conditions")[0];
                ret.Add(new Conditions(node, Current));
                nodes = doc.DocumentElement.GetElementsByTagName("forecast_conditions");
                foreach (XmlNode n in nodes) {
                    ret.Add(new Conditions(n, Forecast));
                }

                return new Location(ret, location);
            } catch (WebException) {
                conection = false;
                Debug.WriteLine("Network not available");
                return null;
            } catch (Exception e) {
                // xml is still null here if the failure came before the response was read.
                Debug.WriteLine("Error updating weather: " + xml + "\n" + e);
                return null;
            }
        }
    }
}
