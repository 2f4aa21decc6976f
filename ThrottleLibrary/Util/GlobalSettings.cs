/*
 * Device-wide settings, each a static field initialized from its registry value under KEY, or from
 * a default when the stored text does not parse. Save writes numbers with Tools._NumberFormatInfo,
 * the same format Read parses with. UseDirectDraw combines the stored choice with a live check for
 * the OpenGL ES driver.
 */
using System;
using System.Runtime.InteropServices;

namespace ThrottleLibrary.Util
{
    /// <summary>
    /// Device-wide launcher settings, kept as values under HKLM\Software\ThrottleLauncher. They are
    /// read on first use; Save writes them back.
    /// </summary>
    public static class GlobalSettings
    {
        private const string KEY = "HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\";

        public static float Friction = Read("Friction", 1f);
        public static float Acceleration = Read("Acceleration", 1f);
        /// <summary>
        /// Read as a float and truncated, so a stored "2.7" gives 2; Save writes it back as an
        /// integer.
        /// </summary>
        public static int GSensorSensibility = (int)Read("GSensorSensibility", 1f);
        public static bool GSensor = Read("GSensor", false);
        public static bool HapticFeedback = Read("HapticFeedback", false);
        public static bool DebugEnabled = Read("DebugEnabled", false);
        public static bool TrueType = Read("TrueType", false);
        public static bool ShowFPS = Read("ShowFPS", false);
        /// <summary>
        /// Reads go through UseDirectDraw, while Save writes this stored choice rather than the
        /// combined result.
        /// </summary>
        private static bool useDirectDraw = Read("UseDirectDraw", false);

        [DllImport("coredll.dll")]
        private static extern IntPtr LoadLibrary(string name);
        [DllImport("coredll.dll")]
        private static extern bool FreeLibrary(IntPtr lib);

        /// <summary>
        /// Hardware acceleration means the OpenGL ES path; it is on only where the driver is found.
        /// </summary>
        public static bool UseDirectDraw
        {
            // The driver is probed again on every read.
            get { return useDirectDraw && IsHWAvailable; }
            set { useDirectDraw = value; }
        }

        /// <summary>
        /// True when the OpenGL ES driver library can be loaded.
        /// </summary>
        public static bool IsHWAvailable
        {
            get
            {
                // The library is freed at once, so nothing stays loaded after the check.
                IntPtr lib = LoadLibrary("libgles_cm.dll");
                if (lib == IntPtr.Zero) return false;
                FreeLibrary(lib);
                return true;
            }
        }

        public static void Save()
        {
            RegHelper.setKey(KEY + "Friction", Friction.ToString(Tools._NumberFormatInfo));
            RegHelper.setKey(KEY + "Acceleration", Acceleration.ToString(Tools._NumberFormatInfo));
            RegHelper.setKey(KEY + "GSensorSensibility", GSensorSensibility.ToString());
            RegHelper.setKey(KEY + "GSensor", GSensor.ToString());
            RegHelper.setKey(KEY + "HapticFeedback", HapticFeedback.ToString());
            RegHelper.setKey(KEY + "DebugEnabled", DebugEnabled.ToString());
            RegHelper.setKey(KEY + "TrueType", TrueType.ToString());
            RegHelper.setKey(KEY + "ShowFPS", ShowFPS.ToString());
            RegHelper.setKey(KEY + "UseDirectDraw", useDirectDraw.ToString());
        }

        private static float Read(string name, float def)
        {
            // Only a FormatException gives the default; other exceptions pass to the caller.
            try { return float.Parse(RegHelper.readKey(KEY + name).ToString(), Tools._NumberFormatInfo); }
            catch (FormatException) { return def; }
        }

        private static bool Read(string name, bool def)
        {
            // bool.Parse accepts "True" or "False" in any case, which covers the text Save writes
            // with ToString.
            try { return bool.Parse(RegHelper.readKey(KEY + name).ToString()); }
            catch (FormatException) { return def; }
        }
    }
}
