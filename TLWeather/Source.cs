/*
 * Base type for weather providers: each subclass sets Url, fills the Info, Current and Forecast
 * maps in its constructor, and implements GetWeather to fetch and parse one location. Get hands
 * out one cached instance per provider Type, so maps built from a config stay fixed until Clear
 * empties the cache.
 */
using System;
using System.Collections.Generic;
using TLWeather.sources;

namespace TLWeather {
    public abstract class Source {
        /// <summary>
        /// One instance per provider kind, created on the first Get and kept until Clear.
        /// </summary>
        private static Dictionary<Type, Source> instances = new Dictionary<Type, Source>();
        private Dictionary<string, string> forecast = new Dictionary<string, string>(),
                                           current = new Dictionary<string, string>(),
                                           info = new Dictionary<string, string>();
        private string url;

        public enum Type {
            AccuWeather = 0,
            ConFlippersWeather = 1,
            Google = 2
        }

        /// <summary>
        /// In all three providers, conection is set true first and set false only on a
        /// WebException; every failure returns null.
        /// </summary>
        public abstract Location GetWeather(string location, Config config, ref bool conection);

        public string Url {
            get { return url; }
            set { url = value; }
        }

        public Dictionary<string, string> Forecast {
            get { return forecast; }
            set { forecast = value; }
        }

        public Dictionary<string, string> Current {
            get { return current; }
            set { current = value; }
        }

        public Dictionary<string, string> Info {
            get { return info; }
            set { info = value; }
        }

        public Source(Config config) {
        }

        private static Source pGet(Type type, Config config) {
            switch (type) {
                case Type.AccuWeather:
                    return new AccuWeatherSource(config);
                case Type.ConFlippersWeather:
                    return new ConFlipperWeatherSource(config);
                case Type.Google:
                    return new GoogleSource(config);
            }
            return null;
        }

        public static Source Get(Type type, Config config) {
            // The config is used only on first creation, and later calls return the cached
            // instance unchanged. An undefined Type value caches and returns null.
            if (!instances.ContainsKey(type)) instances[type] = pGet(type, config);
            return instances[type];
        }

        public static void Clear() {
            instances.Clear();
        }
    }
}
