using System;
using System.Drawing;

namespace ThrottleControls.Drawing
{
    /// <summary>
    /// Drawing measures shared by the dialogs.
    /// </summary>
    public static class TLRenderer
    {
        /// <summary>
        /// 192 / the screen's DpiX, as TLDialog.Scale: art is authored for 192 DPI.
        /// </summary>
        public static float Scale
        {
            get
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    return 192f / g.DpiX;
            }
        }
    }
}
