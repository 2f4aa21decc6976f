namespace TLWeather.sources {
    /// <summary>
    /// Same maps and parsing as AccuWeatherSource, fetched from a different URL for locations
    /// written with a leading '#'.
    /// </summary>
    class ConFlipperWeatherSource : AccuWeatherSource {

        public ConFlipperWeatherSource(Config config)
            : base(config) {
            Url = @"http://htcweather.conflippersweather.com/weathertranslate.php?ac=YOUR_ACCESS_CODE&version=1&device=innovation&locCode=";
        }

        public override Location GetWeather(string location, Config config, ref bool conection) {
            // Drops the leading '#', then sets the name back to the full string so the result
            // matches the entry in config.
            Location ret = base.GetWeather(location.Substring(1), config, ref conection);
            if (ret != null)
                ret.name = location;
            return ret;
        }
    }
}
