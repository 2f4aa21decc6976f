using System;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// The launcher's licence. Y is true while the licence is not valid or has expired; g, s, type
    /// and dt describe a valid one. No licence can be verified here, so the licence stays invalid
    /// from the start and after every Init.
    /// </summary>
    public static class OSL
    {
        public static bool Y = true;
        public static string g = "";
        public static string s = "";
        public static int type = 0;
        public static DateTime dt = DateTime.MinValue;

        public static void Init()
        {
            Y = true;
            g = "";
            s = "";
            type = 0;
            dt = DateTime.MinValue;
        }
    }
}
