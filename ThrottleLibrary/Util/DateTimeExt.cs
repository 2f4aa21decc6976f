using System;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The time the launcher shows.
    /// </summary>
    public static class DateTimeExt
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
