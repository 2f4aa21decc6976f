/*
 * Reuses the AccuWeatherSource parsing with its own URL, for locations written with a leading '#'.
 */
namespace TLWeather.sources {
    class ConFlipperWeatherSource : AccuWeatherSource {

        public ConFlipperWeatherSource(Config config)
            : base(config) {
            Url = config.ConFlippersUrl;
        }

        public override Location GetWeather(string location, Config config, ref bool conection) {
            // '#123' is fetched as '123', and the result's name is set back to '#123'.
            Location ret = base.GetWeather(location.Substring(1), config, ref conection);
            if (ret != null)
                ret.name = location;
            return ret;
        }
    }
}
