using System.Globalization;

namespace ThrottleLibrary
{
    /// <summary>
    /// Helpers shared by the launcher and its configuration.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Numbers in settings and themes are written with "." decimals whatever the culture.
        /// </summary>
        public static NumberFormatInfo _NumberFormatInfo = NumberFormatInfo.InvariantInfo;
    }
}
