using System.Drawing;

namespace TLWeather
{
    /// <summary>
    /// The weather settings' pictures: the delete button's icon, a blank placeholder.
    /// </summary>
    public static class WeatherResources
    {
        public static Bitmap delete = new Bitmap(16, 16);
    }
}
